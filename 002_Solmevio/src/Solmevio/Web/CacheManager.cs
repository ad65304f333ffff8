using System.Collections.Generic;
using Solmevio.Web;

/// <summary>
/// A web service's response cache: the passed responses of requests that use the cache, by action
/// and signature. Actions on the ignore list are never kept; a passed response of an action clears
/// the responses of the actions mapped to it in ClearCacheTriggers.
/// </summary>
public class CacheManager
{
	#region Nested types
	/// <summary>
	/// Which actions' cached responses an action's response makes stale.
	/// </summary>
	public class CacheTriggers
	{
		protected readonly Dictionary<string, List<string>> m_vMappings = new Dictionary<string, List<string>>();

		/// <summary>
		/// A passed response of sAct clears the cached responses of sClearedAct.
		/// </summary>
		public void AddMapping(string sAct, string sClearedAct)
		{
			List<string> vCleared;
			if (!m_vMappings.TryGetValue(sAct, out vCleared))
			{
				vCleared = new List<string>();
				m_vMappings[sAct] = vCleared;
			}
			vCleared.Add(sClearedAct);
		}

		public List<string> GetMappings(string sAct)
		{
			List<string> vCleared;
			return m_vMappings.TryGetValue(sAct, out vCleared) ? vCleared : new List<string>();
		}
	}
	#endregion

	#region Static Fields
	protected static readonly HashSet<string> s_vIgnoreList = new HashSet<string>();

	public static readonly CacheTriggers ClearCacheTriggers = new CacheTriggers();
	#endregion

	#region Fields
	/// <summary>
	/// Action to (signature to response).
	/// </summary>
	protected readonly Dictionary<string, Dictionary<string, string>> m_vCache = new Dictionary<string, Dictionary<string, string>>();
	#endregion

	#region Static Methods
	/// <summary>
	/// Responses of sAct are never cached.
	/// </summary>
	public static void AddToIgnoreList(string sAct)
	{
		s_vIgnoreList.Add(sAct);
	}
	#endregion

	#region Methods
	public void ClearCache()
	{
		m_vCache.Clear();
	}

	/// <summary>
	/// The cached response of the same request, or null.
	/// </summary>
	public string GetResponse(OktWebRequestData pData)
	{
		Dictionary<string, string> vResponses;
		string sResponse;
		if (pData.sSignature != null && m_vCache.TryGetValue(pData.sAct, out vResponses) && vResponses.TryGetValue(pData.sSignature, out sResponse))
		{
			return sResponse;
		}
		return null;
	}

	/// <summary>
	/// Takes note of a response: a passed one clears what its action makes stale, and is kept if
	/// the request uses the cache and its action is not ignored.
	/// </summary>
	public void OnResponse(OktWebRequestData pData, OktWebRequestResponse pResponse)
	{
		if (!pResponse.Passed())
		{
			return;
		}
		foreach (string sClearedAct in ClearCacheTriggers.GetMappings(pData.sAct))
		{
			m_vCache.Remove(sClearedAct);
		}
		if (pData.bUseCache && pData.sSignature != null && !s_vIgnoreList.Contains(pData.sAct))
		{
			Dictionary<string, string> vResponses;
			if (!m_vCache.TryGetValue(pData.sAct, out vResponses))
			{
				vResponses = new Dictionary<string, string>();
				m_vCache[pData.sAct] = vResponses;
			}
			vResponses[pData.sSignature] = pResponse.sResponse;
		}
	}
	#endregion
}
