/*
 * Refreshes the localization data at startup. When the game data downloader reports a server
 * download, the Lokakit file is read from local storage and installed as the language database if
 * it passes validation; otherwise the current database is left unchanged. The saved language is
 * then reselected, and the node succeeds without yielding a frame.
 */
using System.Collections;
using UnityEngine;

using Solmevio.CoroutineTrees;
using Solmevio.Localization;
using Solmevio.Utils;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/Lokaki Load Node")]
public class LoadLokakiNode : BaseCoroutineNode
{
	#region Overriden functions
	public override string[] InputContextVariables	{get{return new string[] {														}; }}
	public override string[] OutputContextVariables	{get{return new string[] {														}; }}
	public override string NodeDescription			{get{return "Loads the Lokaki from the Server."; 								}}
	#endregion

	#region Load Lokaki
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// Language - Check first if new Lokakit was downloaded
		if (GameDataDownloader.IsDownloadFromServer())
		{
			// Load Language from server
			string sFileName = GameDataDownloader.FILES.Lokakit + ".dat";
			string sText = FileUtility.LoadFile(sFileName);

			if(GameDataDownloader.IsValidDownlodedData(sText))
				Lokaki.SetLanguageDatabase(sText, false);
		}

		// Resume last selected language
		Lokaki.SetCurrentLanguage(GameSaverUtility.GetLanguage());
		dNotifySuccess("Lokaki loaded!");
		yield break;
	}
	#endregion
}
