/*
 * Stores booleans as the ints 1 and 0 through the int methods, so each save of any value is
 * followed by PlayerPrefs.Save.
 */
using UnityEngine;

/// <summary>
/// Saved values, written at once.
/// </summary>
public static class Data
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static int LoadInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static bool LoadBool(string key, bool defaultValue)
    {
        // Any nonzero stored int reads as true, and a missing key returns the default through its
        // 1 or 0 form.
        return LoadInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SaveBool(string key, bool value)
    {
        SaveInt(key, value ? 1 : 0);
    }
}
