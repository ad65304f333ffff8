/*
 * Downloads, caches and serves the game's settings files. SetFileChangeDate must run first: it
 * builds the DynamicFile table from the FILES enum and compares each file's server change date
 * with the one stored in PlayerPrefs, which decides whether the saved copy can be reused.
 * InitDownloadCoroutine then fetches the question database for the current language, falling back
 * to the default language, and after that every other file, saving each one to disk with its new
 * date. GetFile serves file contents from memory, from the saved copy or from bundled Resources,
 * depending on the server mode and on whether the download finished and succeeded.
 */
using UnityEngine;
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Solmevio;
using Solmevio.Utils;
using Solmevio.Web;

using Solmevio.Patterns;
using Solmevio.Ads;
using Solmevio.JSON;
using Solmevio.Localization;

using GameProfile;

public class GameDataDownloader
{
	/// <summary>
	/// Folder under Resources for bundled fallbacks, so FILES.MapStyle is loaded from
	/// "GameSettings/MapStyle".
	/// </summary>
	const string RESOURCES_PATH	= "GameSettings/";
	
	protected bool 				m_bDownloadComplete =false;
	protected bool 				m_bDownloadSuccess =false;
	protected bool 				m_bQuestionDbDLComplete;

	/// <summary>
	/// Null until IsDownloadFromServer first runs, then fixed for the rest of the process; Clear
	/// does not reset it.
	/// </summary>
	protected static bool?		m_bIsDownloadFromServer	= null;

	public DynamicFile[]		m_pDynamicFile;
	private static GameDataDownloader m_instance;

	protected bool				m_bAllFilesDone;
	protected int				m_iCurrentAttempt;
	protected int				m_iDownloadProgress;
	protected int				m_iDownloadTotal;
	
	/// <summary>
	/// Lazily built cache of every FILES value except None; see GetFileList.
	/// </summary>
	protected static FILES[]	m_vAvailableFiles = null;

	public static GameDataDownloader GetInstance()
	{
		// Creates the instance on first use; a new instance has no file table until
		// SetFileChangeDate fills it.
		return (m_instance != null) ? m_instance : m_instance = new GameDataDownloader();
	}

	public static void Clear()
	{
		// Drops the file entries and their loaded data, then the singleton, so the next
		// GetInstance starts with a null table and needs SetFileChangeDate again.
		if (IsDownloadFromServer() && m_instance != null && m_instance.m_pDynamicFile != null)
		{
			for (int i = m_instance.m_pDynamicFile.Length - 1; i >= 0; --i)
			{
				m_instance.m_pDynamicFile[i] = null;
			}
		}

		m_instance = null;
	}

	public IEnumerator InitDownloadCoroutine(Action<bool> pCallback)
	{
		m_bDownloadComplete = false;

		// The question database is handled first, then the general files, and the download is
		// complete and the callback runs only after both coroutines have finished.
		yield return Scheduler.GetInstance().StartCoroutine(InitDownloadQuestionsDatabase());
		yield return Scheduler.GetInstance().StartCoroutine(InitDownloadGameGeneralFiles());

		m_bDownloadComplete = true;
		OnDownloadComplete(pCallback);
	}

