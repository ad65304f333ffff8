using UnityEngine;
using Solmevio.Web;

/// <summary>
/// Downloads bytes; GetTarget is the byte[] once loaded.
/// </summary>
public class BinaryToDownload : ObjectToDownloadBase
{
	#region Constructors
	public BinaryToDownload(UtilityWWW.Callback pCallback, string sUrl)
		: base(sUrl, pCallback)
	{
	}
	#endregion

	#region Methods
	public override object GetWWWValue(WWW wwwObject)
	{
		return wwwObject.bytes;
	}

	public override bool IsValidValue(object value)
	{
		return value is byte[];
	}
	#endregion
}
