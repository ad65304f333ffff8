using UnityEngine;

using Solmevio;

public class UIOktCenterOnChild : UICenterOnChild
{
	// audio name that will be played upon centering
	[Tooltip("eval c# name of audio to play, based on AudioList. Has priority over raw name.")]
	[SerializeField] protected string 	m_sAudioOnCenterEval		= null;

	// audio name that will be played upon centering
	[Tooltip("raw name of audio to play, based on AudioList")]
	[SerializeField] protected string 	m_sAudioOnCenterDefault		= null;

	// internal members
	protected GameObject				m_pLatest					= null;
	protected string					m_sAudioOnCenter			= null;


	// Use this for initialization
	protected void Awake()
	{
		UpdateAudioOnCenterEval();

		// NGUI hook		
		onCenter += OnCenterObject;
	}

	protected void OnCenterObject(GameObject centeredObject) 
	{
		// With no audio name, returns before storing, so the latest object is not tracked.
		if (string.IsNullOrEmpty(m_sAudioOnCenter))
			return;

		// center-play
		if (m_pLatest != null && centeredObject != null && !object.ReferenceEquals(centeredObject, m_pLatest))
		{
			OktAudioList.Play(m_sAudioOnCenter, 0f);
		}

		// store
		m_pLatest = centeredObject;
	}

	/// <summary>
	/// Runs once in Awake; call again to re-evaluate. A non-string eval result falls back to the
	/// raw name.
	/// </summary>
	public void UpdateAudioOnCenterEval()
	{
		m_sAudioOnCenter = m_sAudioOnCenterDefault;
		
		if (! string.IsNullOrEmpty(m_sAudioOnCenterEval))
		{
			object pEval = Solmevio.OktEval.Eval(m_sAudioOnCenterEval);
	
			if (pEval is string)
				m_sAudioOnCenter = pEval.ToString();
		}
	}
}