	public IEnumerator InitDownloadGameGeneralFiles()
	{
		// Starts optimistic; only a failed non-Lokakit file clears it below, and IsReady depends
		// on it.
		m_bDownloadSuccess = true;

		if (IsDownloadFromServer() == false)
		{
			yield return null;
			yield break;
		}

		m_iDownloadProgress		= 0;
		// Non-zero while the list is being built so GetDownloadProgress returns 0 instead of
		// dividing by zero; replaced by the real queued count below.
		m_iDownloadTotal		= 1;
	
		GameDataReaderUtility.ClearCache();
		
		m_iCurrentAttempt		= 0;
		
		if(m_pDynamicFile == null)
			Debug.LogError("Dynamic File equals to null (something wrong happened)...");
		
		string sRoot = "http://203.0.113.10//gameservice/app/protected/config/GameSettings/";
		
		sRoot = GameWebService.GetInstance().GetDownloadSettingsUrl();
		
		List<DynamicFile> vXmlsToDownload = new List<DynamicFile>();
		
		for(int i=0; i<m_pDynamicFile.Length; i++)
		{
			DynamicFile pDynamicFile	= m_pDynamicFile[i];

			// The question database is handled by InitDownloadQuestionsDatabase, which runs before
			// this.
			if(pDynamicFile.eFile == FILES.QuestionData)
				continue;
			
			// A saved copy is reused when it is valid; a date of "SKIP" with an unusable copy
			// falls back to the bundled Resources file; otherwise bLoaded stays false and the file
			// is downloaded.
			if(pDynamicFile.bSaved == true)
			{
				if(pDynamicFile.sFullFileName.EndsWith(".db") == true)
				{
					pDynamicFile.sFileData = FileUtility.LoadFile(pDynamicFile.sFullSaveFileName, false);
				}
				else
				{
					pDynamicFile.sFileData = FileUtility.LoadFile(pDynamicFile.sFullSaveFileName);
				}
				
				if(IsValidDownlodedData(pDynamicFile.sFileData) == true)
				{
					pDynamicFile.bLoaded = true;
				}
				else if(pDynamicFile.GetChangeDate() == "SKIP")
				{
					pDynamicFile.sFileData = GetFileResources(pDynamicFile.eFile);
					pDynamicFile.bLoaded = true;
				}
			}
			
			if(pDynamicFile.bLoaded == false)
			{
				String sUrl = sRoot+pDynamicFile.sFullFileName;
				// The .db extension picks a binary downloader, so only text files are checked for
				// the no-data marker later.
				if(sUrl.EndsWith(".db") == true)
				{
					pDynamicFile.dlBinary	= new BinaryToDownload(OnLoadText, sUrl);
				}
				else
				{
					pDynamicFile.dlText		= new TextToDownload(OnLoadText, sUrl);
				}
				UtilityWWW.AddToList(pDynamicFile.GetDownloader());
				
				vXmlsToDownload.Add(pDynamicFile);
			}
		}
		yield return null;
		
		m_iDownloadTotal = vXmlsToDownload.Count;
		
		///////////////////
		// WAITING FOR ALL FILES TO BE DOWNLOADED
		
		m_bAllFilesDone	= false;
		// Polls once per frame. Progress is recounted from zero on each pass and the scan stops at
		// the first file still loading or in an unknown state (including UNDEFINED when no
		// downloader exists). For example, with 3 files where the first is loaded and the second
		// is loading, progress is 1 of 3. An ERROR file goes to OnFailDownload, which can queue it
		// again and force another pass.
		while(m_bAllFilesDone == false)
		{
			m_iDownloadProgress = 0;
			
			m_bAllFilesDone	= true;
			
			for(int i=0; i<vXmlsToDownload.Count; i++)
			{
				if(vXmlsToDownload[i].GetLoadState() == UtilityWWW.LOAD_STATE.LOADING)
				{
					m_bAllFilesDone	= false;
					break;
				}
				else if(vXmlsToDownload[i].GetLoadState() == UtilityWWW.LOAD_STATE.ERROR)
				{
					OnFailDownload(vXmlsToDownload[i].GetDownloader());
				}
				else if(vXmlsToDownload[i].GetLoadState() == UtilityWWW.LOAD_STATE.LOADED || vXmlsToDownload[i].GetLoadState() == UtilityWWW.LOAD_STATE.SKIPPED)
				{
					m_iDownloadProgress ++;
					
					if(vXmlsToDownload[i].bDownloaded == false)
					{
						vXmlsToDownload[i].bDownloaded = true;
					}
				}
				else
				{
					m_bAllFilesDone	= false;
					break;
				}
			}
			
			yield return null;
		}
		///////////////////
		// PROCESSING ALL DOWNLOADED FILES
		
		for(int i=0; i<vXmlsToDownload.Count; i++)
		{
			DynamicFile pDynamicFile = vXmlsToDownload[i];
			
			bool bSuccess = false;
			
			// Files that ended in ERROR or SKIPPED never reach this branch, so they count as
			// failures below.
			if(pDynamicFile.GetLoadState() == UtilityWWW.LOAD_STATE.LOADED)
			{
				String sXml = null;
				Byte[] vBinary = null;
				
				if(pDynamicFile.dlText != null)
				{
					sXml = (String) pDynamicFile.dlText.GetTarget();
				}
				else if(pDynamicFile.dlBinary != null)
				{
					vBinary = (Byte[]) pDynamicFile.dlBinary.GetTarget();
				}


				if(sXml != null && sXml.EndsWith(Defs.SERVER_RESPONSE_ERROR_NO_DATA))
				{
					bSuccess = false;
				}
				else
				{
					bSuccess = true;
						
					// Both setters run; one of them stores null, and Save writes the text if there
					// is any, otherwise the bytes, then records the change date so the next
					// session marks the file as saved.
					pDynamicFile.SetData(sXml);
					
					pDynamicFile.SetData(vBinary);
					
					pDynamicFile.Save();

					SingletonClass<TriggerManager>.GetInstance().TriggerOnGameSettingFileDownloaded(pDynamicFile.eFile, 1f);

					if(pDynamicFile.eFile == FILES.Lokakit)
					{
						Lokaki.SetLanguageDatabase(sXml);
					}
				}
				
			}
			
			if(bSuccess == false)
			{
				// A failed Lokakit file is only logged; any other failed file makes
				// IsDownloadSuccess false.
				if(pDynamicFile.eFile == FILES.Lokakit)
				{
					
				}
				else
				{
					m_bDownloadSuccess	= false;
				}
				
				Debug.LogWarning("Download Failed: "+pDynamicFile.sFullFileName);
			}
		}

		yield return null;
	}

