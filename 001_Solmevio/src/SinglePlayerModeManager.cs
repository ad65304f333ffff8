/*
 * Keeps the single-player progression in step with game events and builds the world and mission
 * data shown to the player. The first instance becomes the singleton and subscribes its handlers
 * to TriggerManager's static events; ClearInstance detaches them again. Mission, world, star and
 * question events update PlayerDataManager's stats and saved progress, and may push an achievement
 * or a rank update. GetAvailableWorlds rebuilds every world from the model factory and the
 * player's saves, and LoadWorldMissions gives each mission its stars, score and theme list. The
 * selection fields are set by SelectWorld and SelectMission and cleared when the matching
 * completion event arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Patterns;


public class SinglePlayerModeManager : SingletonClass< SinglePlayerModeManager >, IoC.IInitialize
{
	/// <summary>
	/// Holds the world and mission the player is currently in. SelectWorld and SelectMission set
	/// them; OnWorldComplete and OnMissionComplete reset them to null.
	/// </summary>
	protected WorldData m_pSelectedWorld = null;
	protected MissionData m_pSelectedMission = null;
	/// <summary>
	/// Stays null until OnInject runs, so GetQuestionEngine and the question wrappers below depend
	/// on injection having finished.
	/// </summary>
	protected QuestionEngine m_pQuestionEngine = null;

	// Constructor
	public SinglePlayerModeManager()
	{
		// Only the first instance registers itself and subscribes to events; later instances do
		// neither.
		ResolveSingleton();
	}

	// ------------------------------------------------------------------------

	[IoC.InjectAttribute]
	public PlayerDataManager m_pPlayerDataManager { private get; set; }
	[IoC.InjectAttribute]
	public ModelFactoryUtility m_pModelFactoryUtility { private get; set; }
	[IoC.InjectAttribute]
	public GameDataStorageManager m_pDataStorageManager { private get; set; }

	/// <summary>
	/// Called after the three injected properties are set, because the engine's constructor needs
	/// the factory and the storage manager.
	/// </summary>
	public void OnInject()
	{
		m_pQuestionEngine = new QuestionEngine(m_pModelFactoryUtility, m_pDataStorageManager);
	}

	// ------------------------------------------------------------------------

	public static void ClearInstance()
	{
		// Handlers subscribed by Init are detached from TriggerManager.
		if (SingletonClass< SinglePlayerModeManager >.m_pInstance != null)
		{
			SingletonClass< SinglePlayerModeManager >.m_pInstance.Clear();
		}
		// Nulling the instance lets the next constructed manager pass the null check in
		// ResolveSingleton and subscribe again.
		SingletonClass< SinglePlayerModeManager >.m_pInstance = null;
	}

	// Set the singleton in awake
	public void ResolveSingleton()
	{
		if (SingletonClass< SinglePlayerModeManager >.m_pInstance == null)
		{
			SingletonClass< SinglePlayerModeManager >.m_pInstance = this;
			Init();
		}
	}

	// Subscribe for events
	void Init()
	{
		// Runs once per singleton, so each event gets one handler; a second Init without Clear
		// would make every handler fire twice.
		TriggerManager.OnMissionComplete += new TriggerManager.TriggerEventHandler(OnMissionComplete);
		TriggerManager.OnMissionUnlocked += new TriggerManager.TriggerEventHandler(OnMissionUnlocked);
		TriggerManager.OnWorldComplete += new TriggerManager.TriggerEventHandler(OnWorldComplete);
		TriggerManager.OnQuestionAnswered += new TriggerManager.TriggerEventHandler(OnQuestionAnswered);
		TriggerManager.OnWorldStarChanged += new TriggerManager.TriggerEventHandler(OnWorldStarChanged);
		TriggerManager.OnQuestionSelected += new TriggerManager.TriggerEventHandler(OnQuestionSelected);
	}

	// Unsubscribe the events of Init
	void Clear()
	{
		TriggerManager.OnMissionComplete -= OnMissionComplete;
		TriggerManager.OnMissionUnlocked -= OnMissionUnlocked;
		TriggerManager.OnWorldComplete -= OnWorldComplete;
		TriggerManager.OnQuestionAnswered -= OnQuestionAnswered;
		TriggerManager.OnWorldStarChanged -= OnWorldStarChanged;
		TriggerManager.OnQuestionSelected -= OnQuestionSelected;
	}

	// ------------------------------------------------------------------------

	public QuestionEngine GetQuestionEngine()
	{
		return m_pQuestionEngine;
	}

	// ------------------------------------------------------------------------

	public void OnMissionComplete(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		// parameters[0] is the MissionData and parameters[1] the victory flag. Progress is stored
		// only on a win, but the selection reset and SavePlayerProgress below run on every call,
		// defeats and malformed calls included.
		if (parameters.Length >1 && parameters[1] is bool)
		{
			bool isVictory = (bool)parameters[1];
			if ( isVictory  )
			{
				MissionData pMission = (MissionData)parameters[0];

				if( GetSelectedWorld() != null )
				{
					// Puts the finished mission, with its new stars and score, back into the
					// selected world's list at the mission's own index.
					GetSelectedWorld().GetMissions()[pMission.GetIndex()] = pMission;
				}
				PlayerDataManager.Data.SetCurrentMission( pMission.GetMissionId() );
				// The stored indexes point one past the finished mission and world, so finishing
				// mission index 2 of world index 0 stores 3 and 1.
				PlayerDataManager.Data.PlayerStats.SetCurrentMissionIndex( pMission.GetIndex()+1 );
				PlayerDataManager.Data.SetCurrentWorld( pMission.GetWorldId() );
				PlayerDataManager.Data.PlayerStats.SetCurrentWorldIndex( pMission.GetWorldIndex()+1 );
				m_pPlayerDataManager.SaveMissionProgress( pMission.GetMissionId(), pMission.GetStars(), pMission.GetScore() );

				// FIRE GC ACHIEVEMENTS!!
				if( OktDirect.GameCenter != null && pMission.GetStars() == 3 )
					OktDirect.GameCenter.PushAchievement ("YOUR_ACHIEVEMENT_ID", 1f);

				// last_missions_completed
				if( GameManager.GetInstance().IsOnline() )
				{
					GameWebService.GetInstance().CallProcessMissionRankUpdate(
						pMission.GetMissionId(), pMission.GetScore() );
				}
			}
		}

		m_pSelectedMission = null;

		PlayerDataManager.GetInstance().SavePlayerProgress();
	}
	public void OnMissionUnlocked(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		// Unlike OnMissionComplete, the mission index is stored as is, with no +1, because the
		// unlocked mission is the current one.
		if (parameters.Length >0 && parameters[0] is MissionData)
		{
			MissionData pMission = (MissionData)parameters[0];
			PlayerDataManager.Data.SetCurrentMission( pMission.GetMissionId() );
			m_pPlayerDataManager.SaveMissionProgress( pMission.GetMissionId(), pMission.GetStars(), pMission.GetScore() );
			PlayerDataManager.Data.PlayerStats.SetCurrentMissionIndex( pMission.GetIndex() );
		}
	}

	public void OnWorldComplete(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		WorldData pWorld = (WorldData)parameters[0];

		// Update index of the world on the player
		PlayerDataManager.Data.SetCurrentWorld( pWorld.GetWorldId() );
		m_pPlayerDataManager.SaveWorldProgress( pWorld.GetWorldId(), pWorld.GetStars() );

		// Special worlds still save their stars and set the current world id, but they do not move
		// the world index or unlock a following world.
		if( !pWorld.IsSpecial() )
		{
			PlayerDataManager.Data.PlayerStats.SetCurrentWorldIndex( pWorld.GetIndex()+1 );

			PlayerDataManager.Data.PlayerStats.SetCurrentWorldDifficult( pWorld.GetDifficult() );
			
			// Try to unlock next world
			int nextWorldIdx = pWorld.GetIndex() +1;
			// Finds the next world by rebuilding the full list, which also resets the player's
			// total stars as a side effect of GetAvailableWorlds.
			List<WorldData> availableWorlds = GetAvailableWorlds();
			if( nextWorldIdx >= 0 && nextWorldIdx < availableWorlds.Count )
			{
				WorldData nextWorld = availableWorlds[ nextWorldIdx ];
				if( nextWorld != null )
				{
					PlayerDataManager.GetInstance().SetCanUnlockWorld( nextWorld );
				}
			}
		}

		m_pSelectedWorld = null;
	}

	public void OnQuestionAnswered(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		QuestionData pQuestion = (QuestionData)parameters[0];
		if( pQuestion != null )
		{
			PlayerDataManager.Data.PlayerStats.AddQuestionStats( pQuestion.GetThemeId(), pQuestion.IsSelectedAnswerCorrect() );
		}
	}

	public void OnQuestionSelected(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		QuestionData pQuestion = (QuestionData)parameters[0];
		if( pQuestion != null )
		{
			RegisterKnowQuestion( pQuestion );
		}
	}

	public void OnWorldStarChanged(TriggerManager.EVENT eEvent, params System.Object[] parameters)
	{
		WorldData pWorld = (WorldData)parameters[0];
		// parameters[1] is the number of stars to add to the player's total, not the world's new
		// total; the world's own total is saved from pWorld.
		int iNewStars = (int)parameters[1];
		if( pWorld != null )
		{
			PlayerDataManager.Data.PlayerStats.AddStars( iNewStars );
			PlayerDataManager.GetInstance().SaveWorldProgress( pWorld.GetWorldId(), pWorld.GetStars() );
		}

	}

	// ------------------------------------------------------------------------
	// WORLD & MISSION

	public List< WorldData > GetAvailableWorlds( )
	{
		// Builds new WorldData objects on each call, so callers get fresh copies rather than the
		// selected world instance.
		List< WorldData > lWorldDatas = new List< WorldData >( );

		// Get Worlds list [ unlocked and locked ]
		List< World > lWorlds = m_pModelFactoryUtility.GetAvailableWorlds();

		// Get Theme list
		List< Theme > lThemes = m_pModelFactoryUtility.GetAvailableThemes();
		// Prepare Theme data
		List< ThemeData > lThemesData = new List< ThemeData >( );
		foreach (Theme theme in lThemes)
		{
			lThemesData.Add( new ThemeData( theme ) );
		}

		// Get Mission list [ unlocked and locked ]
		List< Missionsave > playerMissionsSaves = m_pPlayerDataManager.GetMissionSaves();


		int worldIdx = 0;
		int worldStars = 0;
		
		// Create World Data
		foreach (World world in lWorlds)
		{
			WorldData worldData = new WorldData( world, worldIdx, null, -1 );

			// Once we have world data we can get the player saved stars
			// for this world, if not found player has NOT unlocked it
			Worldsave ws = m_pPlayerDataManager.GetWorldSave( world.id ); 
			// A world with no save keeps the stars given by the WorldData constructor;
			// LoadWorldMissions may still overwrite them.
			if( ws != null )
			{
				worldData.SetStars( ws.stars );
			}

			// Create the missions which compond the current world
			LoadWorldMissions( worldData, lThemesData, playerMissionsSaves );

			// Add the world data to the world list
			lWorldDatas.Add( worldData );

			worldIdx++;

			// Only positive star counts add to the total; for worlds with 5, 0 and 3 stars the
			// player total becomes 8.
			if( worldData.GetStars() > 0 )
			{
				worldStars += worldData.GetStars();
			}
		}

		// Overwrites the player's star total with the sum just computed, replacing any value built
		// up by AddStars.
		PlayerDataManager.Data.PlayerStats.SetStars( worldStars );

		return lWorldDatas;
	}

	public void UnlockWorld( WorldData pWorld )
	{
		// Creating a save with zero stars is what makes IsWorldUnlocked return true for this
		// world.
		m_pPlayerDataManager.SaveWorldProgress( pWorld.GetWorldId(), 0 );
		pWorld.SetStars( 0 );
	}

	public bool IsWorldUnlocked( WorldData pWorld )
	{
		// Any existing world save counts as unlocked, even one with zero stars.
		Worldsave ws = m_pPlayerDataManager.GetWorldSave( pWorld.GetWorldId() );
		if( ws != null )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Output follows the order of ids; each id adds the first matching theme, so a repeated id
	/// adds it twice. If nothing matches, the first item is used, and an empty lItems then throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void FillThemeList( List< ThemeData > lItems, List< ThemeData > lListToFill, long[] ids )
	{
		lListToFill.Clear();
		foreach (long n in ids)
		{
			foreach (ThemeData theme in lItems)
			{
				if( theme.GetId() == n )
				{
					lListToFill.Add( theme );
					break;
				}
			}
		}

		if( lListToFill.Count == 0)
		{
			lListToFill.Add( lItems[ 0 ] );
		}
	}

	/// <summary>
	/// Gets null lists from SelectWorld and preloaded lists from GetAvailableWorlds; a null
	/// argument is rebuilt from the factory or replaced by per-mission save lookups.
	/// </summary>
	private void LoadWorldMissions( WorldData pWorld, List< ThemeData > lAvailableThemeData, List<Missionsave> lMSave )
	{
		List< Mission > lMissions = m_pModelFactoryUtility.GetMissionsFromWorld( pWorld.GetWorldId() );
		List< MissionData > lMissionDatas = new List< MissionData >();
		int missionIdx = 0;
		int missionWStars = 0;

		// Create a list of avaible unlocked themes only for wa world
		List< Theme > lThemes = new List<Theme>();
		if( lAvailableThemeData == null )
		{
			lThemes = m_pModelFactoryUtility.GetAvailableThemes();
			lAvailableThemeData = new List<ThemeData>();
			foreach( Theme theme in lThemes )
			{
				lAvailableThemeData.Add( new ThemeData( theme ) );
			}
		}

		// set the list of themes for the current world
		List< ThemeData > lWorldThemesList = new List<ThemeData>();
		lThemes.Clear();
		lThemes = m_pModelFactoryUtility.GetThemesFromWorld( pWorld.GetWorldId() );
		foreach( Theme theme in lThemes )
		{
			// Ids beyond the number of available themes are logged and reset to the first theme.
			if( theme.id > lAvailableThemeData.Count )
			{
				Debug.LogWarning( "World " + pWorld.GetWorldId() + " have a problem due to a invalid theme id: " + theme.id );
				theme.id = 1;
			}
			// Theme ids are 1-based positions in the available list: id 3 maps to
			// lAvailableThemeData[2].
			lWorldThemesList.Add( lAvailableThemeData[ (int)theme.id - 1 ] );
		}

		// Create Mission Data
		List< ThemeData > lThemesForMission = new List<ThemeData>();
		foreach (Mission mission in lMissions)
		{
			Missionsave msave = null;
			if( lMSave != null )
			{
				foreach( Missionsave ms in lMSave  )
				{
					if( ms.mission_id == mission.id )
					{
						msave = ms;
						break;
					}
				}
			}
			else
			{
				msave = m_pPlayerDataManager.GetMissionSave( mission.id );
			}
			// Missions are numbered 0, 1, 2... in the order the factory returns them, and each
			// carries its world's index and difficulty.
			MissionData missionData = new MissionData( mission, missionIdx, pWorld.GetIndex(), pWorld.GetDifficult() );
			if( msave != null )
			{
				// Stars from every saved mission add to a world total, which is written to the
				// world only if it is unlocked.
				missionWStars += msave.stars;
				missionData.SetStars( msave.stars );
				missionData.SetScore( msave.score );
			}
				
			lThemes = null;
			// Single missions use only their own theme. Multi uses all of the world's themes.
			// Random and Choice use the world's non-minigame themes. RandomMinigame and
			// ChoiceMinigame take minigame themes from all available themes, not just this
			// world's. Any other type gets no theme list.
			if( missionData.GetMissionType() == MISSION_TYPE.Single )
			{
				// SINGLE
				long[] singleThemeId = new long[] { mission.theme_id };
				FillThemeList( lAvailableThemeData, lThemesForMission, singleThemeId );
				if( singleThemeId.Length > 0 )
				{
					missionData.SetThemeList( lThemesForMission );
				}else{
					missionData.SetThemeList( lWorldThemesList );
				}
			}
			else if( missionData.GetMissionType() == MISSION_TYPE.Multi )
			{
				// MULTI
				missionData.SetThemeList( lWorldThemesList );
			}
			else if( missionData.GetMissionType() == MISSION_TYPE.Random )
			{
				// RANDOM ONLY NORMAL THEMES
				List< ThemeData > lThemesForMissionRandom = new List<ThemeData>();
				foreach( ThemeData theme in lWorldThemesList )
				{
					if( theme.IsMinigame() == false )
					{
						lThemesForMissionRandom.Add( theme );
					}
				}
				missionData.SetThemeList( lThemesForMissionRandom );
			}
			else if( missionData.GetMissionType() == MISSION_TYPE.RandomMinigame )
			{
				// RANDOM ONLY MINIGAMES THEMES
				List< ThemeData > lThemesForMissionRandom = new List<ThemeData>();
				foreach( ThemeData theme in lAvailableThemeData )
				{
					if( theme.IsMinigame() )
					{
						lThemesForMissionRandom.Add( theme );
					}
				}
				missionData.SetThemeList( lThemesForMissionRandom );
			}
			else if( missionData.GetMissionType() == MISSION_TYPE.Choice )
			{
				// CHOICE ONLY NORMAL THEMES
				List< ThemeData > lThemesForMissionRandom = new List<ThemeData>();
				foreach( ThemeData theme in lWorldThemesList )
				{
					if( theme.IsMinigame() == false )
					{
						lThemesForMissionRandom.Add( theme );
					}
				}
				missionData.SetThemeList( lThemesForMissionRandom );
			}
			else if( missionData.GetMissionType() == MISSION_TYPE.ChoiceMinigame )
			{
				// CHOICE ONLY MINIGAME THEMES
				List< ThemeData > lThemesForMissionRandom = new List<ThemeData>();
				foreach( ThemeData theme in lAvailableThemeData )
				{
					if( theme.IsMinigame() )
					{
						lThemesForMissionRandom.Add( theme );
					}
				}
				missionData.SetThemeList( lThemesForMissionRandom );
			}

			// Add Mission Data
			lMissionDatas.Add( missionData );
			missionIdx++;
		}

		// Check update stars added for missions
		if( pWorld.IsUnlocked()  )
		{
			// When it applies, the sum of mission stars replaces the stars taken from the world
			// save.
			pWorld.SetStars( missionWStars );
		}

		// Add missionList to the worldData
		pWorld.SetMissions( lMissionDatas );
	}

	// Use this method to select the world, the missions (already prepared) will be loaded
	// if the world is NOT unlocked, you can get a warning
	public void SelectWorld( WorldData pWorld )
	{
		m_pSelectedWorld = pWorld;
		// Missions are loaded only the first time, so an already loaded world keeps its existing
		// mission objects.
		if( m_pSelectedWorld != null && ! m_pSelectedWorld.IsLoaded() )
		{
			LoadWorldMissions( pWorld, null, null );
		}
	}

	public WorldData GetSelectedWorld( )
	{
		return m_pSelectedWorld;
	}

	public void SelectMission( MissionData pMission )
	{
		m_pSelectedMission = pMission ;
	}

	public MissionData GetSelectedMission( )
	{
		return m_pSelectedMission;
	}

	public PlayerData GetPlayerMissionRankData( long iMisionId  )
	{
		// Player Data
		PlayerData pData = new PlayerData();
		Player player = new Player();
		// Copies the current player through a Player model, so the returned PlayerData is separate
		// from PlayerDataManager.Data.
		PlayerDataManager.Data.ToModel( player );
		pData.FromModel( player ); 

		// Mission Data
		Missionsave msave = m_pPlayerDataManager.GetMissionSave( iMisionId );
		// Without a save for this mission, the score keeps whatever default PlayerData sets.
		if( msave != null )
		{
			pData.SetScore( msave.score );
		}
		return pData;
	}

	// ------------------------------------------------------------------------
	// QUESTIONS

	// Transform a question data to knownquestion object
	public Knownquestion RegisterKnowQuestion( QuestionData pQuestion )
	{
		return m_pQuestionEngine.RegisterKnowQuestion( pQuestion );
	}

	// Add a new registry on the known questions
	public Knownquestion RegisterKnowQuestion( Knownquestion pData )
	{
		return m_pQuestionEngine.RegisterKnowQuestion( pData );
	}

	// Get ramdon question from the pool
	public QuestionData GetRandomQuestion( )
	{
		return m_pQuestionEngine.GetRandomQuestion();
	}

	public QuestionData GetThemeQuestion( long iThemeId, int iDifficult = 0 )
	{
		return m_pQuestionEngine.GetThemeQuestion( iThemeId, iDifficult );
	}
	// ------------------------------------------------------------------------
}
