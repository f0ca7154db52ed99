/*
 * Turns races into localization keys and display text, and reads a race back from a stored index
 * in which 0 means Race.None, shown as "Random".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class Types
{
    public static string RaceString(Race race)
    {
        return Localization.Get(RaceKey(race));
    }

    public static string RaceKey(Race race)
    {
        return race == Race.None ? "Random" : race.ToString();
    }

    public static Race GetRaceFromPrefs(string key)
    {
        var vals = new List<Race>() {Race.None};
        vals.AddRange(GlobalSetup.AllowedRaces);
        var curPref = new PrefsInt(key, 0);

        Race race = Race.None;
        // With allowed races [A, B] the list is [None, A, B]: a stored 2 gives B, while a stored 3
        // is logged and falls back to None.
        if (vals.Count > curPref)
        {
            race = vals[curPref];
        }
        else
        {
            Debug.Log("Current race not found:" + curPref);
        }

        return race;
    }
}
