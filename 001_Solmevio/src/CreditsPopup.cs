using UnityEngine;
using Solmevio.Debug;
using Solmevio.Utils;

public class CreditsPopup : QuizBasePopup
{
	[SerializeField] [Header("CreditsPopup")] private UIScrollView m_pScrollView;
	[SerializeField] private UITable m_pUITable;
	[SerializeField] protected float m_fSpeed;
	[SerializeField] protected Transform m_tBackground;
	
	#region Overriden functions	
	
	protected override void OnWake()
	{
		base.OnWake();

		if(m_pScrollView != null) { // UITable for credits cast problems with UIScrollView
			AdjustScrollViewDepth(m_pScrollView, 1);
			m_pScrollView.ResetPosition();
		}
		AdjustBackgroundWidth();
		
		if(m_pUITable != null) {
			// The table layout is run through Scheduler instead of being repositioned inline here.
			Scheduler.Execute(()=> {
				m_pUITable.Reposition();
			}, null);
		}
	}
	
	protected override void Update()
	{
		base.Update();

		// Move it by correct ammount
		if(m_pScrollView != null) {
			float fScrollValue = m_pScrollView.transform.localPosition.y;
			float fIntervalSize = m_pScrollView.bounds.size.y;
			
			// Scrolls by m_fSpeed per second while the view's local y is below its content height.
			// At speed 30 and 60 fps that is 0.5 per frame. Once past the end, scrolling stops and
			// the view is reset to the start, so the credits loop.
			if(fScrollValue < fIntervalSize) 
			{
				m_pScrollView.Scroll(m_fSpeed * Time.deltaTime);
			}
			else {
				m_pScrollView.Scroll(0f);
				
				// ScrollViews use anchors to determine it's position and we update
				// the panel clip offset *after* anchoring, so we don't get Y={Top, Bottom}
				// updates correctly.
				// this is the workaround.
				m_pScrollView.ResetPosition();
			}
		}
	}
	
	#endregion
	
	#region Functions
	
	// overriden from popup
	protected override void DoShowAnimation()
	{
		// No animation; the popup is shown and hidden at once.
		OnShow(null);
	}
	
	// overriden from popup
	protected override void DoHideAnimation()
	{
		OnHide(null);
	}
	
	protected void AdjustBackgroundWidth()
	{
		if(m_tBackground != null)
		{
			UIWidget pWidget = m_tBackground.GetComponentInChildren<UIWidget>();
			if(pWidget != null)
			{
				// With screen extents x 1280 and widget width 1024 this gives 1.25. The clamp to 1
				// means the background is only ever widened, never shrunk.
				float fScaleX = GetScreenExtents().x / pWidget.width;
				fScaleX = Mathf.Max(1, fScaleX);
				
				Vector3 v3Scale = m_tBackground.localScale;
				v3Scale.x *= fScaleX;
				
				m_tBackground.localScale = v3Scale;
			}
		}
	}
	
	#endregion
}
