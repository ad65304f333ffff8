/*
 * Keeps one persistent GameObject that loads the segment validator and segment XML files from
 * GameDataDownloader into PlayerSegmentSystem. It reloads whichever of the two a settings-file
 * download event names. SetEnabled creates or destroys that object. Start loads both files and
 * subscribes to the event, and OnDestroy clears PlayerSegmentSystem and unsubscribes.
 */
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.Web;
using Solmevio.Trigger;
using Solmevio.PlayerSegmentSystem;


public class QuizSegmentSystem : SingletonComponent<QuizSegmentSystem>
{
	public QuizSegmentSystem()
	{
	}

	public static void SetEnabled(bool bEnable)
	{
		if (bEnable)
		{
			if (QuizSegmentSystem.GetInstance() == null)
			{
				GameObject _pSegSystem = new GameObject("QuizSegmentSystem");
				_pSegSystem.AddComponent<QuizSegmentSystem>();
			}
		}
		else
		{
			if (QuizSegmentSystem.GetInstance() != null)
				Destroy(QuizSegmentSystem.GetInstance().gameObject);
		}
	}

	protected void Start()
	{
		ReloadXml();

		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnGameSettingFileDownloaded.ToString(), OnGameSettingFileDownloaded);

        // The object survives scene loads, so it is removed only through SetEnabled(false) or
        // another explicit Destroy.
        DontDestroyOnLoad(gameObject);
	}

	protected void OnDestroy()
	{
		UnloadXml();

        OktTriggerManager.RemoveEvent(this);
	}

	public void ReloadXml()
	{
		ReloadXmlValidators();
		ReloadXmlSegments();
	}

	protected void ReloadXmlValidators()
	{
		string sFile = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.SegmentValidators);
		SingletonClass<PlayerSegmentSystem>.GetInstance().LoadXmlValidatorsEval(sFile);
	}

	protected void ReloadXmlSegments()
	{
		string sFile = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.Segment);
		SingletonClass<PlayerSegmentSystem>.GetInstance().LoadXmlSegments(sFile);
	}

	public void UnloadXml()
	{
		SingletonClass<PlayerSegmentSystem>.GetInstance().Clear();
	}

	protected void OnGameRestart(OktTriggerEvent pEvent)
	{
		SetEnabled(false);
	}

	protected void OnGameSettingFileDownloaded(OktTriggerEvent pEvent)
	{
		GameDataDownloader.FILES _dFile = pEvent.GetParam<GameDataDownloader.FILES>(0);
		// Download events for any other file type are ignored.
		if (_dFile == GameDataDownloader.FILES.Segment)
		{
			ReloadXmlSegments();
		}
		else if (_dFile == GameDataDownloader.FILES.SegmentValidators)
		{
			ReloadXmlValidators();
		}
	}
}
