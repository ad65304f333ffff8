/*
 * Shared base for the quiz popups. It adds a one-shot callback that runs when a closing popup goes
 * to sleep, and it blocks back input while the close button is hidden. It also provides a scale
 * pop-in and pop-out animation that subclasses call from their show and hide overrides; the show
 * animation ends in OnShow and the hide animation ends in OnHide.
 */
using UnityEngine;
using Solmevio.Localization;
using System.Collections;

public class QuizBasePopup : UIPopup
{
	/// <summary>
	/// Set by CloseAndDoSomething only when Close succeeds, then invoked once and cleared in
	/// OnSleep.
	/// </summary>
	protected System.Action m_delOnSleep;

	protected override void OnSleep()
	{
		base.OnSleep();

		if(m_delOnSleep != null)
		{
			m_delOnSleep();
			m_delOnSleep = null;
		}
	}

	/// <summary>
	/// Back input follows the base rule, but is refused while a close button is assigned and its
	/// object is inactive, so back cannot close a popup whose close button is hidden.
	/// </summary>
	protected override bool IsBackInputEnabled()
	{
		bool bEnabled = base.IsBackInputEnabled();
		if(bEnabled && m_buttonClose != null && 
		   !m_buttonClose.gameObject.activeSelf)
		{
			bEnabled = false;
		}
		
		return bEnabled;
	}

	protected void DoShowAnimationPattern1()
	{
		StartCoroutine(_DoShowAnimationPattern1());
	}

	IEnumerator _DoShowAnimationPattern1()
	{
		GetPanel().alpha = 0f;
		yield return null;
		ShowAnimationPattern1();
	}

	protected void ShowAnimationPattern1()
	{
		ClearAnimator();
		GetPanel().alpha = 1f;
		m_pMainAnimator = AnimateScale.Do(this.gameObject, 
		                                    EZAnimation.ANIM_MODE.FromTo, 
		                                    1.3f * Vector3.one,
		                                    Vector3.one,
		                                    EZAnimation.backOut,
		                                    GetShowAnimDur(),
		                                    0f,
		                                    null,
		                                    OnShow);
	}

	protected void DoHideAnimationPattern1()
	{
		ClearAnimator();

		m_pMainAnimator = AnimateScale.Do(this.gameObject, 
		                                    EZAnimation.ANIM_MODE.FromTo, 
		                                    Vector3.one,
		                                    1.3f * Vector3.one,
		                                	EZAnimation.backIn,
		                                    GetHideAnimDur(),
		                                    0f,
		                                    null,
		                                    OnHide);
	}

	public void CloseAndDoSomething(System.Action delOnSleep)
	{
		if(Close())
		{
			m_delOnSleep = delOnSleep;
		}
	}

	public virtual void OnClickClose()
	{
		OktAudioList.Play("click-positive1");
		Close();
	}
}
