/*
 * Holds a player's counters, the current world, difficulty and mission, and per-theme tallies of
 * answered and correct questions. ToJson stores every field under its own field name and encodes
 * the result with MiniJSON. FromJson reads the same keys back, clamping the counters to at least 0
 * and the three position values to at least 1. AddQuestionStats fills the two tally dictionaries,
 * and GetThemePerformance divides one by the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Solmevio.JSON;
using Solmevio.Utils;

using UnityEngine;

public class PlayerStatsData : IJsonObject
{
    #region VARs
    // ATRIBUTOS DE SALVAMENTO DO PLAYER
    private int m_iFriends;
    private int m_iChallenges;
    private int m_iStars;

    private int m_iWorldIndex;
    private int m_iWorldDifficult;

    private int m_iMissionIndex;

    private int m_iCollections;

    private int m_iPlayCount;
    private int m_iWins;
    private int m_iLoses;
    private int m_iDraws;

    /// <summary>
    /// Both dictionaries are keyed by the theme id's decimal string. Whenever AddQuestionStats adds
    /// a key here it also adds one to m_lQuestionCorrect, so a theme in the answered tally also has
    /// a correct tally.
    /// </summary>
    private Dictionary<string, int> m_lQuestionAnswered;
    private Dictionary<string, int> m_lQuestionCorrect;

    #endregion

    #region METHODs
    public PlayerStatsData() {
        Reset();
    }

    public void Reset() {
        this.m_iChallenges = 0;
        this.m_iFriends = 0;
        this.m_iWins = 0;
        this.m_iLoses = 0;
        this.m_iDraws = 0;

        this.m_iCollections = 0;
        this.m_iPlayCount = 0;

        m_iWorldIndex = 1;
        m_iWorldDifficult = 1;
        m_iMissionIndex = 1;

        m_lQuestionAnswered = new Dictionary<string, int>();
        m_lQuestionCorrect = new Dictionary<string, int>();
    }

    public string ToJson() {
        Hashtable jsonObject = new Hashtable();
        jsonObject.Add("m_iStars", this.m_iStars);
        jsonObject.Add("m_iFriends", this.m_iFriends);
        jsonObject.Add("m_iChallenges", this.m_iChallenges);
        jsonObject.Add("m_iCollections", this.m_iCollections);
        jsonObject.Add("m_iDraws", this.m_iDraws);
        jsonObject.Add("m_iLoses", this.m_iLoses);
        jsonObject.Add("m_iPlayCount", this.m_iPlayCount);
        jsonObject.Add("m_iWins", this.m_iWins);
        jsonObject.Add("m_iWorldIndex", this.m_iWorldIndex);

        jsonObject.Add("m_iWorldDifficult", this.m_iWorldDifficult);
        jsonObject.Add("m_iMissionIndex", this.m_iMissionIndex);

        // The dictionaries are turned into hashtables so MiniJSON writes them as nested JSON
        // objects, which FromJson reads back through HashToDict.
        jsonObject.Add("m_lQuestionAnswered", OktGeneralUtility.DictionarytoHashtable<string, int>(m_lQuestionAnswered));
        jsonObject.Add("m_lQuestionCorrect", OktGeneralUtility.DictionarytoHashtable<string, int>(m_lQuestionCorrect));

        return MiniJSON.JsonEncode(jsonObject);
    }

    /// <summary>
    /// Keys become their ToString form and values are parsed from their string form. A non-numeric
    /// value throws FormatException and a null table throws too, and FromJson relies on its catch
    /// block for both cases.
    /// </summary>
    public Dictionary<string, int> HashToDict(Hashtable pTable) {
        Dictionary<string, int> pDict = new Dictionary<string, int>();
        foreach (object i in pTable.Keys) {
            pDict.Add(i.ToString(), int.Parse(pTable[i].ToString()));
        }

        return pDict;
    }

    public void FromJson(string sJson) {
        JsonObjectHelper jsonObject = new JsonObjectHelper(sJson);
        if (jsonObject.IsInitialized()) {
            // A missing key yields the -1 default, which Max turns into 0; a stored negative value
            // is also raised to 0.
            this.m_iStars = Mathf.Max(0, jsonObject.GetInt("m_iStars", -1));
            this.m_iWins = Mathf.Max(0, jsonObject.GetInt("m_iWins", -1));
            this.m_iPlayCount = Mathf.Max(0, jsonObject.GetInt("m_iPlayCount", -1));
            this.m_iLoses = Mathf.Max(0, jsonObject.GetInt("m_iLoses", -1));
            this.m_iFriends = Mathf.Max(0, jsonObject.GetInt("m_iFriends", -1));
            this.m_iDraws = Mathf.Max(0, jsonObject.GetInt("m_iDraws", -1));
            this.m_iCollections = Mathf.Max(0, jsonObject.GetInt("m_iCollections", -1));
            this.m_iChallenges = Mathf.Max(0, jsonObject.GetInt("m_iChallenges", -1));

            // Position values are clamped to at least 1, so a missing key, 0 or -3 all load as 1.
            m_iWorldIndex = Mathf.Max(1, jsonObject.GetInt("m_iWorldIndex", -1));
            m_iWorldDifficult = Mathf.Max(1, jsonObject.GetInt("m_iWorldDifficult", -1));
            m_iMissionIndex = Mathf.Max(1, jsonObject.GetInt("m_iMissionIndex", -1));

            try {
                // The correct tally is read only when the answered tally exists. If the correct
                // tally then comes back null, HashToDict throws and the catch resets both
                // dictionaries to empty, keeping them in step.
                Hashtable pTable = jsonObject.GetHastable("m_lQuestionAnswered");
                if (pTable != null) {
                    m_lQuestionAnswered = HashToDict(pTable);
                    pTable = jsonObject.GetHastable("m_lQuestionCorrect");
                    m_lQuestionCorrect = HashToDict(pTable);
                }
                else {
                    m_lQuestionAnswered = new Dictionary<string, int>();
                    m_lQuestionCorrect = new Dictionary<string, int>();
                }
            }
            catch (Exception) {
                m_lQuestionAnswered = new Dictionary<string, int>();
                m_lQuestionCorrect = new Dictionary<string, int>();
            }
        }
        else {
            // JSON that the helper cannot parse falls back to the Reset values.
            Reset();
        }
    }

    /*
     * Gets
     */
    public int GetStars() { return this.m_iStars; }
    public int GetFriends() { return this.m_iFriends; }
    public int GetChallenges() { return this.m_iChallenges; }
    public int GetCollections() { return this.m_iCollections; }
    public int GetDraws() { return this.m_iDraws; }
    public int GetLoses() { return this.m_iLoses; }
    public int GetPlayCount() { return this.m_iPlayCount; }
    public int GetWins() { return this.m_iWins; }
    public int GetCurrentWorldIndex() { return m_iWorldIndex; }
    public void SetCurrentWorldIndex(int iValue) { m_iWorldIndex = iValue; }

    public int GetCurrentWorldDifficult() { return m_iWorldDifficult; }
    /// <summary>
    /// Values outside 1 to 5 are ignored and the current difficulty is kept; for example, 6 leaves
    /// it unchanged.
    /// </summary>
    public void SetCurrentWorldDifficult(int iValue) {
        if ((iValue >= 1) && (iValue <= 5)) m_iWorldDifficult = iValue;
    }

    public int GetChallengeCount()
    {
        return this.m_iChallenges;
    }

    public int GetCurrentMissionIndex() { return m_iMissionIndex; }
    public void SetCurrentMissionIndex(int iValue) { m_iMissionIndex = iValue; }

    /*
     * Adds
     */

    public void AddStars(int iValue) { this.m_iStars += iValue; }
    public void AddWin(int iValue) { this.m_iWins += iValue; }
    public void AddLose(int iValue) { this.m_iLoses += iValue; }
    public void AddDraw(int iValue) { this.m_iDraws += iValue; }
    public void AddCollection(int iValue) { this.m_iCollections += iValue; }
    public void AddPlayCount(int iValue) { this.m_iPlayCount += iValue; }
    public void AddChallenge(int iValue) { this.m_iChallenges += iValue; }

    /*
     * Sets
     */
    public void SetStars(int iValue) { this.m_iStars = iValue; }
    public void SetFriends(int iValue) { this.m_iFriends = iValue; }
    public void SetChallenges(int iValue) { this.m_iChallenges = iValue; }
    public void SetWins(int iValue) { this.m_iWins = iValue; }
    public void SetLoses(int iValue) { this.m_iLoses = iValue; }
    public void SetDraws(int iValue) { this.m_iDraws = iValue; }
    public void SetCollections(int iValue) { this.m_iCollections = iValue; }
    public void SetPlayCount(int iValue) { this.m_iPlayCount = iValue; }

    /// <summary>
    /// Every call raises the answered tally for the theme, and the correct tally rises only when
    /// bCorrect is true. A first wrong answer still creates a 0 correct entry, so
    /// GetThemePerformance can read it. Example for theme 7: a wrong answer then a right one gives
    /// answered 2, correct 1.
    /// </summary>
    public void AddQuestionStats(long iTheme, bool bCorrect) {
        string iThemeKey = iTheme.ToString();
        if (!m_lQuestionAnswered.ContainsKey(iThemeKey)) {
            m_lQuestionAnswered.Add(iThemeKey, 1);
        }
        else {
            m_lQuestionAnswered[iThemeKey]++;
        }
        if (bCorrect) {
            if (!m_lQuestionCorrect.ContainsKey(iThemeKey)) {
                m_lQuestionCorrect.Add(iThemeKey, 1);
            }
            else {
                m_lQuestionCorrect[iThemeKey]++;
            }
        }
        else if (!m_lQuestionCorrect.ContainsKey(iThemeKey)) {
            m_lQuestionCorrect.Add(iThemeKey, 0);
        }
    }

    /// <summary>
    /// Returns -1 for a theme never answered; otherwise returns correct divided by answered, e.g.
    /// answered 2 and correct 1 give 0.5.
    /// </summary>
    public float GetThemePerformance(long iTheme) {
        float fValue = -1.0f;
        string iThemeKey = iTheme.ToString();
        if (m_lQuestionAnswered.ContainsKey(iThemeKey)) {
            float fAnswered = (float) m_lQuestionAnswered[iThemeKey];
            float fCorrect = (float) m_lQuestionCorrect[iThemeKey];

            fValue = (fCorrect / fAnswered);
        }
        return fValue;
    }
    #endregion
}
