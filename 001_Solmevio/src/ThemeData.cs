/*
 * Wraps a Theme and derives its display values. Themes whose name starts with "MG_" count as
 * minigames and take their lokaki value and texture name from the MinigameData found by that name.
 * Other themes read the lokaki value from their description and use their id as the texture name.
 */
using UnityEngine;

public class ThemeData
{
    // Atributos
    private Theme m_pTheme;

    /*
     * Metodos
     */ 
    public ThemeData(Theme pTheme)
    {
        m_pTheme = pTheme;
    }

    /*
     * Retorna o Id do Tema
     */
    public long GetId()
    {
        return m_pTheme.id;
    }
    /*
     * Retorna o Nome do Tema
     */
    public string GetName()
    {
        return m_pTheme.name;
    }
    /*
     * Retorna quantos lokakis o tema vale
     */
    public int GetLokakit(bool bShort)
    {
        int iLokakit = 0;
        if (IsMinigame()) {
            MinigameData pMinigameData = GetMinigameData();
            // If no minigame data is found, the value stays 0.
            if (pMinigameData != null) {
                iLokakit = pMinigameData.GetLokakiName();
            }
        } else {
            // The description holds "long;short" values: with "10;5", bShort gives 5 and otherwise
            // 10. Without ';' the whole text is parsed, and text that is not a number yields 0.
            string sDescription = m_pTheme.description;
            int iSplit = sDescription.IndexOf(";");
            if (iSplit != -1) {
                string sData;
                if (bShort) {
                    sData = sDescription.Substring(iSplit + 1);
                }
                else {
                    sData = sDescription.Substring(0, iSplit);
                }
                int.TryParse(sData, out iLokakit);
            }
            else int.TryParse(sDescription, out iLokakit);
        }

        return iLokakit;
    }

    public string GetNameTexture()
    {
        string sNameTexture = GetId().ToString();

        if (IsMinigame()) {
            MinigameData pMinigameData = GetMinigameData();
            if (pMinigameData != null) {
                sNameTexture = pMinigameData.GetIconName();
            }
        }

        return sNameTexture;
    }

    public bool IsMinigame()
    {
        return GetName().StartsWith("MG_");
    }

    public MinigameData GetMinigameData()
    {
        MinigameData pMinigameData = GameDataReaderUtility.GetMinigameData(GetName());
        return pMinigameData;
    }
}
