/*
 * Lets the user pick one map from the scene set of a multiplayer kind, using a popup list,
 * previous and next buttons, or the scroll wheel, and shows that map's preview texture and
 * localized name. SetPrefsKey must run first. It chooses the scene set, creates the stored value
 * with the set's first scene as its default, and calls SetAllowedMaps. SetAllowedMaps fills the
 * name-to-index table and the list, then restores the stored map. Every kind of user input ends in
 * SetMap, which updates the texture, the index, the stored value, the list and the label together.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapSelector : MonoBehaviour
{
    public UIPopupList list;
    public UIButton prevButton;
    public UIButton nextButton;
    public UITexture texture;
    public UILabel MapName;
    public List<MapTexture> MapTextures;

    /// <summary>
    /// Built once in Awake from MapTextures, keyed by mapName; two entries with the same mapName
    /// make Dictionary.Add throw.
    /// </summary>
    Dictionary<string, MapTexture> dictMapTextures = new Dictionary<string, MapTexture>();
    private int currentMapIndex;
    private string currentMap;
    private string[] allowedMaps;
    private PrefsString prefsData;
    /// <summary>
    /// Maps each scene name in allowedMaps to its position, so a popup list value can be turned
    /// back into an index for SetMap.
    /// </summary>
    private Dictionary<string, int> allowedMapsIndexes = new Dictionary<string, int>();
    private MultiplayerKind mapSet;

    void Awake()
    {
        dictMapTextures.Clear();
        foreach (var mt in MapTextures)
        {
            dictMapTextures.Add(mt.mapName, mt);
        }

        UIEventListener.Get(prevButton.gameObject).onClick = PrevMap;
        UIEventListener.Get(nextButton.gameObject).onClick = NextMap;

        EventDelegate.Set(list.onChange, ChangeList);
    }

    private void ChangeList()
    {
        // UIPopupList.current is the list raising the change, and its value is a scene name that
        // SetAllowedMaps put into allowedMapsIndexes.
        this.SetMap(allowedMapsIndexes[UIPopupList.current.value]);
    }

    internal string GetMap()
    {
        return currentMap;
    }

    private void NextMap(GameObject go)
    {
        // allowedMaps stays null until SetPrefsKey has run, so button clicks before then are
        // ignored.
        if (allowedMaps == null)
        {
            return;
        }

        var index = currentMapIndex;
        var newMapIdx = index + 1;
        // Wraps past the end: with 3 maps and the current index at 2, newMapIdx becomes 3, which
        // is at least 3, so it goes back to 0.
        if (newMapIdx >= allowedMaps.Length)
        {
            newMapIdx = 0;
        }

        this.SetMap(newMapIdx);
    }

    private void PrevMap(GameObject go)
    {
        if (allowedMaps == null)
        {
            return;
        }

        var index = currentMapIndex;
        var newMapIdx = index - 1;
        // Wraps below zero: from index 0 with 3 maps, the new index becomes 2.
        if (newMapIdx < 0)
        {
            newMapIdx = allowedMaps.Length - 1;
        }

        this.SetMap(newMapIdx);
    }

    void SetTextureForMap(string scene)
    {
        if (dictMapTextures.ContainsKey(scene))
        {
            texture.mainTexture = dictMapTextures[scene].texture;
        }
        else
        {
            // A scene with no MapTextures entry clears the preview instead of leaving the previous
            // map's image.
            texture.mainTexture = null;
            Debug.Log("Image for Map not found");
        }
    }

    void SetMap(int mapIndex)
    {
        var scene = allowedMaps[mapIndex];
        this.SetTextureForMap(scene);
        this.currentMapIndex = mapIndex;
        this.currentMap = scene;

        // The chosen scene is stored, so SetAllowedMaps can select it again the next time the
        // selector is set up.
        this.prefsData.SetValue(this.currentMap);
        // Assigning the list value raises its onChange, which comes back here through ChangeList;
        // comparing first means the repeated call changes nothing further.
        if (this.list.value != currentMap)
        {
            this.list.value = currentMap;
        }

        this.MapName.text = Localization.Get(scene);
        // The scroll handlers are assigned again on every SetMap call; assigning the same handler
        // again has no further effect.
        UIEventListener.Get(this.list.gameObject).onScroll = this.Scroll;
        UIEventListener.Get(this.prevButton.gameObject).onScroll = this.Scroll;
        UIEventListener.Get(this.nextButton.gameObject).onScroll = this.Scroll;
    }

    private void Scroll(GameObject go, float delta)
    {
        // A positive delta goes to the previous map; zero or a negative delta goes to the next
        // one.
        if (delta > 0f)
        {
            PrevMap(go);
        }
        else
        {
            NextMap(go);
        }
    }

    public void SetAllowedMaps()
    {
        // allowedMapsIndexes is cleared first, so a second call for the same selector rebuilds it
        // from the new set.
        this.allowedMaps = MultiplayerSetup.ScenesSets[this.mapSet];
        this.allowedMapsIndexes.Clear();
        var idx = 0;
        foreach (var map in allowedMaps)
        {
            this.allowedMapsIndexes.Add(map, idx);
            idx++;
        }

        this.list.items = new List<string>(allowedMaps); 

        // If the stored scene is not in the current set, for example after the scene set has
        // changed, the code logs it and falls back to the set's first scene.
        if (allowedMapsIndexes.ContainsKey((string)prefsData))
        {
            currentMap = (string)prefsData;
            currentMapIndex = allowedMapsIndexes[currentMap];
        }
        else
        {
            Debug.Log("Current Map not found:" + (string)prefsData);
            currentMap = MultiplayerSetup.ScenesSets[this.mapSet][0];
            currentMapIndex = allowedMapsIndexes[currentMap];
        }

        this.SetMap(currentMapIndex);
    }

    public void SetPrefsKey(string newPrefKey, MultiplayerKind newMapSet)
    {
        this.mapSet = newMapSet;
        // The set's first scene is the default, used while nothing has been stored under
        // newPrefKey yet.
        this.prefsData = new PrefsString(newPrefKey, MultiplayerSetup.ScenesSets[this.mapSet][0]);
        this.SetAllowedMaps();
    }
}
