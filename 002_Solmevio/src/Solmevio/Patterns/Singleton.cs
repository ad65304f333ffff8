using System;
using UnityEngine;

namespace Solmevio.Patterns
{
	/// <summary>
	/// One shared instance of any class, made on first use: a component is found in the scene or
	/// added to a new persistent object; any other class is constructed.
	/// </summary>
	public static class Singleton<T> where T : class
	{
		#region Fields
		private static T s_pInstance;
		#endregion

		#region Properties
		public static T Instance
		{
			get
			{
				// A destroyed component reads as null, so a new one is made.
				if (s_pInstance == null || (s_pInstance is UnityEngine.Object && (UnityEngine.Object)(object)s_pInstance == null))
				{
					s_pInstance = Create();
				}
				return s_pInstance;
			}
		}
		#endregion

		#region Methods
		private static T Create()
		{
			if (!typeof(Component).IsAssignableFrom(typeof(T)))
			{
				return (T)Activator.CreateInstance(typeof(T), true);
			}
			UnityEngine.Object pFound = UnityEngine.Object.FindObjectOfType(typeof(T));
			if (pFound != null)
			{
				return (T)(object)pFound;
			}
			GameObject pObject = new GameObject(typeof(T).Name);
			UnityEngine.Object.DontDestroyOnLoad(pObject);
			return (T)(object)pObject.AddComponent(typeof(T));
		}
		#endregion
	}
}
