/*
 * Fades a full-screen black sprite in over the UI and holds the tree until the fade has had time
 * to finish. The sprite is taken from the popup manager's background pool. It is kept in the
 * public static m_spriteBlackFullScreen, where it stays after this node ends.
 */
using UnityEngine;
using System.Collections;
using Solmevio.CoroutineTrees;
using Solmevio.Trigger;
using Solmevio.Patterns;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/UI/Full Screen Fade In")]
public class UINodeScreenFadeIn : BaseCoroutineNode
{
	[SerializeField]
	protected float m_fFadeDuration = 0.25f;

	public static UISprite m_spriteBlackFullScreen;

    #region Overriden functions
	public override string[] InputContextVariables	{get{return new string[] { 														}; }}
	public override string[] OutputContextVariables	{get{return new string[] { 														}; }}
	public override string NodeDescription			{get{return "FadeIn the UI"; 													}}
	#endregion

	#region Fade In
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		yield return StartCoroutine(MakeBlackScreen());
		dNotifySuccess("UI Fade in");
	}
	
	protected IEnumerator MakeBlackScreen()
	{
		UISprite pImg = UIPopupManager.GetInstance().GetBackgroundsPool().Spawn<UISprite>();
		m_spriteBlackFullScreen = pImg;
		if(pImg != null)
		{
			pImg.Color = Color.black;
			
			pImg.transform.parent = UIPopupManager.GetInstance().GetMainPanelParent();
			
			// Update tiling cup screen size -----------
			const float fBlackSizeInPixels = 5.0f;
			pImg.transform.localScale	= fBlackSizeInPixels * Vector3.one;

			// Add panel for dynamic clip -------- 
			var pShadowPanel = NGUITools.AddMissingComponent<UIPanel>(pImg.gameObject);
			// A separate UIPanel at depth 999 draws the sprite above panels with a lower depth.
			pShadowPanel.depth = 999;
			
			ClbFade.DoAlpha(pImg, 
							EZAnimation.ANIM_MODE.FromTo, 0.0f, 1.0f, 
							EZAnimation.linear, 
							m_fFadeDuration, 0.0f);
		}
		
		// Waits half a second past the fade, 0.75 seconds with the default 0.25, even when no
		// sprite could be spawned.
		yield return new WaitForSeconds(m_fFadeDuration+ 0.5f);
	}
	#endregion
}
