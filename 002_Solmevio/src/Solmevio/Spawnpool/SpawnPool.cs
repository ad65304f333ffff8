using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.Spawnpool
{
	/// <summary>
	/// A pool of instances of one prefab. Spawn hands out an idle instance (the one despawned last)
	/// or a new one; Despawn takes it back. The components of an instance that implement
	/// IPoolObject get the pool as PoolOwner and hear OnSpawn/OnDespawn. The pool registers with
	/// the PoolManager under m_PoolName when it starts.
	/// </summary>
	public class SpawnPool : MonoBehaviour, IPool
	{
		#region Fields
		/// <summary>
		/// The name the PoolManager knows the pool by; the object name when empty.
		/// </summary>
		public string m_PoolName;

		[SerializeField]
		protected GameObject m_pPrefab;

		/// <summary>
		/// Idle instances made when the pool starts; ClearExcess keeps this many.
		/// </summary>
		[SerializeField]
		protected int m_iPreload;

		protected PoolManager.ACTION_FLAG m_eActionFlag = PoolManager.ACTION_FLAG.DEACTIVATE;

		protected List<GameObject> m_vAvailable = new List<GameObject>();
		protected List<GameObject> m_vSpawned = new List<GameObject>();
		#endregion

		#region Creation
		/// <summary>
		/// Creates a pool of pPrefab on a new object named sName.
		/// </summary>
		public static T Create<T>(GameObject pPrefab, string sName) where T : SpawnPool
		{
			T pPool = new GameObject(sName).AddComponent<T>();
			pPool.m_pPrefab = pPrefab;
			pPool.m_PoolName = sName;
			return pPool;
		}

		/// <summary>
		/// Registers the pool and makes the preloaded instances; running it again is harmless.
		/// </summary>
		public virtual void Start()
		{
			PoolManager.GetInstance().Register(this);
			while (m_pPrefab != null && Count < m_iPreload)
			{
				m_vAvailable.Add(CreateInstance(false));
			}
		}

		protected virtual void OnDestroy()
		{
			PoolManager.GetInstance().Unregister(this);
		}
		#endregion

		#region IPool
		public string GetName()
		{
			return string.IsNullOrEmpty(m_PoolName) ? name : m_PoolName;
		}

		public int AvailableCount
		{
			get { Forget(); return m_vAvailable.Count; }
		}

		public int Count
		{
			get { Forget(); return m_vAvailable.Count + m_vSpawned.Count; }
		}

		public GameObject GetPrefab()
		{
			return m_pPrefab;
		}

		/// <summary>
		/// What Despawn does to an instance besides taking it back.
		/// </summary>
		public PoolManager.ACTION_FLAG ActionFlag
		{
			get { return m_eActionFlag; }
			set { m_eActionFlag = value; }
		}

		/// <summary>
		/// An active instance, placed at the given position and rotation when set; null when the
		/// pool has no prefab.
		/// </summary>
		public GameObject Spawn(Vector3? vInitPos = null, Quaternion? qRotation = null)
		{
			if (m_pPrefab == null)
			{
				return null;
			}
			Forget();
			GameObject pInstance;
			if (m_vAvailable.Count > 0)
			{
				pInstance = m_vAvailable[m_vAvailable.Count - 1];
				m_vAvailable.RemoveAt(m_vAvailable.Count - 1);
			}
			else
			{
				pInstance = CreateInstance(true);
			}
			if (vInitPos.HasValue)
			{
				pInstance.transform.position = vInitPos.Value;
			}
			if (qRotation.HasValue)
			{
				pInstance.transform.rotation = qRotation.Value;
			}
			m_vSpawned.Add(pInstance);
			pInstance.SetActive(true);
			foreach (IPoolObject pObject in pInstance.GetComponents<IPoolObject>())
			{
				pObject.OnSpawn();
			}
			return pInstance;
		}

		/// <summary>
		/// Spawns an instance and returns its component T.
		/// </summary>
		public T Spawn<T>()
		{
			GameObject pInstance = Spawn();
			return (pInstance == null) ? default(T) : pInstance.GetComponent<T>();
		}

		/// <summary>
		/// Takes the instance back after fDelay seconds.
		/// </summary>
		public void Despawn(GameObject pInstance, float fDelay)
		{
			foreach (IPoolObject pObject in pInstance.GetComponents<IPoolObject>())
			{
				pObject.OnDespawnIn(fDelay);
			}
			StartCoroutine(DespawnLater(pInstance, fDelay));
		}

		public void Despawn(GameObject pInstance)
		{
			Despawn(pInstance, false);
		}

		/// <summary>
		/// Takes back an instance spawned by this pool (others are ignored); bResetParent puts it
		/// back under the pool.
		/// </summary>
		public void Despawn(GameObject pInstance, bool bResetParent)
		{
			if (m_vSpawned.Remove(pInstance) == false)
			{
				return;
			}
			foreach (IPoolObject pObject in pInstance.GetComponents<IPoolObject>())
			{
				pObject.OnDespawn();
			}
			if (bResetParent || (m_eActionFlag & PoolManager.ACTION_FLAG.RESET_PARENT) != 0)
			{
				pInstance.transform.parent = transform;
			}
			if ((m_eActionFlag & PoolManager.ACTION_FLAG.DEACTIVATE) != 0)
			{
				pInstance.SetActive(false);
			}
			m_vAvailable.Add(pInstance);
		}

		public void DespawnAll()
		{
			Forget();
			foreach (GameObject pInstance in m_vSpawned.ToArray())
			{
				Despawn(pInstance);
			}
		}

		/// <summary>
		/// Destroys the idle instances, and the spawned ones too unless bMaintainSpawned.
		/// </summary>
		public void Clear(bool bMaintainSpawned)
		{
			Forget();
			DestroyAll(m_vAvailable, 0);
			if (bMaintainSpawned == false)
			{
				DestroyAll(m_vSpawned, 0);
			}
		}

		/// <summary>
		/// Clears the pool, then makes the preloaded instances again.
		/// </summary>
		public void Reset(bool bMaintainSpawned)
		{
			Clear(bMaintainSpawned);
			Start();
		}

		/// <summary>
		/// Destroys the idle instances beyond the preload amount, and despawns the spawned ones
		/// first unless bMaintainSpawned.
		/// </summary>
		public void ClearExcess(bool bMaintainSpawned)
		{
			if (bMaintainSpawned == false)
			{
				DespawnAll();
			}
			Forget();
			DestroyAll(m_vAvailable, m_iPreload);
		}
		#endregion

		#region Instances
		protected GameObject CreateInstance(bool bActive)
		{
			GameObject pInstance = Instantiate(m_pPrefab);
			pInstance.transform.parent = transform;
			pInstance.SetActive(bActive);
			foreach (IPoolObject pObject in pInstance.GetComponents<IPoolObject>())
			{
				pObject.PoolOwner = this;
			}
			return pInstance;
		}

		protected IEnumerator DespawnLater(GameObject pInstance, float fDelay)
		{
			yield return new WaitForSeconds(fDelay);
			if (pInstance != null)
			{
				Despawn(pInstance);
			}
		}

		/// <summary>
		/// Drops the instances destroyed elsewhere (e.g. with their scene).
		/// </summary>
		protected void Forget()
		{
			m_vAvailable.RemoveAll(pInstance => pInstance == null);
			m_vSpawned.RemoveAll(pInstance => pInstance == null);
		}

		/// <summary>
		/// Destroys the instances of vInstances beyond the first iKeep.
		/// </summary>
		protected static void DestroyAll(List<GameObject> vInstances, int iKeep)
		{
			while (vInstances.Count > iKeep)
			{
				Destroy(vInstances[vInstances.Count - 1]);
				vInstances.RemoveAt(vInstances.Count - 1);
			}
		}
		#endregion
	}
}
