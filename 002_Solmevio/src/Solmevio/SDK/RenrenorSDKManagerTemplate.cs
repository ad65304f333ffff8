using Solmevio.Patterns;
using UnityEngine;
using System.Collections.Generic;

namespace Solmevio.SDK
{
	/// <summary>
	/// A component singleton that collects serialized MonoBehaviours as SDK entries of type T.
	/// </summary>
	public abstract class RenrenorSDKManagerTemplate<T> : SingletonComponent<T> where T : RenrenorSDKManagerTemplate<T>
	{
		private List <T>		 m_pSDKList			= new List <T>();
		[SerializeField] MonoBehaviour[] m_MonoRefList;

		#region LifeCycle functions

		protected override void Awake()
		{
			base.Awake();

			if(m_MonoRefList != null)
			{
				foreach(MonoBehaviour m in m_MonoRefList)
				{
					// The cast throws InvalidCastException in Awake if any serialized entry is not
					// a T. A null entry is added as null.
					m_pSDKList.Add((T)(object)m);
				}
			}
		}

		#endregion 

		protected List <T> GetComponents()
		{
			return m_pSDKList;
		}
	}
}