	public IEnumerator InitDownloadQuestionsDatabase(Lokaki.LANGUAGES defaultLanguage = Lokaki.LANGUAGES.en)
	{
		if(IsDownloadFromServer() == false)
		{
			m_bQuestionDbDLComplete = true;
			yield break;
		}
		DynamicFile xmlToDownload = null;
		for(int i=0; i<m_pDynamicFile.Length; i++)
		{
			DynamicFile pDynamicFile	= m_pDynamicFile[i];

			if(pDynamicFile.eFile != FILES.QuestionData)
				continue;

			// Picks the QuestionData entry whose name contains the current language's enum name;
			// if several match, the last one wins.
			if(pDynamicFile.sFileName.Contains(Lokaki.GetUsingLanguage().ToString()) == false)
				continue;

			if(pDynamicFile.bSaved == true)
			{
				pDynamicFile.sFileData = FileUtility.LoadFile(pDynamicFile.sFullSaveFileName, false);
				
				if(IsValidDownlodedData(pDynamicFile.sFileData) == true)
				{
					pDynamicFile.bLoaded = true;
				}
				else if(pDynamicFile.GetChangeDate() == "SKIP")
				{
					pDynamicFile.sFileData = GetFileResources(pDynamicFile.eFile);
					pDynamicFile.bLoaded = true;
				}
			}
			xmlToDownload = pDynamicFile;
		}

		if(xmlToDownload != null)
		{
			string sRoot = string.Empty;
			sRoot = GameWebService.GetInstance().GetDownloadSettingsUrl();

			if(xmlToDownload.bLoaded == false)
			{
				String sUrl = sRoot+xmlToDownload.sFullFileName;
				
				xmlToDownload.dlBinary	= new BinaryToDownload(OnLoadText, sUrl);			
				yield return Scheduler.GetInstance().StartCoroutine(DownloaDynamicFile(xmlToDownload, () =>
				{
					// On failure the same wait continues while the default-language database is
					// fetched.
					m_bQuestionDbDLComplete = false;
					Scheduler.GetInstance().StartCoroutine(GetDefaultQuestionDataBase(defaultLanguage));
				},()=> 
				{
					m_bQuestionDbDLComplete = true;
					m_iDownloadProgress++;
				}));
			}
			else
			{
				m_bQuestionDbDLComplete = true;
			}
		}
		else
		{
			// No entry for the current language, so the default-language database is used; it is
			// started without waiting, and the loop below waits on the flag.
			Scheduler.GetInstance().StartCoroutine(GetDefaultQuestionDataBase(defaultLanguage));
		}

		float timeStart = Time.time;
		// The coroutine yields every frame until the database is marked complete: downloaded, already
		// loaded, or (the default language's) failed or not listed.
		while(m_bQuestionDbDLComplete == false)
		{
				yield return null;
		}
	}

