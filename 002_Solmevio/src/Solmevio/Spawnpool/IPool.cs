/*
 * Declares a pool of GameObject instances tied to the single prefab from GetPrefab. Spawn takes an
 * optional position and rotation. Despawn can act now, after a delay, or with a parent reset, and
 * Clear, Reset and ClearExcess can keep spawned instances.
 */
using UnityEngine;

namespace Solmevio.Spawnpool {
    public interface IPool {
        
        string GetName ();
        
        int AvailableCount {
            get;
        }
        
        int Count {
            get;
        }

        GameObject GetPrefab ();

        PoolManager.ACTION_FLAG ActionFlag {
            get;
            set;
        }

        GameObject Spawn (Vector3? vInitPos = null, Quaternion? qRotation = null);

        void Despawn (GameObject instance, float fDelay);
        void Despawn (GameObject instance);
        void Despawn (GameObject instance, bool resetParent);

        void Clear (bool bMaintainSpawned);

        void Reset(bool bMaintainSpawned);
        void ClearExcess(bool bMaintainSpawned );
    }
}
