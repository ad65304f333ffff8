/*
 * Builds a mission of a given type locally from fixed values and keeps the set of theme names
 * chosen before a mission. GetFakeMission gives the mission a random one of six themes plus a list
 * of all six, and GetFakeSpriteNames returns sprite names in the same order as those themes. The
 * selected themes behave as a set of unique strings, added and removed by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Solmevio.Texts;

public class PreMissionHelper
{
    #region vars
    const string BASE_NAME = "Sprite_Theme_";
    PreMissionPopup m_pReference;

    protected List<string> m_vSelectedThemes;

    /// <summary>
    /// Parallel to m_vListThemes: entry i is BASE_NAME plus theme i, for example Sprite_Theme_Music
    /// for Music.
    /// </summary>
    static string[] m_vListNames = new string[]
    {
        BASE_NAME + "Entertainment",
        BASE_NAME + "Music",
        BASE_NAME + "General"      ,
        BASE_NAME + "Sports"       ,
        BASE_NAME + "Movies"       ,
        BASE_NAME + "History"
    };

    static string[] m_vListThemes = new string[]
    {
        "Entertainment",
        "Music"        ,
        "General"      ,
        "Sports"       ,
        "Movies"       ,
        "History"
    };
    #endregion
    #region Main
    public PreMissionHelper(PreMissionPopup pRef)
    {
        this.m_pReference = pRef;
        this.m_vSelectedThemes = new List<string>();
    }
    #endregion

    #region mine
    public MissionData GetFakeMission(MISSION_TYPE eType)
    {
        // fake stuff
        Mission pMission = new Mission() { mission_type = eType.ToString() };
        MissionData fakeMission = new MissionData(pMission, 3, 3, 1, -1, -1);
        
        // theme
        Theme fakeTheme = new Theme();
        fakeTheme.name = UtilityScript.GetRandomValue(m_vListThemes);
        fakeMission.SetTheme(new ThemeData(fakeTheme));

        // theme list
        List<ThemeData> fakeList = new List<ThemeData>();
        for (int i=0; i<m_vListThemes.Length; i++)
        {
            Theme fakeExtracted = new Theme();
            // Ids run from 1 in array order, so Entertainment is 1 and History is 6.
            fakeExtracted.id = i+1;                        
            fakeExtracted.name = m_vListThemes[i];
            fakeList.Add(new ThemeData(fakeExtracted));
        }

        fakeMission.GetMissionType();

        fakeMission.SetThemeList(fakeList);
        
        // tell!
        return fakeMission;
    }

    public string[] GetFakeSpriteNames()
    {
        // Returns the shared static array rather than a copy, so a change made by the caller is
        // seen by every later call.
        return m_vListNames;       
    }

    public void AddSelectedTheme(string sName)
    {
        // Duplicates are ignored, so each name is kept once.
        if (this.m_vSelectedThemes.Contains(sName) == false)
        {
            this.m_vSelectedThemes.Add(sName);
        }
    }

    public void ClearSelectedThemes()
    {
        this.m_vSelectedThemes.Clear();
    }

    public void RemoveSelectedTheme(string sName)
    {
        // Removing a name that is not present does nothing.
        if (this.m_vSelectedThemes.Contains(sName) == true)
        {
            this.m_vSelectedThemes.Remove(sName);
        }
    }

    public string[] GetSelectedThemes()
    {
        // ToArray copies the list, so the caller can change the result without affecting the
        // selection.
        return this.m_vSelectedThemes.ToArray();
    }
    #endregion

    [System.Diagnostics.Conditional("DEBUG")]
    void Log(string sMessage)
    {
    }
}
