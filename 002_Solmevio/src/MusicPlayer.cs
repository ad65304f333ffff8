using System.Collections;
using UnityEngine;
using Solmevio.Utils;

/// <summary>
/// Plays the background music: one source at a time, switched and paused with volume fades run
/// on the Scheduler. While the Music sound group is off (ClbSound) the music plays at volume 0.
/// </summary>
public static class MusicPlayer
{
	#region Fields
	private static AudioSource s_pCurrent;
	private static float s_fVolume = 1f;
	/// <summary>
	/// Raised by each new fade, so the fades started before it stop.
	/// </summary>
	private static int s_iFade;
	#endregion

	#region Methods
	/// <summary>
	/// Fades the playing music out over fFadeTime and stops it; after fDelay seconds starts
	/// pNewSource (if any) and fades it in to fVolume. The source already playing is kept.
	/// </summary>
	public static void TogglePlaySoundWithFade(AudioSource pNewSource, float fVolume, float fFadeTime, float fDelay)
	{
		s_fVolume = fVolume;
		if (pNewSource != null && pNewSource == s_pCurrent)
		{
			Fade(s_pCurrent, TargetVolume(), fFadeTime, false);
			return;
		}
		if (s_pCurrent != null)
		{
			Fade(s_pCurrent, 0f, fFadeTime, true);
		}
		s_pCurrent = pNewSource;
		if (pNewSource != null)
		{
			int iFade = s_iFade;
			Scheduler.Execute(() =>
			{
				if (iFade == s_iFade && s_pCurrent == pNewSource)
				{
					pNewSource.volume = 0f;
					pNewSource.Play();
					Fade(pNewSource, TargetVolume(), fFadeTime, false);
				}
			}, fDelay);
		}
	}

	/// <summary>
	/// Fades the music out over fFadeTime and pauses it.
	/// </summary>
	public static void Pause(float fFadeTime)
	{
		if (s_pCurrent != null)
		{
			AudioSource pSource = s_pCurrent;
			Fade(pSource, 0f, fFadeTime, false, () => pSource.Pause());
		}
	}

	/// <summary>
	/// Resumes the paused music and fades it in over fFadeTime.
	/// </summary>
	public static void Resume(float fFadeTime)
	{
		if (s_pCurrent != null)
		{
			s_pCurrent.UnPause();
			Fade(s_pCurrent, TargetVolume(), fFadeTime, false);
		}
	}

	/// <summary>
	/// Applies the Music group's state (ClbSound) to the music playing now.
	/// </summary>
	public static void UpdateVolume()
	{
		if (s_pCurrent != null)
		{
			Fade(s_pCurrent, TargetVolume(), 0f, false);
		}
	}

	private static float TargetVolume()
	{
		return ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music) ? s_fVolume : 0f;
	}

	private static void Fade(AudioSource pSource, float fTarget, float fTime, bool bStop, System.Action dDone = null)
	{
		Scheduler.Execute(_Fade(pSource, fTarget, fTime, bStop, dDone, ++s_iFade));
	}

	private static IEnumerator _Fade(AudioSource pSource, float fTarget, float fTime, bool bStop, System.Action dDone, int iFade)
	{
		float fStart = pSource.volume;
		for (float fPast = 0f; fPast < fTime; fPast += Time.deltaTime)
		{
			// A later fade of the current music takes over; a stopping fade of old music goes on.
			if (pSource == null || (!bStop && iFade != s_iFade))
			{
				yield break;
			}
			pSource.volume = Mathf.Lerp(fStart, fTarget, fPast / fTime);
			yield return null;
		}
		if (pSource == null || (!bStop && iFade != s_iFade))
		{
			yield break;
		}
		pSource.volume = fTarget;
		if (bStop)
		{
			pSource.Stop();
		}
		if (dDone != null)
		{
			dDone();
		}
	}
	#endregion
}
