/*
 * Static helpers shared by SDK wrappers: tagged debug logging, wrapping a string array in a JSON
 * object under an "args" key, and flattening arrays into readable bracketed text.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Solmevio.JSON;

namespace Solmevio.SDK 
{
	public static class RenrenorSDKHelper
	{
		//=======================================================
		//		Delegates
		//=======================================================
		public delegate void OnComplete();
		public delegate void OnCompleteIntParam(int iInt);

		//=======================================================
		//		Logging
		//=======================================================
		[Conditional("DEBUG")]
		public static void LogSDK(string sSdkName, string sLogMsg)
		{
			// Because the method is Conditional on DEBUG, calls to it and the building of their
			// argument strings are removed from builds without that symbol.
			UnityEngine.Debug.Log("[" + sSdkName + "] " + sLogMsg);
		}
		[Conditional("DEBUG")]
		public static void ErrorSDK(string sSdkName, string sLogMsg)
		{
			UnityEngine.Debug.LogError("[" + sSdkName + "] " + sLogMsg);
		}
		/// <summary>
		/// The AvailableSDKs overloads have empty bodies, so they log nothing even in DEBUG builds.
		/// </summary>
		[Conditional("DEBUG")]
		public static void LogSDK(AvailableSDKs eSdkName, string sLogMsg)
		{
		}
		[Conditional("DEBUG")]
		public static void ErrorSDK(AvailableSDKs eSdkName, string sLogMsg)
		{
		}

		public static string ToJsonArray(string[] sArray)
		{
			Hashtable data = new Hashtable();
			data ["args"] = sArray;
			// The array is not encoded bare; it becomes the single "args" member of a JSON object.
			string jsonString = MiniJSON.JsonEncode (data);
			return jsonString;
		}

		public static string ArrayToString(string[] pParam)
		{
			if (pParam == null)
			{
				return string.Empty;
			}

			string str = string.Empty;

			for (int i = 0; i < pParam.Length; i++)
			{
				// Each element is followed by two spaces, so {"a","b"} gives "[a]  [b]  " with a
				// trailing gap. A null array gives an empty string, and an empty array gives the
				// same.
				str += "[" + pParam[i] + "]  ";
			}

			return str;
		}

		public static string ArrayToString(int[] pParam)
		{
			if (pParam == null)
			{
				return string.Empty;
			}

			string str = string.Empty;

			for (int i = 0; i < pParam.Length; i++)
			{
				str += "[" + pParam[i] + "]  ";
			}

			return str;
		}
	}
}