	private IEnumerator GetDefaultQuestionDataBase(Lokaki.LANGUAGES defaultLanguage)
	{
		DynamicFile xmlToDownload = null;
		for(int i=0; i<m_pDynamicFile.Length; i++)
		{
			DynamicFile pDynamicFile	= m_pDynamicFile[i];
			
			if(pDynamicFile.eFile != FILES.QuestionData)
				continue;
			
			// Same lookup as the caller, but keyed on the default language, which matches the
			// extra entry that SetFileChangeDate adds.
			if(pDynamicFile.sFileName.Contains(defaultLanguage.ToString()) == false)
				continue;

			if(pDynamicFile.bSaved == true)
			{
				pDynamicFile.sFileData = FileUtility.LoadFile(pDynamicFile.sFullSaveFileName, false);
				
				if(IsValidDownlodedData(pDynamicFile.sFileData) == true)
				{
					pDynamicFile.bLoaded = true;
				}
				else if(pDynamicFile.GetChangeDate() == "SKIP")
				{
					pDynamicFile.sFileData = GetFileResources(pDynamicFile.eFile);
					pDynamicFile.bLoaded = true;
				}
			}
			xmlToDownload = pDynamicFile;
		}

		string sRoot = string.Empty;
		sRoot = GameWebService.GetInstance().GetDownloadSettingsUrl();

		if(xmlToDownload != null && xmlToDownload.bLoaded == false)
		{
			String sUrl = sRoot+xmlToDownload.sFullFileName;
			
			xmlToDownload.dlBinary	= new BinaryToDownload(OnLoadText, sUrl);
			yield return Scheduler.GetInstance().StartCoroutine(DownloaDynamicFile(xmlToDownload, () =>
			{
				// Even when the default database fails, the flag is set so
				// InitDownloadQuestionsDatabase stops waiting.
				Debug.LogError("The default questions does not exists !!");
				m_bQuestionDbDLComplete = true;
				m_iDownloadProgress++;
			},()=> 
			{
				m_bQuestionDbDLComplete = true;
				m_iDownloadProgress++;
			}));
		}
		else
		{
			m_bQuestionDbDLComplete = true;
		}
	}

	/// <summary>
	/// Queues a single downloader and waits for a final state. Only ERROR calls onFail, with no
	/// retry here. Only a LOADED result without the no-data marker stores the data, saves it and
	/// calls onSuccess.
	/// </summary>
	private IEnumerator DownloaDynamicFile(DynamicFile pFile, Action onFail, Action onSuccess)
	{
		UtilityWWW.AddToList(pFile.GetDownloader());
		
		yield return null;
		
		bool bAllFilesDone	= false;
		bool bSuccess = false;

		// ERROR leaves bAllFilesDone true, so the loop ends on the same pass that calls onFail;
		// LOADING and unknown states keep it waiting.
		while(bAllFilesDone == false)
		{
			
			bAllFilesDone	= true;
			if(pFile.GetLoadState() == UtilityWWW.LOAD_STATE.LOADING)
			{
				bAllFilesDone	= false;
			}
			
			if(pFile.GetLoadState() == UtilityWWW.LOAD_STATE.ERROR)
			{
				if(onFail != null)
					onFail();
			}
			else if(pFile.GetLoadState() == UtilityWWW.LOAD_STATE.LOADED || pFile.GetLoadState() == UtilityWWW.LOAD_STATE.SKIPPED)
			{				
				if(pFile.bDownloaded == false)
				{
					pFile.bDownloaded = true;
				}
			}
			else
			{
				bAllFilesDone	= false;
			}
			
			yield return null;
		}
		
		if(pFile.GetLoadState() == UtilityWWW.LOAD_STATE.LOADED)
		{
			String sXml = null;
			Byte[] vBinary = null;
			
			if(pFile.dlText != null)
			{
				sXml = (String) pFile.dlText.GetTarget();
			}
			else if(pFile.dlBinary != null)
			{
				vBinary = (Byte[]) pFile.dlBinary.GetTarget();
			}
			
			
			if(sXml != null && sXml.EndsWith(Defs.SERVER_RESPONSE_ERROR_NO_DATA))
			{
				bSuccess = false;
			}
			else
			{
				bSuccess = true;
				
				pFile.SetData(sXml);
				
				pFile.SetData(vBinary);
				
				pFile.Save();
				
				
				if(pFile.eFile == FILES.Lokakit)
				{
					Lokaki.SetLanguageDatabase(sXml);
				}
			}
			
		}
		
		if(bSuccess == true)
		{
			if(onSuccess != null)
				onSuccess();
		}
	}
	
