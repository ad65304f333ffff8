/// <summary>
/// Stores and reads player settings in Unity PlayerPrefs: the chosen language under one key, plus
/// an enabled flag and a volume for each sound group under keys built from the group's name.
/// Language is written as the enum name and read back by parsing that name. Reading falls back to
/// the system language when nothing is saved, and to English when the saved name is not an enum
/// member. Every sound-group method builds its key through GetSoundGroupKey, so writers and readers
/// agree on names such as "GameSound.&lt;group&gt;.Volume".
/// </summary>
public abstract class GameSaverUtility
{
    protected GameSaverUtility() { }

    // ---------------------------------------------
    // GetLanguage
    // ---------------------------------------------
    public static Solmevio.Localization.Lokaki.LANGUAGES GetLanguage()
    {
        // The "null" default marks a missing key, so a saved value that is literally "null" is
        // also treated as unset.
        string sDefaultValue = UnityEngine.PlayerPrefs.GetString("Language", "null");

        // if key does not exist do not enter in string parse
        if (sDefaultValue.Equals("null"))
        {
            return Solmevio.Localization.Lokaki.GetSystemLanguage();
        }

        // check if language exits in the enum
        if (System.Enum.IsDefined(typeof(Solmevio.Localization.Lokaki.LANGUAGES), sDefaultValue))
        {
            return (Solmevio.Localization.Lokaki.LANGUAGES)System.Enum.Parse(typeof(Solmevio.Localization.Lokaki.LANGUAGES), sDefaultValue);
        }

        // fallback
        return Solmevio.Localization.Lokaki.LANGUAGES.ENGLISH;
    }
    
    // ---------------------------------------------
    // SetLanguage
    // ---------------------------------------------
    public static void SetLanguage(Solmevio.Localization.Lokaki.LANGUAGES newLanguage)
    {
        UnityEngine.PlayerPrefs.SetString("Language", newLanguage.ToString());
    }

    // ---------------------------------------------
    // GetSoundGroupKey
    // ---------------------------------------------
    protected static string GetSoundGroupKey(SOUND_GROUP eSoundGroup)
    {
        string sPrefsKey = null;
        if (sPrefsKey == null)
        {
            // For a group named FX this gives "GameSound.FX", the base to which the other methods
            // append ".Enabled" or ".Volume".
            sPrefsKey = "GameSound." + eSoundGroup.ToString();
        }

        return sPrefsKey;
    }

    // ---------------------------------------------
    // SetSoundGroupEnabled
    // ---------------------------------------------
    public static void SetSoundGroupEnabled(SOUND_GROUP eSoundGroup, bool bEnabled)
    {
        int iVal = bEnabled ? 1 : 0;
        // If a value already exists under the bare group key, that value is overwritten in place;
        // otherwise the flag goes under the ".Enabled" key. Either way the flag is stored as 1 or
        // 0.
        if (UnityEngine.PlayerPrefs.HasKey(GetSoundGroupKey(eSoundGroup)))
        {
            UnityEngine.PlayerPrefs.SetInt(GetSoundGroupKey(eSoundGroup), iVal);
        }
        else
        {
            string sKey = GetSoundGroupKey(eSoundGroup) + ".Enabled";
            UnityEngine.PlayerPrefs.SetInt(sKey, iVal);
        }
    }

    // ---------------------------------------------
    // IsSoundGroupEnabled
    // ---------------------------------------------
    public static bool IsSoundGroupEnabled(SOUND_GROUP eSoundGroup, bool bDefault = false)
    {
        // Reads in the same order as the writer, bare key first and then ".Enabled". Only a stored
        // 1 counts as enabled, and bDefault is used only when neither key exists.
        if (UnityEngine.PlayerPrefs.HasKey(GetSoundGroupKey(eSoundGroup)))
        {
            return (UnityEngine.PlayerPrefs.GetInt(GetSoundGroupKey(eSoundGroup)) == 1);
        }
        else
        {
            int iVal = bDefault ? 1 : 0;
            string sKey = GetSoundGroupKey(eSoundGroup) + ".Enabled";
            return (UnityEngine.PlayerPrefs.GetInt(sKey, iVal) == 1);
        }
    }

    // ---------------------------------------------
    // SetSoundGroupVolume
    // ---------------------------------------------
    public static void SetSoundGroupVolume(SOUND_GROUP eSoundGroup, float fVolume)
    {
        string sKey = GetSoundGroupKey(eSoundGroup) + ".Volume";
        UnityEngine.PlayerPrefs.SetFloat(sKey, fVolume);
    }

    // ---------------------------------------------
    // GetSoundGroupVolume
    // ---------------------------------------------
    public static float GetSoundGroupVolume(SOUND_GROUP eSoundGroup, float fDefault = 1.0f)
    {
        // Returns fDefault, which is 1.0 unless the caller passes another value, when no volume
        // has been saved. The stored value is returned as it is, with no clamping.
        string sKey = GetSoundGroupKey(eSoundGroup) + ".Volume";
        return UnityEngine.PlayerPrefs.GetFloat(sKey, fDefault);
    }
}

/// <summary>
/// Pairs a scale value with the text that represents it, and precomputes the reciprocal of the
/// scale.
/// </summary>
public struct NumberAbbrev
{
    float m_fValue;
    string m_sRepresentation;
    float m_fInverseValue;

    // ---------------------------------------------
    // Constructor
    // ---------------------------------------------
    public NumberAbbrev(float fValue, string sRepresentation)
    {
        m_fValue = fValue;
        m_sRepresentation = sRepresentation;
        // For a value of 1000 this stores 0.001. A value of 0 gives positive infinity rather than
        // an exception, because this is float division.
        m_fInverseValue = 1.0f / fValue;
    }

    public float Value { get { return m_fValue; } }
    public string Representation { get { return m_sRepresentation; } }
    public float InverseValue { get { return m_fInverseValue; } }

    #region Overrides
    public override string ToString()
    {
        return string.Format("[NumberAbbrev: Value={0}, Representation={1}]", Value, Representation);
    }
    #endregion
}
