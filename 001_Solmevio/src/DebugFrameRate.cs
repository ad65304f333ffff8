using UnityEngine;
using System.Collections;

/// <summary>
/// While enabled, reapplies the target frame rate each frame when anything else changes it.
/// </summary>
public class DebugFrameRate : MonoBehaviour
{
	public bool enable;
	public int targetFrameRate = 60;
	
	public static DebugFrameRate m_pInstance = null;

	public void  Update (){
		if(enable && Application.targetFrameRate != targetFrameRate){
			Application.targetFrameRate = targetFrameRate;
		}
	}


	//Called to get the single instance of this class
	public static DebugFrameRate GetInstance(){

		// Returns null outside play mode so editor calls never create a new object.
		if(!Application.isPlaying){ //prevent Stack Overflow when calling from editor in auto reference
			return null;
		}

		if (m_pInstance == null) {			
			m_pInstance = GameObject.FindObjectOfType<DebugFrameRate>();			
			if (m_pInstance == null) {				
				m_pInstance = new GameObject("DebugFrameRate").AddComponent<DebugFrameRate>();
			}
		}
		return m_pInstance;
	}


	public static void SetFrameRate(int iFrameRate) {
		DebugFrameRate pInstance = GetInstance();

		if(pInstance != null){
			pInstance.enable = true;
			pInstance.targetFrameRate = iFrameRate;
		}
	}

	/// <summary>
	/// Calls GetInstance twice, and it may create a new object on the first call.
	/// </summary>
	public static void SetEnabled(bool bEnabled) {
		if(GetInstance() != null){
			GetInstance().enable = bEnabled;
		}
	}
}
