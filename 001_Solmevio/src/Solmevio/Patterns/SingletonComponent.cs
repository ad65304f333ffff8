/*
 * Per-type singleton for MonoBehaviour components. GetInstance returns the cached instance, else
 * one found in the scene, else a new one on a GameObject named "Singleton-" plus the type, kept
 * across scene loads. If an object of that name exists without the component, it logs an error and
 * returns null. Each Awake overwrites the cache with the waking instance.
 */
using UnityEngine;
using System;
using Solmevio.Utils;

namespace Solmevio.Patterns
{
	public abstract class SingletonComponent<T> : AutoReferenceMonoBehaviour where T : SingletonComponent<T>
	{
		private static T mInstance;
		
		public static T GetInstance()
		{
			if (mInstance == null)
			{
				mInstance = (T)FindObjectOfType( typeof(T) );
				if (mInstance == null)
				{
					string strName = "Singleton-" + typeof(T).ToString();
					GameObject pObject = GameObject.Find(strName);
					if (pObject == null)
					{
						pObject = new GameObject(strName);
						mInstance = pObject.AddComponent<T>() as T;
						if (mInstance == null)
						{
							UnityEngine.Debug.LogError("Cant add " + typeof(T) + " component to " + pObject + " - new instance is null");
						}
						else
						{
							UnityEngine.Object.DontDestroyOnLoad(pObject);					
						}
					}
					else
					{
						UnityEngine.Debug.LogError("Found gameobject but no singleton " + strName, pObject);
					}
				}
			}
			return mInstance;
		}
		
		private void SetInstance() 
		{
			mInstance = (T)this;
		}
		
		override protected void Awake()
		{
			SetInstance();
			base.Awake();
		}
	}
}
