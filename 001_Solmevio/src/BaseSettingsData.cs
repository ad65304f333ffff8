/*
 * Reads typed settings from strings that a subclass supplies through the one abstract lookup,
 * GetKeyValue, so a derived class only decides where the strings come from. Each typed getter
 * falls back to the caller's default when the key is missing or its text does not parse. Numbers
 * parse with the invariant culture, and the array getters split the text on commas.
 */
using UnityEngine;
using System;
using System.Globalization;

public abstract class BaseSettingsData
{
    protected BaseSettingsData()
    {
    }

    protected int GetInt(string sKey, int iDefault = 0)
    {
        int iValue;
        string sValue = GetKeyValue(sKey);
        // Parsing uses the invariant culture, so "0.5" reads the same on every device.
        if (sValue != null && int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
        {
            return iValue;
        }
        return iDefault;
    }

    protected float GetFloat(string sKey, float fDefault = 0)
    {
        float fValue;
        string sValue = GetKeyValue(sKey);
        if (sValue != null && float.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
        {
            return fValue;
        }
        return fDefault;
    }

    /// <summary>
    /// Only null falls back to the default; an empty string is returned as it is.
    /// </summary>
    protected string GetString(string sKey, string fDefault = "")
    {
        string sValue = GetKeyValue(sKey);
        if (sValue != null)
        {
            return sValue;
        }
        return fDefault;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case, and "1" also counts as true; "0"
    /// or any other text gives the default, so "0" with a default of true returns true.
    /// </summary>
    protected bool GetBool(string sKey, bool vDefault = false)
    {
        bool bValue;
        string sValue = GetKeyValue(sKey);
        if (sValue != null && bool.TryParse(sValue, out bValue))
        {
            return bValue;
        }
        if (sValue == "1")
        {
            return true;
        }
        return vDefault;
    }

    /// <summary>
    /// Missing or empty text returns vDefault, which is null unless one is given. Every
    /// comma-separated segment gets a slot, and any segment that fails to parse becomes 0:
    /// "1.5,x,2" gives {1.5, 0, 2}, and "1," gives {1, 0}.
    /// </summary>
    protected float[] GetFloatArray(string sKey, float[] vDefault = null)
    {
        string sValue = GetString(sKey, null);
        if (string.IsNullOrEmpty(sValue))
        {
            return vDefault;
        }
        string[] sValues = sValue.Split(new char[] { ',' });
        float[] vNewValue = new float[sValues.Length];
        for (int a = 0; a < sValues.Length; ++a)
        {
            float fValue;
            if (float.TryParse(sValues[a], NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
            {
                vNewValue[a] = fValue;
            }
            else
            {
                vNewValue[a] = 0.0f;
            }
        }
        return vNewValue;
    }

    protected int[] GetIntArray(string sKey, int[] vDefault = null)
    {
        string sValue = GetString(sKey, null);
        if (string.IsNullOrEmpty(sValue))
        {
            return vDefault;
        }
        string[] sValues = sValue.Split(new char[] { ',' });
        int[] vNewValue = new int[sValues.Length];
        for (int a = 0; a < sValues.Length; ++a)
        {
            int iValue;
            // Unlike GetInt, this parse uses the current culture with default integer styles.
            if (int.TryParse(sValues[a], out iValue))
            {
                vNewValue[a] = iValue;
            }
            else
            {
                vNewValue[a] = 0;
            }
        }
        return vNewValue;
    }

    /// <summary>
    /// A null return means the key is absent, and every getter then takes its default.
    /// </summary>
    protected abstract string GetKeyValue(string sKey);
}
