// Stand-in for the Fyber Unity SDK (namespace FyberPlugin), written from the game's calls. Ads can't
// be had here: no ad is ever available. A request is answered on the next frame with
// FyberCallback.AdNotAvailable, as the SDK answers asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat
	{
		REWARDED_VIDEO,
		INTERSTITIAL
	}

	public class Ad
	{
		public AdFormat AdFormat { get; private set; }

		public void Start()
		{
		}
	}

	public class AdResult
	{
		public string Message { get; private set; }
	}

	public class RequestError
	{
	}

	public class Settings
	{
	}

	public static class FyberCallback
	{
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<AdResult> AdFinished;

		internal static void RaiseAdNotAvailable(AdFormat eFormat)
		{
			if (AdNotAvailable != null)
			{
				AdNotAvailable(eFormat);
			}
		}
	}

	public class Fyber
	{
		public static Fyber With(string sAppId)
		{
			return new Fyber();
		}

		public Settings Start()
		{
			return new Settings();
		}
	}

	public static class FyberLogger
	{
		public static void EnableLogging(bool bEnable)
		{
		}
	}

	public class Requester
	{
		private readonly AdFormat m_eFormat;

		internal Requester(AdFormat eFormat)
		{
			m_eFormat = eFormat;
		}

		public Requester NotifyUserOnCompletion(bool bNotify)
		{
			return this;
		}

		/// <summary>Asks for an ad; the answer (never an ad) comes on the next frame.</summary>
		public void Request()
		{
			FyberAnswerer.Queue(m_eFormat);
		}
	}

	public static class RewardedVideoRequester
	{
		public static Requester Create()
		{
			return new Requester(AdFormat.REWARDED_VIDEO);
		}
	}

	public static class InterstitialRequester
	{
		public static Requester Create()
		{
			return new Requester(AdFormat.INTERSTITIAL);
		}
	}

	/// <summary>Delivers the answers to pending requests on the frame after they were made.</summary>
	internal class FyberAnswerer : MonoBehaviour
	{
		private static FyberAnswerer s_pInstance;
		private readonly List<AdFormat> m_vPending = new List<AdFormat>();

		internal static void Queue(AdFormat eFormat)
		{
			if (s_pInstance == null)
			{
				GameObject pObject = new GameObject("FyberAnswerer");
				DontDestroyOnLoad(pObject);
				s_pInstance = pObject.AddComponent<FyberAnswerer>();
			}
			s_pInstance.m_vPending.Add(eFormat);
		}

		private void Update()
		{
			List<AdFormat> vAnswered = new List<AdFormat>(m_vPending);
			m_vPending.Clear();
			foreach (AdFormat eFormat in vAnswered)
			{
				FyberCallback.RaiseAdNotAvailable(eFormat);
			}
		}
	}
}
