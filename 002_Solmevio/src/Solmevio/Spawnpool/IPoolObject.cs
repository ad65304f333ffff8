/*
 * Spawn and despawn hooks for pooled objects, with a settable owning IPool.
 */
using UnityEngine;

namespace Solmevio.Spawnpool {
    public interface IPoolObject {

        void OnSpawn();
        void OnDespawn();

        void OnDespawnIn( float fTime );

        IPool PoolOwner{
            get;
            set;
        }
    }
}
