/*
 * Requests available ads from the server at "<ServiceURL>/availableads/<gameId>/<zone>/<event>"
 * and hands the response text back with the zone and event. Initialize must run first, since
 * RequestAd builds the URL from its stored values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Solmevio.Utils.Extensions;

public class RenrenorAdsNetworkServer : MonoBehaviour
{
	private string m_sAdNetworkServerUrl;
	private string m_sGameId;

	public void Initialize (string sServiceUrl, string sGameId)
	{
		m_sAdNetworkServerUrl = sServiceUrl;
		m_sGameId = sGameId;
	}

	public void RequestAd (string sZone, string sEventId, string sPostData, Action<string, string, string> dResponseCallback)
	{
		string sAdRequestUri = m_sAdNetworkServerUrl + "/availableads/{0}/{1}/{2}";
		sAdRequestUri = sAdRequestUri.FormatString(m_sGameId, sZone, sEventId);
		StartCoroutine(MakeRequest(sAdRequestUri, sPostData, sZone, sEventId, dResponseCallback));
	}

	/// <summary>
	/// Error text replaces the body when the request fails, so callers get one string either way
	/// and must tell them apart by content.
	/// </summary>
	protected virtual string ParseResponse (WWW www)
	{
		string sResponse = string.Empty;
		if (www.error == null)
			sResponse = www.text;
		else
			sResponse = www.error;
		return sResponse;
	}

	private IEnumerator MakeRequest(string URL, string sPostData, string sZoneId, string sEventId, Action<string, string, string> dHandleResponse)
	{
		WWWForm form = new WWWForm();
		form.AddField ("data", sPostData);

		var www = new WWW(URL);

		yield return www;

		string sResponse = ParseResponse (www);
		// Called once per request after the WWW completes, with the zone and event passed through
		// unchanged.
		dHandleResponse (sZoneId, sEventId, sResponse);
	}
}
