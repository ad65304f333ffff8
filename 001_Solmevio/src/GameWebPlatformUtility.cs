/*
 * Tracks a timed code activation entirely through static state. Each request method stores one
 * callback, passes a JSON body to GameWebService.CallTestPrototype, and names a matching handler.
 * That handler checks the response, starts or clears a stopwatch and the expiration duration,
 * records the used flag, and then calls the stored callback with the success flag.
 * GetCodeActivationRemainingTime reads the stopwatch against the duration. A PlayerPrefs key, set
 * on activation and deleted on cancel, records whether activation was requested. SetupCursor
 * separately builds a persistent custom mouse cursor on the web platform.
 */
using System;
using Solmevio;
using Solmevio.Debug;
using Solmevio.JSON;
using Solmevio.Utils;
using Solmevio.Web;
using UnityEngine;

public abstract class GameWebPlatformUtility
{
	/// 
	/// CODE 
	/// 
	protected const string PREFS_KEY_CODE_ACTIVE = "OktWebGL.m_bCodeActive";
	/// <summary>
	/// Compared directly with the stopwatch's GetTimePast, so it shares that unit. A missing
	/// "expiration" gives -1, which makes the remaining time 0.
	/// </summary>
	protected static float m_fCodeTotalDuration;
	/// <summary>
	/// Null means no running code, so the remaining time reads 0.
	/// </summary>
	protected static OktStopwatch m_pCodeTimer;
	/// <summary>
	/// One shared slot: a second request made before a response arrives replaces the first
	/// callback, and only the latest caller is notified.
	/// </summary>
	protected static Action<bool> m_delCodeResponse;
	protected static bool m_bCodeUsed;
	
	public static void RequestCodeActivation(Action<bool> delResponse)		
	{
		// Clearing the timer first makes the remaining time read 0 until a passing response starts
		// a new one.
		m_pCodeTimer = null;
		m_delCodeResponse = delResponse;
		
		string sDesiredResult = "{\"passed\":1,\"time\":1470170060,\"result\":{\"expiration\":10,\"code\":\"cW5p\"}}";
		GameWebService.GetInstance().CallTestPrototype(sDesiredResult, OnResponseCodeActivation);
	}
	
	protected static void OnResponseCodeActivation(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		bool bPassed = false;
		if(pResponse.Passed()) {
			bPassed = true;
			
			m_pCodeTimer = new OktStopwatch(false);
			m_pCodeTimer.Start();
			
			// If no result object is found, the duration keeps its previous value while the new
			// timer still starts.
			JsonObjectHelper pJsonResult = GameWebService.GetJsonObjectResult(pResponse);
			if(pJsonResult != null) {
				// With "expiration" 10 and 4 units elapsed, GetCodeActivationRemainingTime returns
				// 6.
				m_fCodeTotalDuration = pJsonResult.GetFloat("expiration", -1);
			}
			
			// Activated, save this on local progression.
			SetCodeActiveRequest(true);
		}
		
		if(m_delCodeResponse != null) {
			m_delCodeResponse(bPassed);
		}
	}
	
	
	
	
	public static void RequestCodeCancel(Action<bool> delResponse)
	{
		m_delCodeResponse = delResponse;
		string sDesiredResult = "{\"passed\":0,\"result\":\"ACTION_NOT_COMPLETED\",\"data\":false}";
		GameWebService.GetInstance().CallTestPrototype(sDesiredResult, OnResponseCodeCancel);
	}
	
	protected static void OnResponseCodeCancel(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		bool bPassed = false;
		if(pResponse.Passed()) {
			bPassed = true;
		}
		else {
			// I must be nice with php web...it returns sometimes passed 0 when minigames
			// are calling this function during their leave flow. I did the request and it canceled
			// correctly...but which mean it returns an error message.
			// So...I will consider passed if I get a response with a given result field.
			JsonObjectHelper pJsonResult = new JsonObjectHelper(pResponse.sResponse);
			string sResult = pJsonResult.GetString("result", null);
			if(sResult == "ACTION_NOT_COMPLETED") {
				bPassed = true;
			}
		}
		
		// A successful cancel clears both timer and duration, so the remaining time drops to 0 and
		// the saved request flag is removed.
		if(bPassed)
		{
			m_pCodeTimer = null;
			m_fCodeTotalDuration = 0.0f;
			
			// Deactivated, clear code on local progression.
			SetCodeActiveRequest(false);
		}
		
		if(m_delCodeResponse != null) {
			m_delCodeResponse(bPassed);
		}
	}	
	
