/*
 * Validates store purchases by sending their receipt data to the game web service and, when the
 * response holds a "result" array, giving each listed gift to the player and saving progress once.
 * ValidatePurchase and ValidatePurchases both start coroutines that go through
 * SingleValidationCoroutine, which runs the Google path. The shared counter iDoneValidatingCount
 * goes up once per finished validation, and the batch coroutine waits on it before calling its own
 * dDone. On failure a popup is shown and false is passed to the callback. Every path closes the
 * loading indicator before calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio;
using Solmevio.Patterns;
using Solmevio.Web;
using Solmevio.JSON;
using Solmevio.Store;

public class QuizPurchaseValidator : MonoBehaviour, IPurchaseValidator
{
	/// <summary>
	/// Counts validations that have reached their final step, whether from a server callback or
	/// from missing receipt data. Single and batch validations share it, and it is reset to 0 at
	/// the start of each batch.
	/// </summary>
	private int			iDoneValidatingCount;

	public QuizPurchaseValidator()
	{
	}

	/// <summary>
	/// The outcome comes back only through dDone, as a success flag together with the same data
	/// object that was passed in.
	/// </summary>
	public void ValidatePurchase(PurchaseValidationData dPurchaseParameters, Action<bool, PurchaseValidationData> dDone = null)
	{
		StartCoroutine(SingleValidationCoroutine(dPurchaseParameters, dDone));
	}

	public void ValidatePurchases(List<PurchaseValidationData> lPurchases, Action<bool, PurchaseValidationData> dStepFinished = null, Action dDone = null)
	{
		StartCoroutine(SequentialValidationCoroutine(lPurchases, dStepFinished, dDone));
	}
	
	/// <summary>
	/// Each single validation is awaited in turn, but those coroutines end once the request is
	/// handed to the web service, and its callback may run later. The while loop therefore waits
	/// until every callback has raised the counter. With an empty list, dDone runs at once because
	/// 0 &lt; 0 is false.
	/// </summary>
	private IEnumerator SequentialValidationCoroutine(List<PurchaseValidationData> lPurchases, Action<bool, PurchaseValidationData> dStepFinished = null, Action dDone = null)
	{
		Debug.Log("Validating Purchases!!");

		iDoneValidatingCount = 0;

		for (int i = 0; i < lPurchases.Count; ++i)
		{
			PurchaseValidationData pData = lPurchases[i];

			yield return StartCoroutine(SingleValidationCoroutine(pData, dStepFinished));
		}

		// Polls once per frame. If a web callback never runs, the counter stays short and dDone is
		// never called.
		while (iDoneValidatingCount < lPurchases.Count)
		{
			yield return null;
		}

		if (dDone != null)
			dDone();

		yield break;
	}

	public IEnumerator SingleValidationCoroutine(PurchaseValidationData dPurchaseParameters, Action<bool, PurchaseValidationData> dDone = null)
	{
		yield return StartCoroutine(GoogleSingleValidation(dPurchaseParameters, dDone));

		yield break;
	}

	protected IEnumerator AppleSingleValidation(PurchaseValidationData dPurchaseParameters, Action<bool, PurchaseValidationData> dDone = null)
	{
		string _tmReceipt = null;
		// If the receipt key is missing, the else branch below reports false without contacting
		// the server.
		if (dPurchaseParameters.TryGetValue("Store_TransactionReceipt", out _tmReceipt))
		{
			GameWebService.GetInstance().CallProcessAppleReceipt(_tmReceipt, delegate(OktWebRequestData req, OktWebRequestResponse res)
			{
				bool _bValidationSuccessful = false;
				bool _bPurchaseSuccessful = false;

				List<GiftData> lReceivedGifts = new List<GiftData>();

				// Only a parsed "result" array reports validation as successful; every failure
				// passes false to dDone while showing the failure popup.
				if (res.IsError() && res.sResponse.Contains("EXPIRED"))
				{
					// An error response containing "EXPIRED" skips every log message, but it still
					// reaches the failure popup below because both flags stay false.
					_bPurchaseSuccessful = false;
					_bValidationSuccessful = false;
				}
				else if (res.Passed())
				{
					string sContent = res.sResponse;
					if (!string.IsNullOrEmpty(sContent))
					{
						JsonObjectHelper jsonObj = new JsonObjectHelper(sContent);
						if (jsonObj.IsInitialized())
						{
							ArrayList _lResults = jsonObj.ToArray("result");
							if (_lResults != null)
							{
								// Each element is cast to Hashtable, so an element of any other
								// type throws InvalidCastException here.
								foreach (Hashtable _hResult in _lResults)
								{
									GiftData _dGiftData = ParseGiftData(_hResult);
									lReceivedGifts.Add(_dGiftData);
								}

								// An empty "result" array also counts as success, and no gifts are
								// given.
								_bPurchaseSuccessful = true;
								_bValidationSuccessful = true;
							}
							else
							{
								Debug.Log("[QuizPurchaseValidator] No 'result' key in JSON received from the server.");
							}
						}
						else
						{
							Debug.Log("[QuizPurchaseValidator] INVALID JSON RECEIVED FROM THE SERVER FOR THE PURCHASE.");
						}
					}
					else
                    {
						Debug.Log("[QuizPurchaseValidator] No response sent from server");
					}
				}
				else
				{
					Debug.Log("[QuizPurchaseValidator] Failed in server.");
				}

				if (_bPurchaseSuccessful)
				{
					for (int iIter = 0; iIter < lReceivedGifts.Count; ++iIter)
					{
						SingletonClass<PlayerDataManager>.GetInstance().GiveGift(lReceivedGifts[iIter]);
					}

					// Progress is saved once, after all gifts have been given, not once per gift.
					SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();
				}
				else
				{
					GenericPopup _pConfirmPopup = GenericPopup.SpawnConfirm("Purchase Failure", "Purchase failed!!");
					_pConfirmPopup.Show();
				}

				// The counter is raised before dDone runs, so a waiting batch sees this validation
				// as finished.
				++iDoneValidatingCount;

				Loading.CloseLoading();
				
				if (dDone != null)
					dDone(_bValidationSuccessful, dPurchaseParameters);
			});
		}
		else
			{
			if (string.IsNullOrEmpty(_tmReceipt))
			{
				Debug.Log("[QuizPurchaseValidator] Failed due to not having the receipt.");
			}

			GenericPopup _pConfirmPopup = GenericPopup.SpawnConfirm("Purchase Failure", "Purchase failed!!");
			_pConfirmPopup.Show();

			++iDoneValidatingCount;

			Loading.CloseLoading();

			if (dDone != null)
				dDone(false, dPurchaseParameters);
		}

		yield break;
	}

	protected IEnumerator GoogleSingleValidation(PurchaseValidationData dPurchaseParameters, Action<bool, PurchaseValidationData> dDone = null)
	{
		string _tmReceipt = null;
		string _tmSignature = null;

		// Both values are required. Because && short-circuits, a missing signature means the
		// receipt is never looked up, so _tmReceipt stays null and both log messages below are
		// written.
		if (dPurchaseParameters.TryGetValue("Google_Trans_Sign", out _tmSignature)
			&& dPurchaseParameters.TryGetValue("Google_Trans_Json", out _tmReceipt))
		{
			GameWebService.GetInstance().CallProcessGoogleReceipt(_tmReceipt, _tmSignature, delegate(OktWebRequestData req, OktWebRequestResponse res)
			{
				bool _bValidationSuccessful = false;
				bool _bPurchaseSuccessful = false;

				List<GiftData> lReceivedGifts = new List<GiftData>();

				// Like the Apple path, an "EXPIRED" error falls through to the popup without
				// logging anything.
				if (res.IsError() && res.sResponse.Contains("EXPIRED"))
				{
					_bPurchaseSuccessful = false;
					_bValidationSuccessful = false;
				}
				else if (res.Passed())
				{
					string sContent = res.sResponse;
					if (!string.IsNullOrEmpty(sContent))
					{
						JsonObjectHelper jsonObj = new JsonObjectHelper(sContent);
						if (jsonObj.IsInitialized())
						{
							ArrayList _lResults = jsonObj.ToArray("result");
							if (_lResults != null)
							{
								foreach (Hashtable _hResult in _lResults)
								{
									GiftData _dGiftData = ParseGiftData(_hResult);
									lReceivedGifts.Add(_dGiftData);
								}

								_bPurchaseSuccessful = true;
								_bValidationSuccessful = true;
							}
							else
							{
								Debug.Log("[QuizPurchaseValidator] No 'result' key in JSON received from the server.");
							}
						}
						else
						{
							Debug.Log("[QuizPurchaseValidator] INVALID JSON RECEIVED FROM THE SERVER FOR THE PURCHASE.");
						}
					}
					else
					{
						Debug.Log("[QuizPurchaseValidator] No response sent from server");
					}
				}
				else
				{
					Debug.Log("[QuizPurchaseValidator] Failed in server.");
				}

				if (_bPurchaseSuccessful)
				{
					for (int iIter = 0; iIter < lReceivedGifts.Count; ++iIter)
					{
						SingletonClass<PlayerDataManager>.GetInstance().GiveGift(lReceivedGifts[iIter]);
					}

					SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();
				}
				else
				{
					GenericPopup _pConfirmPopup = GenericPopup.SpawnConfirm("Purchase Failure", "Purchase failed!!");
					_pConfirmPopup.Show();
				}

				// As in the Apple path, this increment must come before dDone so that
				// SequentialValidationCoroutine can finish.
				++iDoneValidatingCount;

				Loading.CloseLoading();

				if (dDone != null)
					dDone(_bValidationSuccessful, dPurchaseParameters);
			});
		}
		else
		{
			if (string.IsNullOrEmpty(_tmSignature))
			{
				Debug.Log("[QuizPurchaseValidator] Failed due to not having the signature.");
			}

			if (string.IsNullOrEmpty(_tmReceipt))
			{
				Debug.Log("[QuizPurchaseValidator] Failed due to not having the original json.");
			}

			GenericPopup _pConfirmPopup = GenericPopup.SpawnConfirm("Purchase Failure", "Purchase failed!!");
			_pConfirmPopup.Show();

			++iDoneValidatingCount;

			Loading.CloseLoading();

			// A missing signature or receipt reports false to dDone, the same as a server failure.
			if (dDone != null)
				dDone(false, dPurchaseParameters);
		}

		yield break;
	}

	/// <summary>
	/// Builds a GiftData from one server result entry. For an EnergyRefill item it overwrites
	/// "quantity" in the given hashtable with the amount needed to reach MaxEnergyAllowed from the
	/// server defs. For example, a max of 10 and current energy of 3 gives 7. int.Parse throws if
	/// that defs value is not an integer.
	/// </summary>
	protected GiftData ParseGiftData(Hashtable pData)
	{
		if (pData["item_type"].ToString() == ITEM_TYPE.EnergyRefill.ToString())
		{
			int _iDefsEnergyAmmount = int.Parse(GameDataReaderUtility.GetDefsValue(GameDataDownloader.FILES.ServerDefs, "MaxEnergyAllowed"));
			int _iCurrEnergy = PlayerDataManager.Data.Energy;

			pData["quantity"] = _iDefsEnergyAmmount - _iCurrEnergy;
		}
		
		GiftData _dGiftResult = new GiftData(pData);
		return _dGiftResult;
	}
}
