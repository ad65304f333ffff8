/*
 * Coroutine-tree step that fades the shared black full-screen sprite from UINodeScreenFadeIn back
 * to transparent, waits, and then reports success. It reads and writes no context variables.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System;
using System.Collections;
using Solmevio.CoroutineTrees;
using Object = UnityEngine.Object;

public class UINodeScreenFadeOut : BaseCoroutineNode
{

	[SerializeField] protected float m_fFadeDuration = 0.25f;

	public override string[] InputContextVariables
	{
		get { return new string[0]; }
	}
	
	public override string[] OutputContextVariables
	{
		get { return new string[0]; }
	}
	
	public override string NodeDescription
	{
		get { return "FadeOut the UI"; }
	}
	
	protected override IEnumerator ExecuteStep (CoroutineTreeContext pContext, Action<string> dNotifySuccess, Action<string> dNotifyFailure)
	{
		
		MakeBlackScreenInverse();
		
		// Waits for the fade time plus half a second, so the default 0.25 gives 0.75 seconds
		// before success is reported.
		yield return new WaitForSeconds( m_fFadeDuration + 0.5f);

		dNotifySuccess.Invoke("UI Fade Out");
	}
	
	protected void MakeBlackScreenInverse()
	{
		UISprite _screenSprite = UINodeScreenFadeIn.m_spriteBlackFullScreen;

		if(_screenSprite != null)
		{
			UISprite _sprite = _screenSprite;
			ClbFade.DoAlpha(_sprite,EZAnimation.ANIM_MODE.FromTo, 1, 0, EZAnimation.linear, m_fFadeDuration, 0);
		}
		
		// The shared reference is cleared even when it was already null, so a second fade-out
		// finds nothing to animate.
		UINodeScreenFadeIn.m_spriteBlackFullScreen = null;
	}
}
