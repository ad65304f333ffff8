/*
 * Rotates a transform around Z between two angles so it follows a progress bar's value, listening
 * to the bar's change event only while enabled.
 */
using UnityEngine;

using Solmevio.Utils;

public class UIProgressClockPointer : AutoReferenceMonoBehaviour {

	[SerializeField]
	[IgnoreAutoReference]
	protected Transform m_tRotateTarget;

	[SerializeField]
	protected UIProgressBar m_barTarget;
	[Range(0, 360), Tooltip("Rotaion Value when Progress is at 0%")]
	[SerializeField]
	protected float m_fAngleMin;

	[Range(0, 360), Tooltip("Rotaion Value when Progress is at 100%")]
	[SerializeField]
	protected float m_fAngleMax;

	protected EventDelegate m_pEventDelegate;

	protected void OnEnable() {
		SetListenChanges(true);
	}

	protected void OnDisable() {
		SetListenChanges(false);
	}

	public void SetListenChanges(bool bListen) {
		if(m_barTarget == null){
			return;
		}

		if(bListen){
			m_barTarget.onChange.Add(GetEventDelegate());
		}else{
			m_barTarget.onChange.Remove(GetEventDelegate());
		}
	}

	/// <summary>
	/// One cached EventDelegate, so Remove is given the same instance that Add registered.
	/// </summary>
	protected EventDelegate GetEventDelegate() {
		if(m_pEventDelegate == null){
			m_pEventDelegate = new EventDelegate(OnChangeBar);
		}
		return m_pEventDelegate;
	}

	protected void OnChangeBar() {
		if (m_barTarget != null){
			float fProgress = m_barTarget.value;
			SetProgress(fProgress);
		}
	}

	public void SetProgress(float fProgress) {
		if(m_tRotateTarget != null){

			// Mathf.Lerp clamps progress to 0..1; for example, min 0, max 270 and progress 0.5
			// give 135 degrees.
			float fAngle = Mathf.Lerp(m_fAngleMin, m_fAngleMax, fProgress);

			Vector3 vAngles = new Vector3(0,0, fAngle);

			m_tRotateTarget.localEulerAngles = vAngles;
		}
	}
}
