/*
 * Maps experience points to levels using the level table from GameDataReaderUtility. Entry n-1
 * holds the experience that level n needs, and the table length is the maximum level; every other
 * method reads the table through GetLevelExp.
 */
using UnityEngine;

public class ExperienceSystem
{
    protected static LevelData[] GetLevels()
    {
        return GameDataReaderUtility.GetLevelExperience();
    }

    public static LevelData GetLevelData(int iLevel)
    {
        LevelData[] pLevelExperience = GetLevels();
        // Levels are 1-based, so level 0 or one past the end of the table gives null.
        int iLevelIndex = iLevel - 1;

        if (iLevelIndex < 0 || pLevelExperience == null || iLevelIndex >= pLevelExperience.Length)
        {
            return null;
        }

        return pLevelExperience[iLevelIndex];
    }

    public static int GetLevelExp(int iLevel)
    {
        LevelData data = GetLevelData(iLevel);
        if (data != null)
        {
            return data.GetExperience();
        }

        return -1;
    }

    public static int GetLevelForExp(int iExpAmount, int iLevelOffset = 0)
    {
        int iMaxLevel = GetMaxLevel();
        int iMaxLevelExp = GetLevelExp(iMaxLevel);
        if (iExpAmount >= iMaxLevelExp)
        {
            return iMaxLevel;
        }

        int iLevel = iLevelOffset;
        // Keeps the last level whose requirement is met and returns at the first unmet one; e.g.
        // requirements 0, 100, 250 and 150 experience: i=0 (-1), 1 (0) and 2 (100) are all met, so
        // 2 is returned.
        for (int i = iLevelOffset; i < GetLevels().Length; i++)
        {
            int iReqExp = GetLevelExp(i);
            if (iExpAmount >= iReqExp)
            {
                iLevel = i;
            }
            else if (iExpAmount <= iReqExp)
            {
                return iLevel;
            }
        }

        return iLevel;
    }

    public static float GetLevelProgress(int iExpAmount, int iCurrentLevel, ref int iNextLevelReqExp)
    {
        if (IsMaxLevel(iCurrentLevel))
        {
            return 1.0f;
        }

        // Set only below the maximum level; at the maximum the caller's value stays as it was.
        iNextLevelReqExp = GetLevelExp(iCurrentLevel + 1);

        iExpAmount = Mathf.Max(0, iExpAmount);
        if (iExpAmount >= iNextLevelReqExp)
        {
            Debug.LogWarning("check the level or exp,,, some parameter is wrong!");
            return 1.0f;
        }

        int iPrevLevelReqExp = 0;
        if (iCurrentLevel > 0)
        {
            iPrevLevelReqExp = GetLevelExp(iCurrentLevel);
        }

        // E.g. level 2 at 100, level 3 at 250 and 175 experience give 75/150 = 0.5; the divisor is
        // kept at least 1.
        float fRealExpEarnedSinceRankUp = iExpAmount - iPrevLevelReqExp;
        float fRealExpReqForThisMission = iNextLevelReqExp - iPrevLevelReqExp;

        fRealExpReqForThisMission = Mathf.Max(1.0f, fRealExpReqForThisMission);

        return fRealExpEarnedSinceRankUp / fRealExpReqForThisMission;
    }

    public static float GetLevelProgress(int iExpAmount, int iCurrentLevel)
    {
        int iDummy = 0;
        return GetLevelProgress(iExpAmount, iCurrentLevel, ref iDummy);
    }

    public static bool IsMaxLevel(int iLevel)
    {
        return (iLevel >= GetMaxLevel());
    }

    public static int GetMaxLevel()
    {
        return GetLevels().Length;
    }
}
