// A string kept in PlayerPrefs under a key, read as a plain string.
using UnityEngine;

public class PrefsString
{
    private readonly string key;

    public PrefsString(string key, string defaultValue)
    {
        this.key = key;
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetString(key, defaultValue);
        }
    }

    public void SetValue(string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    public static explicit operator string(PrefsString prefs)
    {
        return prefs.ToString();
    }

    public override string ToString()
    {
        return PlayerPrefs.GetString(key);
    }
}