	protected void OnDownloadComplete(Action<bool> pCallback)
	{
		// The caller hears the result before OffersManager is initialized.
		pCallback (m_bDownloadSuccess);
		
		SingletonClass<OffersManager>.GetInstance().Initialize();
	}
		
	/// <summary>
	/// Returns null for null or strings shorter than 3 characters; entries that fail to parse
	/// become 0, so "1,x,3" gives [1,0,3].
	/// </summary>
	private int[] ParseIntArray(String sStr)
	{
		if(sStr == null || sStr.Length < 3)
		{
			return null;
		}
		
		string[] sTemp = sStr.Split(',');
		
		int[] vReturn		= new int[sTemp.Length];
		int iTemp			= 0;
		for(int i=0; i<sTemp.Length; i++)
		{
			int.TryParse(sTemp[i], out iTemp);
			vReturn[i]		= iTemp;
			iTemp			= 0;
		}
		
		return vReturn;
	}

	public static FILES[] GetFileList()
	{
		if(m_vAvailableFiles == null)
		{
			// Enum.GetValues returns the values in order of their underlying numbers, so index 0
			// is None (value 0) and is skipped: 22 enum values give 21 files.
			FILES[] vValues = (FILES[])Enum.GetValues(typeof(FILES));
			m_vAvailableFiles = new FILES[vValues.Length-1];
			for(int i = 0; i < m_vAvailableFiles.Length; ++i )
			{
				m_vAvailableFiles[i] = vValues[i+1];
			}
		}
		
		return m_vAvailableFiles;
	}

	public string GetFile(FILES eFile)
	{
		if(eFile == FILES.None) return null;

		if (IsDownloadFromServer())
		{
			if (IsReady())
			{
				// Returns the first entry for the enum, which for QuestionData is the
				// current-language entry, listed before the default one; an enum dropped from the
				// table returns null.
				for (int i = 0; i < m_pDynamicFile.Length; ++i)
				{
					if(m_pDynamicFile[i].eFile == eFile)
						return m_pDynamicFile[i].sFileData;
				}
			}
			else
			{
				// Before a successful download finishes, it reads the "<EnumName>.dat" save file
				// directly and falls back to Resources if that copy is empty or is the no-data
				// marker.
				string sFileName = eFile.ToString(); 
				string sFileData = FileUtility.LoadFile(sFileName+".dat");
				if(IsValidDownlodedData(sFileData) == true)
				{
					return sFileData;
				}
				return GetFileResources(eFile);
			}
		}//if it is from desktop load from StreamingAssets dir
		else
		{
			return GetFileResources(eFile);
		}
		
		return null;
	}

	protected string GetFileResources(FILES eFile)
	{
		string sFileName = RESOURCES_PATH + eFile.ToString();
		TextAsset txtAsset = (TextAsset)Resources.Load(sFileName, typeof(TextAsset));
		if(txtAsset != null)
		{
			return txtAsset.ToString();
		}
		return null;
	}

	public string GetFile(string sFileName)
	{
		FILES eFile = FILES.None;
    
   		// Enum.IsDefined matches the exact member name, so an unknown name is logged and resolves
   		// to None, which returns null.
   		if(Enum.IsDefined(typeof(FILES), sFileName))
    	{
			eFile = (FILES) Enum.Parse(typeof(FILES), sFileName);
    	}
		else
		{
			Debug.LogWarning("File Type \""+sFileName+"\" to download is not defined!");    
		}
		return GetFile(eFile);
	}

