/*
 * Shows a loading screen with a progress bar that creeps toward a target fraction, a loading label
 * that can fade, and a background stretched to fill wide screens. Callers set a total with
 * SetTotal, then report work through the static AddProgress, which adds to a running count and
 * turns it into a target clamped to 0–1. Each frame, Update steps the bar toward that target by a
 * random amount. The version and progress labels are destroyed in Awake, so the later calls that
 * write to them do nothing.
 */
using UnityEngine;
using Solmevio.Localization;
using Solmevio.Utils;


public class LoadingScreenWindow : UIWindow 
{
	#region inspector

	[SerializeField]
	protected Transform		m_tBackground;

	[SerializeField]
	protected UILabel		m_labelVersion;

	[SerializeField]
	protected UILabel		m_labelLoading;

	[SerializeField]
	protected UIProgressBar m_barProgress;
	
	[SerializeField]
	protected UILabel		m_labelLoadingProgress;

	[SerializeField]
	protected bool			m_bAnimateLoading;

	/// <summary>
	/// m_fTotal is the amount of work expected, m_fCurrent the amount reported so far, and
	/// m_fProgress the target the bar moves toward.
	/// </summary>
	protected float			m_fTotal;
	protected float			m_fCurrent;
	protected float			m_fProgress;
	/// <summary>The background's scale as the prefab has it, before any widening.</summary>
	protected Vector3		m_vBaseScale;

	#endregion

	#region engine events

	protected void Awake()
	{
		if(m_tBackground != null)
		{
			// Captured once here so that AdjustBackgroundWidth always scales from the prefab size.
			m_vBaseScale = m_tBackground.localScale;
		}

		if(m_labelVersion != null)
		{
			Destroy(m_labelVersion.gameObject);
			m_labelVersion = null;
		}

		if(m_labelLoadingProgress)
		{
			Destroy(m_labelLoadingProgress.gameObject);
			m_labelLoadingProgress = null;
		}	
	}

	protected override void Update()
	{
		base.Update();

		// The bar only moves up: each frame adds a random step of 0.01 to 0.05 and caps the result
		// at the target, so going from 0.2 to 0.3 takes between two and ten frames. A target below
		// the current value leaves the bar where it is unless it is set instantly.
		if(m_barProgress != null && m_barProgress.value < m_fProgress)
		{
			float fValue = m_barProgress.value + Random.Range(0.01f, 0.05f);
			fValue = Mathf.Min(fValue, m_fProgress);
			m_barProgress.value = fValue;
		}

	}

	override protected void OnWake()
	{
		base.OnWake();
		
		SetInfoVisible(true, false);
		
		if(m_labelLoading != null && m_bAnimateLoading)
		{
			ClbFade.DoAlpha(m_labelLoading, EZAnimation.ANIM_MODE.FromTo, 0.5f, 1.0f, EZAnimation.linear, -0.3f, 1.0f);
		}

		AdjustBackgroundWidth();
	}

	override protected void AfterWake()
	{
		base.AfterWake();
	}

	override protected void OnClose()
	{
		base.OnClose();
	}

	override protected void OnSleep()
	{
		base.OnSleep();
	}
	#endregion

	#region functions

	void UpdateLoadingText()
	{
		// Each cycle steps the label through zero to three dots at 0.3 s intervals, 1.5 s in all,
		// then starts again; it stops at the start of a cycle once progress reaches 1 or the
		// object is inactive.
		if(m_fProgress >= 1.0f || !gameObject.activeInHierarchy)
		{
			return;
		}

		Scheduler.Execute(()=>
		                  {
			m_labelLoading.text = Lokaki.GetText(25);
			
			Scheduler.Execute(()=>
			                  {
				m_labelLoading.text = Lokaki.GetText(25) +  ".";
				
				Scheduler.Execute(()=>
				                  {
					m_labelLoading.text = Lokaki.GetText(25) +  ". .";
					
					Scheduler.Execute(()=>
					                  {
						m_labelLoading.text = Lokaki.GetText(25) +  ". . .";
						
						Scheduler.Execute(()=>
						                  {
							UpdateLoadingText();
						}, 0.3f);
					}, 0.3f);
				}, 0.3f);
			}, 0.3f);
		}, 0.3f);
	}

