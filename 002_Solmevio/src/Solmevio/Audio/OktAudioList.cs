using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.Utils;

namespace Solmevio.Audio
{
	/// <summary>
	/// The game's sounds by name, each an AudioSource of the list's object. A name gets its item the
	/// first time it is asked for. Sound effects play only while the Sfx sound group is on
	/// (ClbSound). The list keeps which sounds play and at what volume; what is heard is the
	/// engine's business.
	/// </summary>
	public class OktAudioList : MonoBehaviour
	{
		#region Types
		[Serializable]
		public class AudioItem
		{
			public string m_sName;
			public AudioClip m_pClip;
			public AudioSource m_pSource;

			public AudioSource GetAudioSource()
			{
				return m_pSource;
			}
		}
		#endregion

		#region Fields
		[SerializeField]
		protected List<AudioItem> m_vItems = new List<AudioItem>();
		#endregion

		#region Static Methods
		public static OktAudioList GetInstance()
		{
			return Singleton<OktAudioList>.Instance;
		}

		/// <summary>
		/// Plays the sound sName after fDelay seconds, and then calls dOnFinished once it has ended.
		/// Returns its source, or null while the Sfx group is off.
		/// </summary>
		public static AudioSource Play(string sName, float fDelay = 0f, Action dOnFinished = null)
		{
			if (!ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx))
			{
				return null;
			}
			OktAudioList pList = GetInstance();
			AudioSource pSource = pList.GetAudioByName(sName).GetAudioSource();
			if (fDelay > 0f)
			{
				Scheduler.Execute(() => pSource.Play(), fDelay);
			}
			else
			{
				pSource.Play();
			}
			if (dOnFinished != null)
			{
				Scheduler.Execute(dOnFinished, fDelay + pList.GetAudioLength(sName));
			}
			return pSource;
		}

		public static void Stop(string sName, float fFadeTime = 0f)
		{
			GetInstance().StopAudio(sName, fFadeTime);
		}
		#endregion

		#region Methods
		public AudioItem GetAudioByName(string sName)
		{
			AudioItem pItem = m_vItems.Find(p => p.m_sName == sName);
			if (pItem == null)
			{
				pItem = new AudioItem { m_sName = sName };
				m_vItems.Add(pItem);
			}
			if (pItem.m_pSource == null)
			{
				pItem.m_pSource = gameObject.AddComponent<AudioSource>();
			}
			return pItem;
		}

		/// <summary>
		/// The length in seconds of the clip of sName, or fDefault when it has none.
		/// </summary>
		public float GetAudioLength(string sName, float fDefault = 0f)
		{
			AudioItem pItem = m_vItems.Find(p => p.m_sName == sName);
			if (pItem == null || pItem.m_pClip == null || pItem.m_pClip.frequency == 0)
			{
				return fDefault;
			}
			return (float)pItem.m_pClip.samples / pItem.m_pClip.frequency;
		}

		/// <summary>
		/// Stops the sound sName, fading its volume out over fFadeTime seconds first.
		/// </summary>
		public void StopAudio(string sName, float fFadeTime = 0f)
		{
			AudioItem pItem = m_vItems.Find(p => p.m_sName == sName);
			if (pItem == null || pItem.m_pSource == null || !pItem.m_pSource.isPlaying)
			{
				return;
			}
			if (fFadeTime > 0f)
			{
				StartCoroutine(FadeOut(pItem.m_pSource, fFadeTime));
			}
			else
			{
				pItem.m_pSource.Stop();
			}
		}

		private IEnumerator FadeOut(AudioSource pSource, float fFadeTime)
		{
			float fVolume = pSource.volume;
			for (float fPast = 0f; fPast < fFadeTime; fPast += Time.deltaTime)
			{
				pSource.volume = Mathf.Lerp(fVolume, 0f, fPast / fFadeTime);
				yield return null;
			}
			pSource.Stop();
			pSource.volume = fVolume;
		}
		#endregion
	}
}