	public bool IsDownloadComplete()
	{
		if(IsDownloadFromServer())
		{
			return m_bDownloadComplete;
		}
		else
		return true;
	}
	
	public bool IsDownloadSuccess()
	{
		return m_bDownloadSuccess;
	}
	
	public bool IsReady()
	{
		if(IsDownloadFromServer())
		{
			// Both must hold, so any failed non-Lokakit file keeps GetFile on the disk and
			// Resources path.
			return IsDownloadComplete() && IsDownloadSuccess();
		}
		else
		return true;
	}

	public float GetDownloadProgress()
	{
		if (IsDownloadFromServer())
		{
			// For example, 2 of 4 files finished gives 0.5; with nothing queued it reports 0, and
			// without a server it always reports 1.
			if (m_iDownloadTotal > 0)
			{
				return ((float)m_iDownloadProgress) / ((float)m_iDownloadTotal);
			}
			return 0;
		}

		return 1.0f;
	}

	/// <summary>
	/// Passed to every downloader; results are read by polling load states instead.
	/// </summary>
	private void OnLoadText(IObjectToLoad loadedObj)
	{
	}
	
	private void OnFailDownload(IObjectToLoad loadedObj)
	{
		// Without an error string there is nothing to decide on, so the file is not queued again.
		if (loadedObj == null || loadedObj.GetLoader() == null || loadedObj.GetLoader().GetError() == null)
		{
			return;
		}
		
		int iAttemptCount = loadedObj.GetAttemptCount();
		// An error starting with "404" jumps the count to the maximum so the file is never
		// retried; other errors keep the highest attempt number seen in m_iCurrentAttempt.
		if(loadedObj.GetLoader().GetError().StartsWith("404"))
		{
			iAttemptCount	= Defs.DOWNLOAD_MAX_ATTEMPTS_XML;
		}
		else if(iAttemptCount > m_iCurrentAttempt)
		{
			m_iCurrentAttempt	= iAttemptCount;
		}
		if(iAttemptCount < Defs.DOWNLOAD_MAX_ATTEMPTS_XML)
		{
			// Queuing again and clearing the flag makes the polling loop in
			// InitDownloadGameGeneralFiles run another pass.
			m_bAllFilesDone	= false;
			
			UtilityWWW.AddToList(loadedObj);
		}
	}
	
	public static bool IsDownloadFromServer()
	{
		if(m_bIsDownloadFromServer.HasValue == false)
		{
			// Server mode depends on whether a GameObject with this name exists at the first call.
			GameObject pGameDownloader	= GameObject.Find("GameDataDownloader");
			if(pGameDownloader == null)
			{
				m_bIsDownloadFromServer	= false;
			}
			else
			{
				m_bIsDownloadFromServer	= true;
			}
		}	

		return m_bIsDownloadFromServer.Value;
	}
	
