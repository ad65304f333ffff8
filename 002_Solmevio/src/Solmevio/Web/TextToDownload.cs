using UnityEngine;
using Solmevio.Web;

/// <summary>
/// Downloads text; GetTarget is the text once loaded.
/// </summary>
public class TextToDownload : ObjectToDownloadBase
{
	#region Constructors
	public TextToDownload(UtilityWWW.Callback pCallback, string sUrl)
		: base(sUrl, pCallback)
	{
	}
	#endregion

	#region Methods
	public override object GetWWWValue(WWW wwwObject)
	{
		return wwwObject.text;
	}

	public override bool IsValidValue(object value)
	{
		return value is string;
	}
	#endregion
}
