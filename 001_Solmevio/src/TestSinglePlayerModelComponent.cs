/*
 * Debug panel for the single-player model. Start sets up GameWebService and tests a server; OnGUI
 * then walks through logging in, loading the available worlds and browsing them. Nothing past the
 * Login button is drawn until ProcessLogin reports a local save. Loaded worlds are drawn in one
 * column and the selected world's missions in another. Clicking a world selects or unlocks it, and
 * clicking a mission grants its reward.
 */
using System.Collections.Generic;
using Solmevio.Web;
using Solmevio.Patterns;
using UnityEngine;
using Solmevio.Utils;
using Solmevio.JSON;

#pragma warning disable 649
public class TestSinglePlayerModelComponent : MonoBehaviour 
{

    //----------------------------------------------------- MEMBERS
    private bool m_bHasLocalSave = false;

	/// <summary>
	/// Set by the Load Available Worlds button; while it is null, RenderWorlds draws nothing.
	/// </summary>
	List<WorldData> m_lWorlds;

    public string m_sSecret = "YOUR_SERVER_SECRET";
    /// <summary>The test server that Start adds.</summary>
    public string m_sServerUrl = "http://gameserver.example:8888/app/index.php";
    //----------------------------------------------------- UNITY METHODS
    void Start()
    {
       
        // Dependencies are injected first, before the web service below is configured.
        ServiceLocator.InjectDependency();
        //
        // Add extra client parameter.
        Dictionary<string, string> pExtraParameters = new Dictionary<string, string>();
        // The game version number is added as an extra client parameter under the key ci.
        string sGameVersion = Defs.GAME_VERSION_NUMBER.ToString();
		pExtraParameters.Add("ci", sGameVersion);
        
        OktWebServerConfig pWebServerConfig = new OktWebServerConfig(m_sSecret, 5, 1, pExtraParameters, true);
        // Init receives the config before AddServer and TestServer are called; keep that order
        // when changing the setup.
        GameWebService.GetInstance().Init(pWebServerConfig);
        
        // The same address is passed as the server URL and, with a trailing slash added, as the
        // third argument.
        GameWebService.GetInstance().AddServer(new OktServerConfig(m_sServerUrl, "", m_sServerUrl + "/"));
        GameWebService.GetInstance().TestServer();
    }

    void Update()
    {
    }

    //-----------------------------------------------------
    void OnGUI()
    {
        //
        // Common buttons.
        int iStay = 0;

        int iDefX = 0;
        int iDefWidth = 220;
        int iDefHeight = 30;

        if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "Login"))
        {
            //
            // Trigger Login
            m_bHasLocalSave = PlayerDataManager.GetInstance().ProcessLogin();

            // ProcessLogin's result decides whether the rest of the panel appears; when it is
            // false, a warning is logged.
            if (m_bHasLocalSave)
            {
                PlayerData pObject = PlayerDataManager.Data;
                m_bHasLocalSave = true;
            }
            else
            {
                Debug.LogWarning("NO local save found");
                m_bHasLocalSave = false;
            }
        }

        // Without a local save OnGUI stops here, so only Login is drawn.
        if (!m_bHasLocalSave)
            return;

        if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "Load Available Worlds"))
        {
            m_lWorlds = SinglePlayerModeManager.GetInstance().GetAvailableWorlds();

            // A null list goes unreported and keeps RenderWorlds hidden; an empty list logs a
            // warning and draws no world rows.
            if(m_lWorlds != null && m_lWorlds.Count == 0)
            {
                Debug.LogWarning("There is no worlds available");
            }
        }

        if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "test"))
        {
		}

        RenderWorlds();
    }

    //-----------------------------------------------------
    void RenderWorlds()
    {
        if (m_lWorlds == null)
        {
            return;
        }

        //
        // Render worlds"
        int iStay = 0;

        int iDefX = 300;
        int iDefWidth = 100;
        int iDefHeight = 30;

        foreach (WorldData pWorld in m_lWorlds)
        {
            string sLabel = "World " + pWorld.GetWorldId();

            // bLocked is true when the world is unlocked. Then a click selects the world;
            // otherwise a click unlocks it.
            bool bLocked = pWorld.IsUnlocked();

            if (bLocked)
            {
                sLabel += " (unlocked)";
            }
            else
            {
                sLabel += " (locked)";
            }

            if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), sLabel))
            {
                if (bLocked)
                {
                    SinglePlayerModeManager.GetInstance().SelectWorld(pWorld);
                }
                else
                {
                    SinglePlayerModeManager.GetInstance().UnlockWorld(pWorld);
                }
            }
        }

        //
        // Render missions"
        WorldData pSelectedWorld = SinglePlayerModeManager.GetInstance().GetSelectedWorld();

        // The mission column starts again at row 0 at x=450 and lists the world the manager has
        // selected.
        if (pSelectedWorld != null)
        {
            iDefX = 450;
            iStay = 0;
            iDefWidth = 250;

            foreach (MissionData pMission in pSelectedWorld.GetMissions())
            {
                string sLabel = "Mission " + pMission.GetMissionId();

                if(pMission.IsUnlocked())
                {
                    sLabel += " Stars:" + pMission.GetStars();
                    sLabel += " Score:" + pMission.GetScore();
                }
                
                if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), sLabel))
                {
                   // Each click grants the mission's reward again, whether or not the mission is
                   // unlocked.
                   PlayerDataManager.GetInstance().GiveReward(pMission.GetRewardType(), pMission.GetRewardName(), pMission.GetRewardQuantity());
                }
            }
        }
    }
}
#pragma warning restore 649