	public void SetFileChangeDate(JsonObjectHelper bundle)
	{
		FILES[] vList			= GetFileList();
		
		List<DynamicFile> vList2	= new List<DynamicFile>();
		for(int i=0; i<vList.Length; i++)
		{
			string sFileName		= string.Empty;
			FILES eFile				= vList[i];
			// Without the extension this is the base name for the save file and prefs key; with
			// it, it is the server file name and the key in the bundle.
			sFileName = GetFileName(eFile, false);
			
			DynamicFile pFile		= new DynamicFile();
			pFile.sFileName			= sFileName;
			
			pFile.sFullFileName		= GetFileName(eFile);
			pFile.sFullSaveFileName = sFileName + ".dat";
			
			pFile.bLoaded			= false;
			pFile.sFileData			= string.Empty;
			
			pFile.dlText			= null;
			pFile.dlBinary			= null;
			
			pFile.eFile				= eFile;
			
			vList2.Add(pFile);
		}
		
		//hardcode
		string fileName = FILES.QuestionData.ToString() + "_" + Defs.LOKAKI_DEFAULT_LANGUAGE;
		// An extra QuestionData entry for the default language, so GetDefaultQuestionDataBase can
		// find it whatever language is in use.
		DynamicFile pDefaultQuestionFile	= new DynamicFile();
		pDefaultQuestionFile.sFileName			= fileName;
		pDefaultQuestionFile.sFullFileName		= fileName + ".db";
		pDefaultQuestionFile.sFullSaveFileName = fileName + ".dat";
		
		pDefaultQuestionFile.bLoaded			= false;
		pDefaultQuestionFile.sFileData			= string.Empty;
		pDefaultQuestionFile.dlText			= null;
		pDefaultQuestionFile.dlBinary			= null;
		pDefaultQuestionFile.eFile				= FILES.QuestionData;
		vList2.Add(pDefaultQuestionFile);
		
		for(int i=0; i<vList2.Count; i++)
		{
			DynamicFile pFile		= vList2[i];
			
			string sDate			= string.Empty;
			
			if(IsDownloadFromServer() == true &&  bundle != null)
			{
				// Files missing from the bundle are left out of the final table, so GetFile
				// returns null for them once ready.
				if(bundle.ContainsKey(pFile.sFullFileName) == true)
				{
					sDate = bundle.GetString(pFile.sFullFileName);
				}
				else
				{
					//deprecated file
					continue;
				}
			}
			else
			{
				// Without a server or bundle the current time becomes the date, which differs from
				// the stored pref unless the strings happen to be equal, so the file is treated as
				// not saved.
				sDate = System.DateTime.Now.ToString();
			}
			
			// "SKIP" marks the file as saved without checking prefs; if its saved copy is then
			// unusable, the Resources copy is loaded instead.
			if(sDate == "SKIP")
			{
				pFile.SetChangeDate(sDate);
				pFile.bSaved			= true;
			}
			else
			{
				pFile.SetChangeDate(sDate);
				
				string sPrefKey			= pFile.GetSavePefKey();
				string sPrefValue		= PlayerPrefs.GetString(sPrefKey, null);
				// Saved only when the pref written by the last DynamicFile.Save holds exactly this
				// date string.
				if(string.IsNullOrEmpty(sPrefKey) == true || sPrefValue != sDate)
				{
					pFile.bSaved			= false;
				}
				else
				{
					pFile.bSaved			= true;
				}
			}
		}
		
		m_pDynamicFile	= vList2.ToArray();
	}

	public static void Test()
	{
		FILES[] vValues 		= GetFileList();
		foreach (FILES eValue in vValues)
		{
			// Always prints ".xml", whatever extension GetFileName would give.
			Debug.Log(eValue+".xml");
		}
	}

	protected class FileExtension : System.Attribute
	{
		public string m_sType;
		
		public FileExtension(string sType)
		{
			// Adds a leading dot when it is missing, so "db" and ".db" both become ".db".
			if(sType.StartsWith("."))
			{
				m_sType	= sType; 
			}
			else
			{
				m_sType = "."+sType;
			}
		}
	}

	protected class LocalizedFile : System.Attribute
	{
		public Lokaki.LANGUAGES m_eLocation;

		public LocalizedFile(String language)
		{
			// An empty or unknown name, as on QuestionData, takes the language in use when the
			// attribute is built.
			if(Enum.IsDefined(typeof(Lokaki.LANGUAGES), language))
			{
				m_eLocation = (Lokaki.LANGUAGES) Enum.Parse(typeof(Lokaki.LANGUAGES), language);
			}
			else m_eLocation = Lokaki.GetUsingLanguage();
		}
	}

	public static bool IsValidDownlodedData(string sData)
	{
		if(string.IsNullOrEmpty(sData) == true)
		{
			return false;
		}
		

		// Exact match only; the download code checks with EndsWith.
		if(sData == Defs.SERVER_RESPONSE_ERROR_NO_DATA)
		{
			return false;
		}
	
		return true;
	}
	
	
	public enum FILES
	{
		None,
		ServerDefs,
		PlayerDefsNormal,
		PlayerDefsVip,
		PlayerDefsTrial,
		MapStyle,
		PlayerLevel,
		/// <summary>
		/// QuestionData's empty language name makes GetFileName append the current language.
		/// </summary>
		[LocalizedFile("")]
		[FileExtension("db")]
		QuestionData,
		[FileExtension("db")]
		GameData,
		[FileExtension("txt")]
		Lokakit,
		DbConfig,
		AppConfig,
		AdSystemConfig,
		CountriesConfig,
		[FileExtension("txt")]
		PlayerDataScheme,
		IAPInfo,
		ShoppingInfo,
		OfferPopup,
		Segment,
		SegmentValidators,
		MinigameSettings,
		BoaCompraConfig
	}

