using Solmevio.Patterns;
using UnityEngine;
using System.Collections.Generic;

namespace Solmevio.SDK
{
	/// <summary>
	/// A component singleton that collects serialized MonoBehaviours as SDK entries.
	/// </summary>
	public abstract class RenrenorSDKManagerTemplate<T> : SingletonComponent<T> where T : RenrenorSDKManagerTemplate<T>
	{
		private List <BaseSDKBehaviour>		 m_pSDKList			= new List <BaseSDKBehaviour>();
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
					// an SDK behaviour. A null entry is added as null.
					m_pSDKList.Add((BaseSDKBehaviour)m);
				}
			}
		}

		#endregion 

		protected List <BaseSDKBehaviour> GetComponents()
		{
			return m_pSDKList;
		}
	}
}
