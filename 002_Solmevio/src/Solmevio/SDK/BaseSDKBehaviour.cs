/*
 * Base MonoBehaviour for an SDK integration. Initialize runs at most once: it calls Validate, then
 * either removes the component through Disable or hands over to OnInitialize. Subclasses must
 * override both, since by default Validate rejects and OnInitialize throws.
 */
using System;
using UnityEngine;

namespace Solmevio.SDK
{
	/// <summary>
	/// Base sdk behaviour.
	/// </summary>
	public class BaseSDKBehaviour : MonoBehaviour, IOktSDK
	{
		private bool m_bInitialized = false;
		
		public virtual AvailableSDKs GetSdkType()
		{
			return AvailableSDKs.None;
		}
		
		public void Initialize()
		{
			if (m_bInitialized)
			{
				return;
			}
			// This is set before validating, so a component that fails Validate is not checked
			// again on a second call.
			m_bInitialized = true;
			
			if (!Validate())
			{
				Disable();
				return;
			}
			
			OnInitialize();
		}
		
		public virtual bool IsAvailable()
		{
			return true;
		}
		
		public virtual void Disable()
		{
			Destroy(this);
		}
		
		public virtual bool Validate()
		{
			return false;
		}
		
		public virtual void OnInitialize()
		{
			throw new System.NotImplementedException("You must implement this method either knowing that won't be used");
		}
		
		public virtual string DumpKeys()
		{
			return (name + ".[" + GetType() + "] DumpKeys not implemented! ");
		}

		public virtual void OnQuit()
		{
		}

		public virtual void OnPause(bool bPause)
		{
		}
	}
}
