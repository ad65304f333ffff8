/*
 * Describes one mission slot as the game tracks it: an optional Mission record for id, world, type
 * and reward, plus theme lists, stars, score, per-question scores, position and difficulty. It can
 * be built from a Mission, from selected themes alone, from a challenge, or as a copy of another
 * MissionData with new stars, score and difficulty. When no Mission record exists, the reward and
 * id getters fall back to defaults. The theme lists and the per-question scores are created lazily
 * when first read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Diagnostics.DebuggerDisplayAttribute("Id = {m_pMission.id}, Stars = {m_iStars}")]
public class MissionData : IRewardItem {
    private Mission m_pMission = null;
    private List<ThemeData> m_lThemes = null;
    private List<ThemeData> m_lSelectedThemes = null;
    private ThemeData m_pSelectedTheme = null;
    /// <summary>
    /// Stars of -1, the constructors' default, mean no result yet; IsUnlocked treats any value of 0
    /// or more as unlocked.
    /// </summary>
    private int m_iStars = 0;
    private int m_iScore = 0;
    private int[] m_vScores = null;
    private int m_iIndex = 0;
    private int m_iWorldIndex = 0;
    private int m_iDifficult = 1;

    public MissionData(List<ThemeData> lThemes, int iIndex = 0, int iWorldIndex = 0, int iDifficult = 1, int iStars = -1, int iScore = -1) {
        // The caller's list becomes the selected list itself, not a copy, so later SetTheme or
        // Clear calls change that list too.
        m_lSelectedThemes = lThemes;
        this.m_iIndex = iIndex;
        this.m_iScore = iScore;
        this.m_iStars = iStars;
        this.m_iDifficult = iDifficult;
        this.m_iWorldIndex = iWorldIndex;
    }

    public MissionData(Mission pMission, int iIndex, int iWorldIndex, int iDifficult = 1, int iStars = -1, int iScore = -1) {
        m_pMission = pMission;
        this.m_iIndex = iIndex;
        this.m_iScore = iScore;
        this.m_iStars = iStars;
        this.m_iDifficult = iDifficult;
        this.m_iWorldIndex = iWorldIndex;
    }

    public MissionData(MissionData pSourceMission, int iStars, int iScore, int iDifficult = 1) {
        if (pSourceMission != null)
        {
            // The Mission record and the selected theme are shared with the source. Each of the
            // two theme lists is a new List holding the same ThemeData references.
            this.m_pMission = pSourceMission.m_pMission;

            SetThemeList(pSourceMission.GetThemeList());
            SetThemeSelectedList(pSourceMission.GetSelectedThemeList());

            this.m_pSelectedTheme = pSourceMission.m_pSelectedTheme;
            this.m_iIndex = pSourceMission.m_iIndex;
            this.m_iWorldIndex = pSourceMission.m_iWorldIndex;

            // If the source has no m_vScores assigned, they stay unset here and GetScores supplies
            // the fallback.
            if (pSourceMission.m_vScores != null) {
                this.m_vScores = new int[pSourceMission.m_vScores.Length];
                System.Array.Copy(pSourceMission.m_vScores, this.m_vScores, pSourceMission.m_vScores.Length);
            }
        }

        // These three values always come from the arguments, even when the source is null.
        this.m_iDifficult = iDifficult;
        this.m_iScore = iScore;
        this.m_iStars = iStars;

    }

    public MissionData(ChallengeData pChallenge) {
        // A fresh Mission with only its type set, so id, world and reward values are whatever a
        // new Mission holds.
        m_pMission = new Mission();
        m_pMission.mission_type = MISSION_TYPE.Challenge.ToString();
        m_pSelectedTheme = pChallenge.GetTheme();
    }

    public long GetMissionId() {
        if (m_pMission != null) {
            return m_pMission.id;
        }

        return 0;
    }

    public long GetWorldId() {
        if (m_pMission != null) {
            return m_pMission.world_id;
        }

        return 0;
    }

    public MISSION_TYPE GetMissionType() {
        if (m_pMission != null) {
            return UtilityScript.ConvertEnum<MISSION_TYPE>(m_pMission.mission_type);
        }

        return MISSION_TYPE.Standard;
    }

    public int GetIndex() {
        return m_iIndex;
    }

    public int GetWorldIndex() {
        return m_iWorldIndex;
    }

    // Inherited from IRewardItem.
    public ITEM_TYPE GetRewardType() {
        // A mission built only from themes has no record and gives the default type.
        if (m_pMission != null) {
            return UtilityScript.ConvertEnum<ITEM_TYPE>(m_pMission.reward_type);
        }
        return default(ITEM_TYPE);
    }

    public int GetRewardQuantity() {
        if (m_pMission != null) {
            return m_pMission.quantity;
        }
        return 0;
    }

    public string GetRewardName() {
        if (m_pMission != null) {
            return m_pMission.reward;
        }
        return string.Empty;
    }

    public void SetSelectedTheme(ThemeData pTheme) {
        m_pSelectedTheme = pTheme;
    }

    public void SetTheme(ThemeData pTheme) {
        // Appends to the selected themes rather than replacing them.
        GetSelectedThemeList().Add(pTheme);
    }

    public void SetThemeSelectedList(List<ThemeData> lThemes) {
        GetSelectedThemeList().Clear();
        foreach (ThemeData pTheme in lThemes) {
            GetSelectedThemeList().Add(pTheme);
        }
    }

    public void SetThemeList(List<ThemeData> lThemes) {
        GetThemeList().Clear();

        foreach (ThemeData pTheme in lThemes) {
            GetThemeList().Add(pTheme);
        }
    }

    public void ClearSelectedThemes() {
        GetSelectedThemeList().Clear();
    }

    public List<ThemeData> GetSelectedThemeList() {
        if (m_lSelectedThemes == null) {
            m_lSelectedThemes = new List<ThemeData>();
        }
        return m_lSelectedThemes;
    }

    public string MissionThemeToString() {
        string theme = string.Empty;
        foreach (ThemeData pTheme in GetSelectedThemeList()) {
            theme += pTheme.GetName();
            theme += ",";
        }
        // Drops the trailing comma, so themes named A and B give "A,B", and an empty list gives an
        // empty string.
        if (!string.IsNullOrEmpty(theme)) theme = theme.Substring(0, theme.Length - 1);
        return theme;
    }

    public List<ThemeData> GetThemeList() {
        if (m_lThemes == null) {
            m_lThemes = new List<ThemeData>();
        }
        return m_lThemes;
    }

    public ThemeData GetTheme(int iIndex = 0) {
        // Returns null when the index is past the end of the theme list.
        if (GetThemeList().Count > iIndex) {
            return GetThemeList()[iIndex];
        }
        return null;
    }

    public void SetDifficult(int iValue) 
    {
        m_iDifficult = iValue;
    }

    public int GetDifficult() 
    {
        return m_iDifficult;
    }

    public void SetStars(int iValue) {
        m_iStars = iValue;
    }

    public int GetStars() {
        return m_iStars;
    }

    public void SetScore(int iValue) {
        m_iScore = iValue;
    }

    public int GetScore() {
        return m_iScore;
    }

    public bool IsUnlocked() {
        // The first mission, at index 0, counts as unlocked even while its stars are still -1.
        return (m_iStars >= 0 || m_iIndex == 0);
    }

    public bool IsStarGold() {
        return m_iStars >= Defs.MISSION_MAX_STAR;
    }

    public void SetScores(int[] vScores) {
        m_vScores = vScores;
    }

    public int[] GetScores() {
        // With no stored scores, the total is split evenly over
        // Defs.NUMBER_OF_QUESTIONS_PER_MISSION slots by integer division, and the result is
        // cached. For example, with 5 slots a score of 103 gives 20 each, and the default score of
        // -1 gives 0 each.
        if (m_vScores == null) {
            Debug.LogWarning("m_vScores not set!");
            m_vScores = new int[Defs.NUMBER_OF_QUESTIONS_PER_MISSION];
            for (int i = 0; i < m_vScores.Length; i++) {
                m_vScores[i] = m_iScore / m_vScores.Length;
            }
        }
        return m_vScores;
    }
}
