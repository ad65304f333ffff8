/*
 * Records which tutorial types have been completed and saves that set to and from JSON as a single
 * array under one key. SetCompleted and SetCompletedAll change the list, IsCompleted and
 * IsCompletedAll query it, and FromJson replaces it with the parsed values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;

public class TutorialData : IJsonObject
{
    /// <summary>
    /// The same key is written by ToJson and read by FromJson.
    /// </summary>
    protected const string KEY_COMPLETED = "vC";

    /// <summary>
    /// Used as a set: SetCompleted checks IsCompleted before adding, so each type appears at most
    /// once.
    /// </summary>
    protected readonly List<TUTORIAL_TYPE> m_lCompleted = new List<TUTORIAL_TYPE>();

    public TutorialData()
    {
    }

    public string ToJson()
    {
        Hashtable hJson = new Hashtable();

        hJson.Add(KEY_COMPLETED, m_lCompleted.ToArray());

        return MiniJSON.JsonEncode(hJson);
    }

    public void FromJson(string sJson)
    {
        JsonObjectHelper pHelper = new JsonObjectHelper(sJson);
        // If the string cannot be parsed, the current list is kept as it is.
        if(pHelper.IsInitialized())
        {
            m_lCompleted.Clear();

            if(pHelper.ContainsKey(KEY_COMPLETED))
            {
                ArrayList vCompleted = pHelper.ToArray(KEY_COMPLETED);
                for(int i=0; i<vCompleted.Count; ++i)
                {
                    // Each element is converted from its text, so entries are matched to enum
                    // values by name.
                    TUTORIAL_TYPE eType = UtilityScript.ConvertEnum<TUTORIAL_TYPE>(vCompleted[i].ToString());
                    m_lCompleted.Add(eType);
                }
            }
        }
    }

    public bool IsCompleted(TUTORIAL_TYPE eTutorial)
    {
        if(m_lCompleted == null)
        {
            return false;
        }
        
        // Linear search; the list is at most the size of the enum.
        int id = m_lCompleted.IndexOf(eTutorial);
        if( id == -1 )
        {
            return false;
        }

        return true;
    }

    public void SetCompleted(TUTORIAL_TYPE eTutorial, bool bCompleted)
    {
        if( bCompleted )
        {
            if( !IsCompleted(eTutorial) )
                m_lCompleted.Add(eTutorial);
        }
        else
        {
            if(m_lCompleted != null)
            {
                int id = m_lCompleted.IndexOf(eTutorial);
                if(id != -1)
                {
                    m_lCompleted.RemoveAt(id);
                }
            }
        }
    }

    public bool IsCompletedAll(params TUTORIAL_TYPE[] vTutorials)
    {
        // Passing nothing, or an empty array, checks every value of the enum; None is always
        // skipped. Example: with nothing completed, IsCompletedAll() returns false at the first
        // value that is not None.
        if(null == vTutorials || vTutorials.Length == 0)
        {
            vTutorials = UtilityScript.GetEnumValues<TUTORIAL_TYPE>();
        }

        bool bCompleted = true;
        for(int i=0; i<vTutorials.Length; ++i)
        {
            if(vTutorials[i] == TUTORIAL_TYPE.None)
            {
                continue;
            }

            if(!IsCompleted(vTutorials[i]))
            {
                bCompleted = false;
                break;
            }
        }

        return bCompleted;
    }

    public void SetCompletedAll( bool bCompleted )
    {
        if(bCompleted)
        {
            // The loop does not skip None, so marking all as completed also adds None to the list.
            TUTORIAL_TYPE[] vEnumArray = UtilityScript.GetEnumValues<TUTORIAL_TYPE>();
            for(int i=0; i<vEnumArray.Length; ++i)
            {
                this.SetCompleted(vEnumArray[i], true);
            }
        }
        else
        {
            m_lCompleted.Clear();
        }
    }
}
