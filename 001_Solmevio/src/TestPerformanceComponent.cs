/*
 * Debug panel for driving single-player progress by hand. Its buttons register random known
 * questions, count the draws until a question repeats, mark worlds as completed and restart the
 * game. CompleteWorld fills m_lWorlds from SinglePlayerModeManager, and RenderWorlds uses that
 * list to draw a column of worlds and a column of the selected world's missions. Clicking a world
 * selects or unlocks it, and clicking a mission grants that mission's reward through
 * PlayerDataManager.
 */
using System.Collections.Generic;
using Solmevio.Web;
using Solmevio.Patterns;
using UnityEngine;
using Solmevio.Utils;
using Solmevio.JSON;

#pragma warning disable 649
public class TestPerformanceComponent : MonoBehaviour 
{

    //----------------------------------------------------- MEMBERS
    private bool m_bHasLocalSave = false;

	/// <summary>
	/// Holds the list GetAvailableWorlds returned on the last CompleteWorld call.
	/// </summary>
	List<WorldData> m_lWorlds;

    public string m_sSecret = "YOUR_SERVER_SECRET";
    //----------------------------------------------------- UNITY METHODS
    void Start()
    {
       
    }

    void Update()
    {
    }

    /// <summary>
    /// Public, so Unity shows it in the Inspector; while true, OnGUI draws the world-completion
    /// buttons.
    /// </summary>
    public bool bTestSaves = true;

    /// <summary>
    /// A negative index, such as the default -1, completes every available world. A non-negative
    /// index completes only the world whose GetIndex matches it, so an index with no such world
    /// does nothing.
    /// </summary>
    private void CompleteWorld(int index = -1)
    {
        List<WorldData> lWorlds = m_lWorlds = SinglePlayerModeManager.GetInstance().GetAvailableWorlds();
        
        foreach (WorldData pWorld in lWorlds)
        {
            if (pWorld.GetIndex() != index && index >= 0)
                continue;

            List<MissionData> lMissions;

            // A copy: completing a mission puts it back into the world's list.
            lMissions = new List<MissionData>(pWorld.GetMissions());
            SinglePlayerModeManager.GetInstance().SelectWorld(pWorld);

            foreach (MissionData pMission in lMissions)
            {
                // Each mission is selected before the star check, so missions that already have
                // stars are still selected and then skipped; only star-less missions get a score
                // and stars.
                SinglePlayerModeManager.GetInstance().SelectMission(pMission);

                if (pMission.GetStars() > 0)
                    continue;

                // Unity's integer Random.Range excludes its maximum, so the score falls in 100–299
                // and the stars are 1 or 2.
                pMission.SetScore(Random.Range(100, 300)); // Score always greater than 100, otherwise he get locked in challenges.
                pMission.SetStars(Random.Range(1, 3));  //Random Stars for Completing the missions.
				// Completion is reported through TriggerManager, so listeners of the
				// mission-complete event are notified for each mission set here.
				TriggerManager.GetInstance().TriggerOnMissionCompleteEvent(pMission, true, true);
            }
        }
    }

    //-----------------------------------------------------
    void OnGUI()
    {
        //
        // Common buttons.
        int iStay = 0;

        // Buttons stack at y = iStay * 50 + 20, that is 20, 70, 120 and so on.
        int iDefX = 0;
        int iDefWidth = 220;
        int iDefHeight = 30;
        // A local set to true, so the question tests are drawn on every call.
        bool bShowQuestionTests = true;

        if (bShowQuestionTests)
        {
            if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "KnowQuestions"))
            {
				for(int i=0 ; i < 5 ; i++)
				{
	                // The upper bounds are exclusive, so the two random arguments range over 1–5
	                // and 1–4; each drawn question is registered as known.
	                QuestionData pQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(Random.Range(1, 6), Random.Range(1, 5));
	                SinglePlayerModeManager.GetInstance().RegisterKnowQuestion(pQuestion);
				}
            }

            if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "KnowQuestions 100"))
            {
                for (int i = 0; i < 100; i++)
                {
                    QuestionData pQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(Random.Range(1, 6), Random.Range(1, 5));
                    SinglePlayerModeManager.GetInstance().RegisterKnowQuestion(pQuestion);
                }
            }
	


            if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "Test Repeat"))
            {
                List<long> lControl = new List<long>();

                // Draws up to 500 questions and stops at the first id already seen, logging the
                // zero-based draw number: a repeat on the 40th draw logs #39. Registration happens
                // before the check, so the repeated question is registered too.
                for (int i = 0; i < 500; i++)
                {
                    QuestionData pQuestion = SinglePlayerModeManager.GetInstance().GetThemeQuestion(Random.Range(1, 6), Random.Range(1, 5));
                    SinglePlayerModeManager.GetInstance().RegisterKnowQuestion(pQuestion);

                    if (lControl.Contains(pQuestion.GetQuestionId()))
                    {
                        Debug.LogError("REPEATED QUESTION (" + pQuestion.GetQuestionId() + ") FOUND #" + i);
                        break;
                    }
                    else
                    {
                        Debug.Log(pQuestion.GetQuestionId());
                        lControl.Add(pQuestion.GetQuestionId());
                    }
                }
            }
        }

        if (bTestSaves)
        {
            if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "Complete all World "))
            {
                CompleteWorld();
            }

            // Ten buttons, for world indices 0 to 9; an index with no matching world completes
            // nothing.
            for (int key = 0; key < 10; key++)
            {
                if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "Complete World " + key))
                {
                    CompleteWorld(key);
                }
            }
        }
		
        if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), "test2"))
        {
			SingletonComponent<GameManager>.GetInstance().Restart();
        }
       
        RenderWorlds();
    }

    //-----------------------------------------------------
    void RenderWorlds()
    {
        // m_lWorlds is filled by CompleteWorld, so the worlds show once one has been completed.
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

            // bLocked is true when the world is unlocked. In that case the label says unlocked and
            // a click selects the world; otherwise a click unlocks it.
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

        // The mission column restarts at row 0 at x=450, for whichever world the manager currently
        // has selected.
        if (pSelectedWorld != null)
        {
            iDefX = 450;
            iStay = 0;
            iDefWidth = 250;

            foreach (MissionData pMission in pSelectedWorld.GetMissions())
            {
                string sLabel = "Mission " + pMission.GetMissionId();

                // Stars and score are shown only for unlocked missions.
                if(pMission.IsUnlocked())
                {
                    sLabel += " Stars:" + pMission.GetStars();
                    sLabel += " Score:" + pMission.GetScore();
                }
                
                if (GUI.Button(new Rect(iDefX, iStay++ * 50 + 20, iDefWidth, iDefHeight), sLabel))
                {
                    // Each click grants the mission's reward again, whatever its lock state.
                    PlayerDataManager.GetInstance().GiveReward(pMission.GetRewardType(), pMission.GetRewardName(), pMission.GetRewardQuantity());
                }
            }
        }
    }
}
#pragma warning restore 649
