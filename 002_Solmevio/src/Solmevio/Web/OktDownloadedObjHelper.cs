using System.IO;
using Solmevio.Utils;

/// <summary>
/// Copies of downloads on disk, by URL: under persistentDataPath, in Downloads/, named by the md5
/// of the URL.
/// </summary>
public class OktDownloadedObjHelper
{
	#region Constants
	public const string FOLDER = "Downloads";
	#endregion

	#region Methods
	public bool IsSaved(string sUrl)
	{
		return FileUtility.Exists(GetFileName(sUrl));
	}

	public byte[] Load(string sUrl)
	{
		return File.ReadAllBytes(FileUtility.GetPath(GetFileName(sUrl)));
	}

	public void Save(string sUrl, byte[] vData)
	{
		FileUtility.SaveFile(GetFileName(sUrl), vData);
	}

	public void DeleteSaved(string sUrl)
	{
		if (IsSaved(sUrl))
		{
			File.Delete(FileUtility.GetPath(GetFileName(sUrl)));
		}
	}

	protected string GetFileName(string sUrl)
	{
		return Path.Combine(FOLDER, new DESEncryptionUtility().ToMD5(sUrl));
	}
	#endregion
}
