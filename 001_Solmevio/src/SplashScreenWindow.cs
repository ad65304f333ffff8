/*
 * Plays a sequence of splash images and then closes the window. In Resource mode, each splash is a
 * texture loaded from Resources into m_sprite and faded in and out. In Reference mode, pre-placed
 * widgets are switched on in turn while m_pForeground gets the inverted alpha. While m_bEnabled is
 * set, Update drives both modes through UpdateModeResource. SetTextureIndex advances the splash
 * and returns false when none is left, which ends the show through OnFinishShow.
 */
using UnityEngine;
using System;

using Solmevio.Audio;
using Solmevio.Patterns;
using Solmevio.Gameplay;
using Solmevio.Localization;
using Solmevio.UI;
using Solmevio.Resolution;
using Solmevio.Serialization.Config;
using Solmevio.Utils;

public class SplashScreenWindow : UIWindow
{
	public const String PATH_PREFIX = "SplashScreen/Sprite_Background";

	public enum SEQUENCE_MODE : int
	{
		Resource = 0,
		Reference,
	}

	[SerializeField]
	protected SEQUENCE_MODE m_eMode = SEQUENCE_MODE.Resource;
	[SerializeField]
	protected Boolean m_bEnabled;
	[SerializeField]
	protected Single m_fTotalDuration;
	[SerializeField]
	protected Single m_fFadeDuration;

	[Header("Resource Mode")]
	[SerializeField]
	protected GameObject m_pContainerResource;
	[SerializeField]
	protected UITexture m_sprite;

	[Header("Reference Mode")]
	[SerializeField]
	protected GameObject m_pContainerReference;
	[SerializeField]
	protected UIWidget[] m_vSplashes;
	[SerializeField]
	protected UIWidget m_pForeground;

	protected Single m_fSplashTimer = 0f;
	protected Int32 m_iCurrentSplash = 0;


	public SplashScreenWindow()
	{

	}

	public Boolean IsEnabled() { return m_bEnabled; }

	protected override void Update()
	{
		base.Update();
		if (IsEnabled() == false) { return; }

		UpdateModeResource();
	}

	protected void Start()
	{
		if (m_eMode == SEQUENCE_MODE.Resource)
		{
			StartModeResource();
		}
		else if (m_eMode == SEQUENCE_MODE.Reference)
		{
			StartModeReference();
		}
	}

	protected void StartModeResource()
	{
		// Only the folder is checked here; the first Update loads the first texture.
		String sFolder = ResolutionSwitchController.GetAtlasFolder();
		if (String.IsNullOrEmpty(sFolder))
		{
			Debug.LogWarning("cant setup splash, empty path from ResolutionSwitchController.GetAtlasFolder()", this.gameObject);
			OnFinishShow();
		}
	}

	protected void StartModeReference()
	{
		if (m_vSplashes == null || m_vSplashes.Length == 0)
		{
			Debug.LogWarning("cant setup splash, m_vSplashes is empty.", this.gameObject);
			OnFinishShow();
		}
		for (Int32 i = 0; i < m_vSplashes.Length; i++)
		{
			UIWidget pSplash = m_vSplashes[i];
			if (pSplash != null)
			{
				pSplash.gameObject.SetActive(false);
			}
		}

		if (m_pForeground != null)
		{
			m_pForeground.depth = 8320 - 2;
		}
	}

