// An int kept in PlayerPrefs under a key, read as a plain int.
using UnityEngine;

public class PrefsInt
{
    private readonly string key;

    public PrefsInt(string key, int defaultValue)
    {
        this.key = key;
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, defaultValue);
        }
    }

    public void SetValue(int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static implicit operator int(PrefsInt prefs)
    {
        return PlayerPrefs.GetInt(prefs.key);
    }
}
