using System.Collections;
using UnityEngine;

/// <summary>
/// A dialog shown over the windows. Popups stack: each open popup is over the ones opened before
/// it, and closing one leaves the window and the other popups as they are (UIPopupManager keeps
/// them). Queue opens a popup once no other is open. Open activates the popup, runs OnWake and
/// DoShowAnimation, which calls OnShow when it ends (then AfterWake runs); Close runs OnClose and
/// DoHideAnimation, which calls OnHide when it ends (then the popup is deactivated and OnSleep
/// runs). Unless a subclass plays one, the open animation ends at once and the close one on the next
/// frame; IsAnimating is true meanwhile.
/// </summary>
public abstract class UIPopup : UIOktPanel
{
	#region Fields
	/// <summary>
	/// The close button; a click on it calls OnClickCloseButton.
	/// </summary>
	[SerializeField]
	protected UIButton m_buttonClose;

	/// <summary>
	/// A modal popup does not close on a click on its shadow.
	/// </summary>
	protected bool m_bModal = true;

	/// <summary>
	/// The scale animation of the show or hide pattern that runs.
	/// </summary>
	protected AnimateScale m_pMainAnimator;

	private bool m_bOpen;
	private bool m_bAnimating;
	#endregion

	#region Unity Messages
	protected override void Awake()
	{
		base.Awake();
		if (m_buttonClose != null)
		{
			m_buttonClose.onClick.Add(new EventDelegate(OnClickCloseButton));
		}
	}
	#endregion

	#region UIOktPanel
	public override bool IsOpen()
	{
		return m_bOpen;
	}

	public override bool IsAnimating()
	{
		return m_bAnimating;
	}

	/// <summary>
	/// Opens the popup over the others, at its initial size.
	/// </summary>
	public override void Open()
	{
		if (m_bOpen)
		{
			return;
		}
		m_bOpen = true;
		m_bAnimating = true;
		transform.localScale = GetInitialSize();
		gameObject.SetActive(true);
		UIPopupManager.GetInstance().AddOpenPopup(this);
		OnWake();
		DoShowAnimation();
	}

	/// <summary>
	/// Closes the popup; false when it was not open.
	/// </summary>
	public override bool Close()
	{
		if (!m_bOpen)
		{
			return false;
		}
		m_bOpen = false;
		m_bAnimating = true;
		OnClose();
		DoHideAnimation();
		return true;
	}
	#endregion

	#region Queue
	/// <summary>
	/// Opens the popup when no other popup is open: at once, or when the open ones have closed.
	/// Queued popups open by priority (the highest first), in queue order among equals.
	/// </summary>
	public void Queue(int iPriority = 0)
	{
		Queue(null, iPriority);
	}

	/// <summary>
	/// As Queue(iPriority), but when its turn comes dCommand is called with the popup instead of
	/// Open (the command opens it).
	/// </summary>
	public void Queue(UIPopupManager.DelegateCommand dCommand, int iPriority = 0)
	{
		UIPopupManager.GetInstance().Enqueue(this, dCommand, iPriority);
	}
	#endregion

	#region Visibility
	/// <summary>
	/// Makes the popup's object visible again, open or not.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the popup's object without closing it (e.g. before queueing it).
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetCloseButtonVisible(bool bVisible)
	{
		if (m_buttonClose != null)
		{
			m_buttonClose.gameObject.SetActive(bVisible);
		}
	}

	public virtual Color GetShadowColor()
	{
		return new Color(0f, 0f, 0f, 0.5f);
	}

	/// <summary>
	/// Puts the scroll view's panel iOffset above the popup's panel.
	/// </summary>
	protected void AdjustScrollViewDepth(UIScrollView pScrollView, int iOffset)
	{
		pScrollView.panel.depth = GetPanel().depth + iOffset;
	}

	/// <summary>
	/// Runs pRoutine as a coroutine of the popup.
	/// </summary>
	public void Execute(IEnumerator pRoutine)
	{
		StartCoroutine(pRoutine);
	}
	#endregion

	#region Animation
	/// <summary>
	/// Plays the open animation, which must call OnShow when it ends; here it ends at once.
	/// </summary>
	protected virtual void DoShowAnimation()
	{
		OnShow(null);
	}

	/// <summary>
	/// Plays the close animation, which must call OnHide when it ends; here it ends on the next
	/// frame, so Close returns before the popup sleeps (QuizBasePopup.CloseAndDoSomething sets its
	/// sleep callback after Close).
	/// </summary>
	protected virtual void DoHideAnimation()
	{
		Solmevio.Utils.Scheduler.Execute(() => OnHide(null));
	}

	/// <summary>
	/// The end of the open animation (also an EZ GUI completion delegate).
	/// </summary>
	protected virtual void OnShow(EZAnimation pAnimation = null)
	{
		if (!m_bOpen || !m_bAnimating)
		{
			return;
		}
		m_bAnimating = false;
		AfterWake();
	}

	/// <summary>
	/// The end of the close animation (also an EZ GUI completion delegate): the popup sleeps, and a
	/// queued popup may open.
	/// </summary>
	protected void OnHide(EZAnimation pAnimation = null)
	{
		if (m_bOpen || !m_bAnimating)
		{
			return;
		}
		m_bAnimating = false;
		gameObject.SetActive(false);
		UIPopupManager pManager = UIPopupManager.GetInstance();
		pManager.RemoveOpenPopup(this);
		OnSleep();
		pManager.ProcessQueue();
	}

	/// <summary>
	/// Stops the scale animation of the show or hide pattern where it is.
	/// </summary>
	protected void ClearAnimator()
	{
		if (m_pMainAnimator != null)
		{
			EZAnimator.instance.Stop(gameObject, EZAnimation.ANIM_TYPE.AnimateScale, false);
			m_pMainAnimator = null;
		}
	}

	protected virtual float GetShowAnimDur()
	{
		return 0.3f;
	}

	protected virtual float GetHideAnimDur()
	{
		return 0.2f;
	}

	protected virtual EZAnimation.Interpolator GetShowAnimInterpolator()
	{
		return EZAnimation.backOut;
	}

	protected virtual EZAnimation.Interpolator GetHideAnimInterpolator()
	{
		return EZAnimation.backIn;
	}

	/// <summary>
	/// The scale the popup opens at.
	/// </summary>
	protected virtual Vector3 GetInitialSize()
	{
		return Vector3.one;
	}
	#endregion

	#region Input
	protected virtual bool IsBackInputEnabled()
	{
		return true;
	}

	/// <summary>
	/// The back input: the same as the close button, when back input is enabled.
	/// </summary>
	protected virtual void OnInputBack()
	{
		if (IsBackInputEnabled())
		{
			OnClickCloseButton();
		}
	}

	protected virtual void OnClickCloseButton()
	{
		Close();
	}

	/// <summary>
	/// A click on the shadow behind the popup closes it unless it is modal.
	/// </summary>
	protected virtual void OnClickShadow(GameObject pShadow)
	{
		if (!m_bModal)
		{
			OnClickCloseButton();
		}
	}
	#endregion
}