	/// <summary>
	/// Call this before AddProgress, because the total is the divisor of every later fraction; only
	/// the target drops to 0 here, and the value the bar shows is left unchanged.
	/// </summary>
	public void SetTotal(float fTotal)
	{
		m_fTotal 	= fTotal;
		m_fCurrent 	= 0.0f;

		SetLoadProgress(0, false);
	}

	public void SetLoadProgress(float fValue, bool bInstant=false)
	{
		// Without a bar the target is not stored either, so Update has nothing to move.
		if(m_barProgress != null)
		{
			m_fProgress = fValue;
			
			if(bInstant)
			{
				m_barProgress.value = fValue;
			}
		}
	}

	public void SetVersionLabel(string sText)
	{
		if(m_labelVersion != null)
		{
			m_labelVersion.text = sText;
		}
	}
	
	/// <summary>
	/// With a total of 10, adding 3 and then 4 gives targets of 0.3 and then 0.7, and any amount
	/// past 10 clamps to 1. Returns 0 when no LoadingScreenWindow is found.
	/// </summary>
	static public float AddProgress(float fProgress, bool bInstant = false)
	{
		float fRes = 0;
		
		LoadingScreenWindow pWindow = UIWindowManager.GetWindow<LoadingScreenWindow>(true);
		
		if(pWindow != null)
		{
			pWindow.m_fCurrent 			+= fProgress;
			
			float fTarget				= Mathf.Clamp01(pWindow.m_fCurrent / pWindow.m_fTotal);
			
			pWindow.SetLoadProgress(fTarget, bInstant);
			
			fRes = fTarget;
		}
		
		return fRes;
	}
	
	/// <summary>
	/// Computes the same fraction as AddProgress without changing anything, so it can run ahead of
	/// the value the bar shows.
	/// </summary>
	static public float GetProgress()
	{
		float fRes = 0.0f;
		
		LoadingScreenWindow pWindow = UIWindowManager.GetWindow<LoadingScreenWindow>(true);
		
		if(pWindow != null)
		{	
			fRes = Mathf.Clamp01(pWindow.m_fCurrent / pWindow.m_fTotal);
		}
		
		return fRes;
	}
	
	static public void SetProgessText(string sText)
	{
		LoadingScreenWindow pWindow = UIWindowManager.GetWindow<LoadingScreenWindow>(true);
		
		if(pWindow != null)
		{	
			if(pWindow.m_labelLoadingProgress != null)
			{
				pWindow.m_labelLoadingProgress.text	= "[DEBUG]\n" + sText;	
			}
		}
	}

	public void SetInfoVisible(bool bVisible, bool bAnimate = false)
	{
		if(m_labelLoading != null)
		{
			m_labelLoading.gameObject.SetActive(bVisible);
		}
		if(m_labelVersion != null)
		{
			m_labelVersion.gameObject.SetActive(bVisible);
		}
		if(m_barProgress != null)
		{
			m_barProgress.gameObject.SetActive(bVisible);
		}
	}
	
	protected void AdjustBackgroundWidth()
	{
		if(m_tBackground != null)
		{
			UIWidget pBackgroundWidget = m_tBackground.GetComponentInChildren<UIWidget>();
			
			if(pBackgroundWidget != null)
			{
				// Only ever widens the background: a screen width of 2400 over a widget width of
				// 1600 gives 1.5, while a screen narrower than the widget clamps the scale to 1,
				// and only x is scaled.
				float fScale = GetScreenExtents().x / pBackgroundWidget.width;
				
				fScale = Mathf.Max(1.0f, fScale);
				
				// Scales from the base scale, so every wake gives the same width.
				Vector3 vScale = m_vBaseScale;
				vScale.x *= fScale;
				
				m_tBackground.localScale = vScale;
			}
		}
	}

	#endregion

}