	protected void UpdateModeResource()
	{
		// An index of 0 or less means nothing is shown yet, so the first splash is set.
		if (m_iCurrentSplash <= 0)
		{
			SetTextureIndex(1);
		}
		else
		{
			// Each splash fades in over m_fFadeDuration, holds at full alpha, fades out over the
			// last m_fFadeDuration and advances once past m_fTotalDuration. With total 3 and fade
			// 0.5, alpha is 0.5 at 0.25 s, 1 until 2.5 s and 0.5 again at 2.75 s; the next splash
			// loads after 3 s.
			m_fSplashTimer += Time.deltaTime;
			if (m_fSplashTimer <= m_fFadeDuration)
			{
				SetTargetAlpha(Mathf.Lerp(0f, 1f, (m_fSplashTimer / m_fFadeDuration)));
			}
			else if (m_fSplashTimer > m_fTotalDuration)
			{
				SetTargetAlpha(0f);
				if (SetTextureIndex(m_iCurrentSplash + 1))
				{
					// do nothing
				}
				else
				{
					OnFinishShow();
				}
			}
			else
			{
				Single fAlphaTimer = (m_fTotalDuration - m_fFadeDuration);
				if (m_fSplashTimer >= fAlphaTimer)
				{
					SetTargetAlpha(Mathf.Lerp(1f, 0f, (m_fSplashTimer - fAlphaTimer) / m_fFadeDuration));
				}
				else
				{
					SetTargetAlpha(1f);
				}
			}
		}
	}

	protected void SetTargetAlpha(Single fAlpha)
	{
		Boolean bReverseMode = false;
		if (m_eMode == SEQUENCE_MODE.Reference)
		{
			bReverseMode = true;
		}
		if (bReverseMode)
		{
			// Inverted so a splash at full alpha leaves the foreground fully transparent.
			fAlpha = ((1f) + (-fAlpha));
		}
		var pTarget = GetCurrentTarget();
		if (pTarget != null)
		{
			pTarget.alpha = fAlpha;
		}
	}

	protected UIWidget GetCurrentTarget()
	{
		if (m_eMode == SEQUENCE_MODE.Resource)
		{
			return m_sprite;
		}
		else if (m_eMode == SEQUENCE_MODE.Reference)
		{
			return m_pForeground;
		}
		return null;
	}

	public void OnClickScreen()
	{
		if (IsOpen() == false)
		{
			return;
		}
		// The next advance then asks for index Int32.MaxValue, which +1 reaches without overflow,
		// so the show ends. The timer jumps to at least the start of the fade-out, so the current
		// splash fades first.
		m_iCurrentSplash = Int32.MaxValue - 1;
		m_fSplashTimer = Mathf.Max(m_fSplashTimer, m_fTotalDuration - m_fFadeDuration);
	}

	public Boolean SetTextureIndex(Int32 iIndex)
	{
		Boolean bSuccess = false;
		m_iCurrentSplash = iIndex;
		if (m_eMode == SEQUENCE_MODE.Resource)
		{
			String sPath = ResolutionSwitchController.GetAtlasFolder() + PATH_PREFIX + iIndex.ToString();
			Texture pTexture = Resources.Load<Texture>(sPath);
			if (pTexture != null)
			{
				m_sprite.mainTexture = pTexture;
				m_sprite.alpha = 0f;
				m_sprite.MakePixelPerfect();
				bSuccess = true;
			}
			else
			{
				bSuccess = false;
			}

			if (bSuccess)
			{
				m_fSplashTimer = 0f;
			}
		}
		else if (m_eMode == SEQUENCE_MODE.Reference)
		{
			// Indices are 1-based here. The previous widget is switched off when the next one is
			// switched on.
			iIndex = iIndex - 1;
			if (iIndex < m_vSplashes.Length)
			{
				var pSplash = m_vSplashes[iIndex];
				if (pSplash != null)
				{
					bSuccess = true;
					pSplash.gameObject.SetActive(true);
					if (iIndex != 0)
					{
						pSplash = m_vSplashes[iIndex - 1];
						if (pSplash != null)
						{
							pSplash.gameObject.SetActive(false);
						}
					}
				}
			}

			if (bSuccess)
			{
				// For the first widget the timer is set past the total, so the next Update moves
				// on at once.
				if (iIndex == 0)
				{
					m_fSplashTimer = m_fTotalDuration + 1f;
				}
				else
				{
					m_fSplashTimer = 0f;
				}
			}
		}
		return bSuccess;
	}

	protected void OnFinishShow()
	{
		m_bEnabled = false;
		Close();
	}
}
