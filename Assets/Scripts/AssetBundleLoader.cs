// Knows whether a pack's scenes can be loaded; a pack asked for first is checked at once.
using System.Collections.Generic;
using UnityEngine;

public static class AssetBundleLoader
{
    private static readonly HashSet<Pack> loaded = new HashSet<Pack>();

    public static bool IsPackLoaded(Pack pack)
    {
        if (!loaded.Contains(pack) && GetScenes(pack).TrueForAll(Application.CanStreamedLevelBeLoaded))
        {
            loaded.Add(pack);
        }
        return loaded.Contains(pack);
    }

    public static void SetHighPriority(Pack pack)
    {
        Debug.Log("Pack " + pack + (IsPackLoaded(pack) ? " is loaded" : " is not loaded yet"));
    }

    private static List<string> GetScenes(Pack pack)
    {
        var scenes = new List<string>();
        foreach (string[] set in MultiplayerSetup.ScenesSets.Values)
        {
            scenes.AddRange(set);
        }
        return scenes;
    }
}
