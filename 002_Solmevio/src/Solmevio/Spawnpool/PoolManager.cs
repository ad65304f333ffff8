using System;
using System.Collections.Generic;
using Solmevio.Patterns;

namespace Solmevio.Spawnpool
{
	/// <summary>
	/// Knows the started spawn pools by name.
	/// </summary>
	public class PoolManager : SingletonClass<PoolManager>
	{
		#region Types
		/// <summary>
		/// What a pool does to an instance it takes back (flags).
		/// </summary>
		[Flags]
		public enum ACTION_FLAG
		{
			NONE = 0,
			/// <summary>Deactivates the instance.</summary>
			DEACTIVATE = 1,
			/// <summary>Moves the instance back under the pool.</summary>
			RESET_PARENT = 2
		}
		#endregion

		#region Fields
		protected Dictionary<string, SpawnPool> m_vPools = new Dictionary<string, SpawnPool>();
		#endregion

		#region Pools
		/// <summary>
		/// The pool registered as sName, or null (also when it is of another type or destroyed).
		/// </summary>
		public T GetPool<T>(string sName) where T : SpawnPool
		{
			SpawnPool pPool;
			if (m_vPools.TryGetValue(sName, out pPool) && pPool != null)
			{
				return pPool as T;
			}
			return null;
		}

		/// <summary>
		/// Registers the pool under its name, replacing an earlier pool of that name.
		/// </summary>
		public void Register(SpawnPool pPool)
		{
			m_vPools[pPool.GetName()] = pPool;
		}

		public void Unregister(SpawnPool pPool)
		{
			SpawnPool pRegistered;
			if (m_vPools.TryGetValue(pPool.GetName(), out pRegistered) && ReferenceEquals(pRegistered, pPool))
			{
				m_vPools.Remove(pPool.GetName());
			}
		}
		#endregion
	}
}
