/*
 * Serves quiz questions by theme and difficulty while trying to avoid questions the player already
 * knows. It keeps three caches: question totals per theme and difficulty, read from each theme's
 * JSON; a count of known questions per theme; and a list of known question ids per theme. The
 * arrays are indexed directly by theme id. The constructor only subscribes to the game-context
 * event; the first such event runs Init, which sizes the caches and pre-fills the totals, and
 * every event trims the stored known questions. GetThemeQuestion first asks for a question outside
 * the known list at a random offset, then falls back to broader queries.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio;
using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Debugging;
using Solmevio.Patterns;
using System;

public class QuestionEngine
{
	#region KnownQuestionData Class
	/// <summary>
	/// Per-theme cache of known question ids. iLimit holds the cached list size, and 0 means the
	/// list is not loaded yet. sIdList and sLimit hold the last strings built for the query.
	/// </summary>
	struct KnownQuestionData
	{
		public int iLimit;
		public List<long> pIdList;
		public string sLimit;
		public string sIdList;
	}
	#endregion
	
	private ModelFactoryUtility m_pModelFactoryUtility;
	private GameDataStorageManager m_pDataStorageManager;

	// we will cache the number of question per theme and difficult to avoid hitting the database
	private Dictionary<string, int> m_dThemeQuestionCounter;

	private int m_iNumberOfThemes;

	/// <summary>
	/// Known-question count per theme, indexed by theme id; every entry starts at 0 after Init.
	/// </summary>
	private int[] m_vKnownQuestionCounter;

	/// <summary>
	/// Set by Init so that later context events do not rebuild the caches.
	/// </summary>
	private bool m_bInitialized;

	private KnownQuestionData[] m_vKnownQuestionIdList;

	public QuestionEngine(ModelFactoryUtility pModelFactoryUtility, GameDataStorageManager pDataStorageManager)
	{
		m_bInitialized = false;
		m_pModelFactoryUtility = pModelFactoryUtility;
		m_pDataStorageManager = pDataStorageManager;
		// Nothing that touches the caches may run before the first OnGameContextLoaded event,
		// because the arrays and the dictionary are created only in Init.
		TriggerManager.OnGameContextLoaded += OnGameContextLoaded;
	}

	public void Init()
	{
		m_bInitialized = true;
		m_iNumberOfThemes = m_pModelFactoryUtility.GetTotalThemes();
		// The extra slot lets theme ids 1..N index the array directly; an id above N throws
		// IndexOutOfRangeException.
		m_vKnownQuestionCounter = new int[m_iNumberOfThemes+1];
		m_vKnownQuestionIdList = new KnownQuestionData[m_iNumberOfThemes+1];
		m_dThemeQuestionCounter = new Dictionary<string, int>();

		for(int i=0; i<m_vKnownQuestionIdList.Length; i++)
		{
			m_vKnownQuestionIdList[i].iLimit = 0;
		}
		
		PrepareQuestions();
	}
	
	~QuestionEngine()
	{
		TriggerManager.OnGameContextLoaded -= OnGameContextLoaded;
	}
	
	public void OnGameContextLoaded(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if(!m_bInitialized)
		{
			Init();
		}
		// Runs on every context event, not only the first one.
		VerifyKnowquestionStackSize();
	}

	public int GetTotalQuestion(long iThemeId, int iDifficult = 0)
	{
		// The key is the id and the difficulty joined as text, e.g. theme 12 with difficulty 3
		// gives "123".
		string key = iThemeId + string.Empty + iDifficult;

		if(m_dThemeQuestionCounter.ContainsKey(key))
		{
			return m_dThemeQuestionCounter[key];
		}

		// Stores 0 first, so a missing theme or unreadable JSON is cached and not looked up again.
		m_dThemeQuestionCounter[key] = 0;

		Theme pTheme = m_pModelFactoryUtility.GetTheme(iThemeId);
		if(pTheme != default(Theme))
		{
			JsonObjectHelper pJson = new JsonObjectHelper(pTheme.jsondata);
			if(pJson.IsInitialized())
			{
				JsonObjectHelper pObjJson = new JsonObjectHelper(pJson.GetHastable("totalquestion"));
				// Reads the theme's "totalquestion" object, keyed by the difficulty as text; a
				// missing key caches -1.
				m_dThemeQuestionCounter[key] =  pObjJson.GetInt( iDifficult.ToString() , -1);
			}
		}

		return m_dThemeQuestionCounter[key];
	}

	public void PrepareQuestions()
	{
		// Pre-fills totals for themes 1..N and difficulties 1..5, e.g. 4 themes give 20 lookups;
		// difficulty 0 is filled on first use.
		for(int i= 1; i <= m_iNumberOfThemes; i++)
		{
			for(int h = 1; h <= 5; h++)
			{
				GetTotalQuestion(i, h);
			}
		}
	}

	public Knownquestion RegisterKnowQuestion(QuestionData pQuestion)
	{
		Knownquestion pKnownquestionEntity = new Knownquestion();
		pKnownquestionEntity.player_id = PlayerDataManager.Data.GetId();
		pKnownquestionEntity.question_id = pQuestion.GetQuestionId();
		pKnownquestionEntity.theme_id = pQuestion.GetThemeId();

		// The counter goes up by one here, before the overload decides whether to save.
		AddKnownQuestion((int)pQuestion.GetThemeId(), 1);
		
		return RegisterKnowQuestion(pKnownquestionEntity);
	}

	public Knownquestion RegisterKnowQuestion(Knownquestion pData)
	{
		// When the theme's id list is loaded, a question already in it is neither saved again nor
		// added. When the list is not loaded, the question is saved without being tracked in
		// memory.
		if(m_vKnownQuestionIdList[pData.theme_id].iLimit > 0)
		{
			if( !m_vKnownQuestionIdList[pData.theme_id].pIdList.Contains(pData.question_id) )
			{
				pData = m_pDataStorageManager.SaveKnownQuestion(pData, true); //cache it in database
				m_vKnownQuestionIdList[pData.theme_id].pIdList.Add(pData.question_id);
				// Keeps iLimit equal to the list size, so the next offset calculation subtracts
				// the new question.
				m_vKnownQuestionIdList[(int)pData.theme_id].iLimit = m_vKnownQuestionIdList[pData.theme_id].pIdList.Count;
			}
		}
		else
		{
			pData = m_pDataStorageManager.SaveKnownQuestion(pData, true); //cache it in database
		}
		return pData;
	}

	public int GetKnownQuestions(int iThemeId)
	{
		// Returns the cached count and asks the database only when the cached value is negative.
		if(m_vKnownQuestionCounter[iThemeId] < 0 )
		{
			int value = m_pModelFactoryUtility.GetKnowQuestionTotal(iThemeId);
			m_vKnownQuestionCounter[iThemeId] = value;
		}

		return m_vKnownQuestionCounter[iThemeId];
	}

	public int AddKnownQuestion(int iThemeId, int iCount)
	{
		// A negative count is treated as 0 before adding, e.g. -1 plus 1 gives 1.
		if(m_vKnownQuestionCounter[iThemeId] < 0 )
		{
			m_vKnownQuestionCounter[iThemeId] = 0;
		}
		
		m_vKnownQuestionCounter[iThemeId] += iCount;
		return m_vKnownQuestionCounter[iThemeId];
	}

	private KnownQuestionData GetKnowQuestionIdList(long iThemeId, int iLimit)
	{
		int min = 0;

		// Loads the known ids on first use. A theme with no known questions keeps iLimit at 0, so
		// its list is reloaded on every call.
		if(m_vKnownQuestionIdList[iThemeId].iLimit == 0)
		{
			List<long> pKnownIdList = m_pModelFactoryUtility.GetKnowQuestionIdList(iThemeId);
			m_vKnownQuestionIdList[iThemeId].pIdList = pKnownIdList;
			m_vKnownQuestionIdList[iThemeId].iLimit = pKnownIdList.Count;
		}

		// The offset range covers the questions not yet known, with a minimum of 1. For example,
		// 40 total with 10 known gives offsets 0..29; 5 total with 9 known gives max(1,-4)=1, so
		// the offset is 0.
		iLimit = Mathf.Max(1, iLimit-m_vKnownQuestionIdList[iThemeId].iLimit);
		
		min = UnityEngine.Random.Range(0, iLimit);

		List<string> pIdList = m_vKnownQuestionIdList[iThemeId].pIdList.ConvertAll<string>(i => i.ToString());

		string idList = string.Join(",", pIdList.ToArray());

		m_vKnownQuestionIdList[iThemeId].sIdList = idList;
		// Uses the "offset,1" form, e.g. "17,1", alongside an sIdList such as "3,8,15". The struct
		// is returned by value, so callers get a copy.
		m_vKnownQuestionIdList[iThemeId].sLimit = (min + ",1");

		return m_vKnownQuestionIdList[iThemeId];
	}

	public QuestionData CreateQuestionData(Question pQuestion)
	{
		QuestionData pQuestionData = default(QuestionData);

		Log("Question: " + pQuestion.id + " Theme: " + pQuestion.theme_id);

		//fetch the answers
		List<Answer> pAnswersList = m_pModelFactoryUtility.GetAnswersFromQuestion(pQuestion.id);

		pQuestionData = new QuestionData(pQuestion, pAnswersList);

		// Every question the engine hands out, whatever the entry point, raises the
		// question-selected trigger.
		SingletonClass<TriggerManager>.GetInstance().TriggerOnQuestionSelected(pQuestionData);

		return pQuestionData;
	}

	public QuestionData GetRandomQuestion()
	{
		QuestionData pQuestionData = null;

		// Range with ints excludes the upper bound, so question ids are 1 to 99.
		int iQuestionId = UnityEngine.Random.Range(1, 100);
		
		//get a question
		Question pQuestion = m_pModelFactoryUtility.GetQuestion(iQuestionId);
		// A missing id falls back to question 1; null is returned only when that lookup also
		// fails.
		if(pQuestion == default(Question))
		{
			pQuestion = m_pModelFactoryUtility.GetQuestion(1);
		}
		if(pQuestion == default(Question))
		{
			return pQuestionData;
		}
		
		return CreateQuestionData(pQuestion);
	}

	public QuestionData GetQuestionData(int iQuestionId)
	{
		QuestionData pQuestionData = null;

		Question pQuestion = m_pModelFactoryUtility.GetQuestion(iQuestionId);
		
		return CreateQuestionData(pQuestion);
	}
	
	public QuestionData GetThemeQuestion(long iThemeId, int iDifficult=0)
	{
		// A total of 0, or -1 for an unknown difficulty, switches to theme 1 before any query is
		// made.
		int iQuestionCount = GetTotalQuestion(iThemeId, iDifficult);

		//avoids a possible theme not found error which would cause additional hits to the database
		if(iQuestionCount <= 0)
		{
			iThemeId = 1;
			iQuestionCount = GetTotalQuestion(iThemeId, iDifficult);
		}

	    Question pQuestion = null;

	    int tries = 0;
		int iKnownQuestions = GetKnownQuestions((int)iThemeId); 
		bool bUseKnown = true;

		//try until we find a question, this is needed due to the many possibilities of null return
		do
		{
			tries++;

			// The first pass excludes known ids at a random offset; after any miss, the queries
			// include known questions.
			if(bUseKnown)
			{
				KnownQuestionData pKnownData = GetKnowQuestionIdList(iThemeId, iQuestionCount);
				pQuestion = m_pModelFactoryUtility.GetThemeQuestionIgnoringKnown(iThemeId, iDifficult, pKnownData.sIdList, pKnownData.sLimit);
			}
			else
			{
		    	pQuestion = m_pModelFactoryUtility.GetThemeQuestion(iThemeId, iDifficult, iQuestionCount, bUseKnown);
			}

			if(pQuestion == default(Question))
			{
				bUseKnown = false;

				// This block runs once per call. Difficulty becomes -1, so later misses skip it,
				// and the count becomes the sum of totals over difficulties 0..5 with negatives
				// taken as 0, e.g. -1,10,5,0,0,0 gives 15.
				if(iDifficult >= 0)
				{
					//assumes no more questions for this difficult level
					iDifficult = -1;
					iQuestionCount = 0;

					for(int h = 0; h <= 5; h++)
					{
						iQuestionCount += Mathf.Max(0, GetTotalQuestion(iThemeId, h));
					}
				}

				// Reached only when the caller passed a negative difficulty whose cached total is
				// -1.
				if(iQuestionCount < 0)
				{
					iQuestionCount = 1; //lets not break the database query
				}
			}

			Log("Trying " + tries);
			// After 15 failures it gives up: the theme has no question, and null is returned.
		} while(pQuestion == default(Question) && tries < 15);
		
		if(pQuestion == default(Question))
		{
			return null;
		}

		//fetch the answers
		return CreateQuestionData(pQuestion);

	}
	
	public void VerifyKnowquestionStackSize()
	{
		// When more known questions are stored than the setting allows, deletes the excess plus 50
		// more. For example, a maximum of 500 with 530 stored deletes the 80 oldest.
		int iTotal = m_pModelFactoryUtility.GetKnowQuestionTotal();

		if(iTotal > GameManager.GetInstance().GetSettingsData().GetMaxKnownQuestionAllowed())
		{
			int iRemove = iTotal-GameManager.GetInstance().GetSettingsData().GetMaxKnownQuestionAllowed();
			m_pDataStorageManager.DeleteOldestKnowQuestions(iRemove+50);
		}

	}

	/// <summary>
	/// The body is empty, so calls only build the message string.
	/// </summary>
	private void Log(string sMsg)
	{
	}

}
