using System;
using UnityEngine;


public class ThrowMeAnException : MonoBehaviour
{
	void Awake()
	{
		// the UPID parameter is unique to your app. You will receive your UPID token when being granted access to Unity's Cloud Build.
		// This can be found on the Cloud Build dashboard.
		UnityEngine.CrashLog.CrashReporting.Init( "UPID goes here", string.Empty, string.Empty );
	}


	/// <summary>
	/// Throws on purpose to exercise the crash reporting initialised in Awake.
	/// </summary>
	public void CrashForMe()
	{
		throw new Exception( "Button press exception" );
	}
}
