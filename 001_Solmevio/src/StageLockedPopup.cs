/*
 * Handles the results of subscription and restore requests for a locked stage. Each handler first
 * closes the loading indicator opened under its key. A successful subscription then closes the
 * popup, and either failure closes it and afterwards shows a confirm message.
 */
using UnityEngine;

public class StageLockedPopup : QuizBasePopup
{
	private void OnSubscriptionSuccess(string obj)
	{
		Loading.CloseLoading("StageLockedPopup_Subscribe");
		Close();
	}

	private void OnSubscriptionFail(string obj)
	{
		Loading.CloseLoading("StageLockedPopup_Subscribe");

		CloseAndDoSomething(() =>
							{
								GenericPopup pGenericPopup	= GenericPopup.Spawn();
								string		 sMsg			= Solmevio.Localization.Lokaki.GetText(218);

								pGenericPopup.ShowConfirm(string.Empty, sMsg, null);
							});
	}

	private void OnSubsRestoreSuccess(string obj)
	{
		Loading.CloseLoading("StageLockdPopup_Restore");

		// A successful restore leaves this popup open and queues a confirm popup through
		// SpawnForQueue.
		GenericPopup.SpawnForQueue((UIPopup pop) =>
									{
		                            	GenericPopup popup = (UIPopup)pop as GenericPopup;
		                            	
		                            	popup.ShowConfirm(Solmevio.Localization.Lokaki.GetText(140), Solmevio.Localization.Lokaki.GetText(220), null);
									});
	}

	private void OnSubsRestoreFail(string obj)
	{
		Loading.CloseLoading("StageLockdPopup_Restore");

		CloseAndDoSomething(() =>
							{
								GenericPopup	pGenericPopup = GenericPopup.Spawn();
		
								pGenericPopup.ShowConfirm(string.Empty, Solmevio.Localization.Lokaki.GetText (239), null);
							});
	}
}
