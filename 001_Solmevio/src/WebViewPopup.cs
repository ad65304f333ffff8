using UnityEngine;

/// <summary>
/// A popup that shows a web page. The page itself is drawn by the device's web view, which the
/// player here has not: the popup keeps the address and its size.
/// </summary>
public class WebViewPopup : UIPopup
{
	protected string m_sUrl = string.Empty;
	protected bool m_bFullScreen = false;

	/// <summary>
	/// Opens the popup on sUrl.
	/// </summary>
	public static WebViewPopup OpenUrl(string sUrl)
	{
		WebViewPopup pPopup = UIPopupManager.OpenPopup<WebViewPopup>();
		if (pPopup != null)
		{
			pPopup.m_sUrl = sUrl;
		}
		return pPopup;
	}

	public void SetSizeFullScreen()
	{
		m_bFullScreen = true;
	}

}