	public static void RequestCodeStatus(Action<bool> delResponse)
	{
		m_pCodeTimer = null;
		m_delCodeResponse = delResponse;
		
		// TEST CODE! Response can be overriden by PlayerPrefs value.
		string sStatus = null;
		// The stored int "test" picks the body: 0 active and unused, 1 used, 2 (the default)
		// neither. Any other value leaves sStatus null.
		int iStatus = PlayerPrefs.GetInt("test", 2);
		if(iStatus == 0) {
			sStatus = "{\"passed\":1,\"time\":1470232650,\"result\":{\"active\":true,\"used\":false,\"expiration\":567}}";
		}
		if(iStatus == 1) {
			sStatus = "{\"passed\":1,\"time\":1470232650,\"result\":{\"active\":false,\"used\":true,\"expiration\":567}}";
		}
		if(iStatus == 2) {
			sStatus = "{\"passed\":1,\"time\":1470232650,\"result\":{\"active\":false,\"used\":false,\"expiration\":567}}";
		}
		
		GameWebService.GetInstance().CallTestPrototype(sStatus, OnResponseCodeStatus);
	}
	
	protected static void OnResponseCodeStatus(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		bool bPassed = false;
		if(pResponse.Passed()) 
		{
			bPassed = true;
			
			JsonObjectHelper pJsonResult = GameWebService.GetJsonObjectResult(pResponse);
			if(pJsonResult != null) 
			{
				var bUsed = pJsonResult.GetBool("used");
				var bActive = pJsonResult.GetBool("active");
				
				// Reset on every parsed status, so IsCodeUsed only stays true while the latest
				// status reports "used".
				m_bCodeUsed = false;
				// Only an active, unused code starts the timer. Otherwise the timer stays null,
				// because the request cleared it.
				if(bActive && !bUsed) {
					m_fCodeTotalDuration = pJsonResult.GetFloat("expiration", -1);
					
					m_pCodeTimer = new OktStopwatch(false);
					m_pCodeTimer.Start();
				}
				else if(bUsed)
				{
					m_bCodeUsed = true;
				}

				if(bUsed)
				{
					Debug.Log("todo: SaveDataManager.StaticDeleteCurrentSave();");
				}
			}
		}
		

		if(m_delCodeResponse != null) {
			m_delCodeResponse(bPassed);
		}		
	}
	
	public static float GetCodeActivationRemainingTime()
	{
		float fRemainingTime = 0.0f;
		if(m_pCodeTimer != null) 
		{
			float fTimePast = m_pCodeTimer.GetTimePast();
			// Clamped at 0: a duration of 567 with 600 elapsed gives max(0, -33) = 0.
			fRemainingTime = Mathf.Max(0, m_fCodeTotalDuration - fTimePast);
		}
		
		return fRemainingTime;
	}
	
	public static bool IsCodeUsed()
	{
		return m_bCodeUsed;
	}
	
	
	
	
	public static void SetCodeActiveRequest(bool bActive)
	{
		if(bActive) {
			PlayerPrefs.SetInt(PREFS_KEY_CODE_ACTIVE, 1);
		}
		else {
			PlayerPrefs.DeleteKey(PREFS_KEY_CODE_ACTIVE);
		}
	}
	
	public static bool DidCodeActiveRequest()
	{
		bool bReturnValue = false;
		// Any nonzero stored value counts as requested, and a missing key counts as not requested.
		int iValue = PlayerPrefs.GetInt(PREFS_KEY_CODE_ACTIVE, 0);
		if(iValue == 0) {
			bReturnValue = false;
		}
		else {
			bReturnValue = true;
		}
		
		return bReturnValue;
	}		
	
	public static void SetupCursor()
	{
		if(!QuizUtility.IsWebPlatform()) {
			return;
		}
		
		// Each call creates another cursor object that survives scene loads, so it should run
		// once.
		GameObject pMouseObject = new GameObject("OktCustomCursor");
		GameObject.DontDestroyOnLoad(pMouseObject);
		
		OktCustomCursor pMouseCursor = pMouseObject.AddComponent<OktCustomCursor>();
		string sPath1 = "GUI/Textures/sprite_mouse_icon";
		string sPath2 = "GUI/Textures/sprite_mouse_click_icon";
		pMouseCursor.m_pDefault = Resources.Load<Texture2D>(sPath1);
		pMouseCursor.m_pOnPress = Resources.Load<Texture2D>(sPath2);
	}
}