	public static string GetFileName(FILES eFile, bool showExtension = true)
	{
		string name = eFile.ToString();
		string extension = ".xml";

		Type type = eFile.GetType();
		var memInfo = type.GetMember(eFile.ToString());
		// Index 0 is the enum member itself; a member with no attributes keeps the ".xml" default,
		// so ServerDefs gives "ServerDefs.xml", GameData gives "GameData.db" and QuestionData
		// gives "QuestionData_<language>.db".
		var attribute = memInfo[0].GetCustomAttributes (typeof(FileExtension), false);
		var attribute2 = memInfo[0].GetCustomAttributes(typeof(LocalizedFile),false);
		if(attribute2 != null && attribute2.Length > 0)
		{
			Lokaki.LANGUAGES lang = ((LocalizedFile)attribute2[0]).m_eLocation;
			name += "_"+lang.ToString();
		}
		if(showExtension == true)
		{
			if(attribute.Length > 0 && attribute[0] is FileExtension)
			{
				extension = ((FileExtension)attribute[0]).m_sType;
			}
			return name+extension;
		}
		else
		{
			return name;
		}
	}
}

/// <summary>
/// One settings file's state across a session: its names, change date, loaded contents and active
/// downloader, plus bSaved (the disk copy matches the server date) and bLoaded (contents are ready
/// without downloading).
/// </summary>
[System.Diagnostics.DebuggerDisplay("{sFileName}, saved = {bSaved}")]
public class DynamicFile
{
	public bool 				bSaved;
	public bool					bDownloaded;

	public string				sFileName;
	public string				sFullFileName;
	public string				sFullSaveFileName;
	
	public bool					bLoaded;
	protected string			m_sChangeDate;
	public string				sFileData;
	public byte[]				vBinaryData;
	
	
	public TextToDownload		dlText;
	public BinaryToDownload		dlBinary;
	
	public GameDataDownloader.FILES		eFile;
	
	public ObjectToDownloadBase GetDownloader()
	{
		// The text downloader is used when both are set.
		if(dlText != null)
			return dlText;
		if(dlBinary != null)
			return dlBinary;
		return null;
		
	}
	
	public UtilityWWW.LOAD_STATE GetLoadState()
	{
		if(GetDownloader() != null)
		{
			return GetDownloader().GetLoadState();
		}
		else
		{
			return UtilityWWW.LOAD_STATE.UNDEFINED;
		}
	}
	
	public void Dump()
	{
		Debug.Log("DUMP! bSaved["+bSaved+"] sFileName["+sFileName+"] sFullFileName["+sFullFileName+"] bLoaded["+bLoaded+"] sData["+sFileData+"] sChangeDate["+GetChangeDate()+"]");
	}
	
	public void Save()
	{
		if(sFileData != null)
		{
			// Text wins over bytes. The change date is stored even when neither was written, which
			// marks the file as current on the next SetFileChangeDate.
			FileUtility.SaveFile(sFullSaveFileName, sFileData);
		}
		else if(vBinaryData != null)
		{
			FileUtility.SaveFile(sFullSaveFileName, vBinaryData);
		}
		
		PlayerPrefs.SetString(GetSavePefKey(), GetChangeDate());
	}
	
	public string GetFileData()
	{
		return sFileData;
	}
	
	public void SetData(string sData)
	{
		sFileData = sData;
	}
	
	public void SetData(Byte[] vBinary)
	{
		vBinaryData = vBinary;
	}
	
	public string GetSavePefKey()
	{
		// Built from sFileName without extension, so it is shared by the names that
		// SetFileChangeDate and GetFileName produce for the same enum.
		return "DynFile"+sFileName;
	}
	
	public void SetChangeDate(String sChangeDate)
	{
		m_sChangeDate	= sChangeDate;
	}
	
	public String GetChangeDate()
	{
		return m_sChangeDate;
	}
}
