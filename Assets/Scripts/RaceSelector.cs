/*
 * Lets the user pick a race with a popup list, buttons or the scroll wheel, and shows the race's
 * icon, its name and the picture of its unit. SetPrefsKey builds the race list, with Race.None
 * first followed by GlobalSetup.AllowedRaces, and creates an integer stored value that defaults to
 * 0. It then calls SetAllowedRaces, which fills the list and selects a race. SetRace is where
 * every kind of selection ends: it updates the icon, the stored number, the list, the label and
 * the unit picture, then raises OnChange. The static SetUnitTexture and GetPrefsTexture let other
 * screens show a race's unit picture without a selector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RaceIcon
{
    public Race race;
    public Texture2D icon;
}

public class RaceSelector : MonoBehaviour
{
    public UIPopupList list;
    public UIButton prevButton;
    public UIButton nextButton;
    public UITexture texture;
    public UITexture unitTexture;
    public UILabel raceName;
    public List<RaceIcon> raceIcons;

    private Race currentRace;
    public Action<Race> OnChange;

    private PrefsInt PrefsData;

    Dictionary<Race, RaceIcon> dictRaceIcons = new Dictionary<Race, RaceIcon>();
    List<Race> allowedRaces = new List<Race>();
    /// <summary>
    /// Turns the list's race keys back into Race values for ChangeList; it is filled in
    /// SetAllowedRaces.
    /// </summary>
    Dictionary<string, Race> racesDics = new Dictionary<string, Race>();

    void Awake()
    {
        dictRaceIcons.Clear();
        foreach (var rt in raceIcons)
        {
            dictRaceIcons.Add(rt.race, rt);
        }

        UIEventListener.Get(prevButton.gameObject).onClick = PrevRace;
        UIEventListener.Get(nextButton.gameObject).onClick = NextRace;

        EventDelegate.Set(list.onChange, ChangeList);

        // Unlike the button clicks, the scroll handlers are set once here; a positive delta steps
        // back and zero or a negative delta steps forward.
        UIEventListener.Get(list.gameObject).onScroll = Scroll;
        UIEventListener.Get(prevButton.gameObject).onScroll = Scroll;
        UIEventListener.Get(nextButton.gameObject).onScroll = Scroll;
    }

    private void Scroll(GameObject go, float delta)
    {
        if (delta > 0f)
        {
            PrevRace(go);
        }
        else
        {
            NextRace(go);
        }
    }

    private void ChangeList()
    {
        this.SetRace(racesDics[UIPopupList.current.value]);
    }

    internal Race GetRace()
    {
        return this.currentRace;
    }

    void NextRace(GameObject go)
    {
        // The race's enum value is used as its position and wraps at allowedRaces.Count: with 4
        // races and a current value of 3, the new value 4 wraps to (Race)0.
        var index = (int)currentRace;
        var newIndex = index + 1;
        if (newIndex >= allowedRaces.Count)
        {
            newIndex = 0;
        }
        SetRace((Race)newIndex);
    }

    void PrevRace(GameObject go)
    {
        var index = (int)currentRace;
        var newIndex = index - 1;
        if (newIndex < 0)
        {
            // Stepping back from value 0 goes to Count - 1, the last position.
            newIndex = allowedRaces.Count - 1;
        }
        SetRace((Race)newIndex);
    }

    void SetTextureForRace(Race race)
    {
        if (dictRaceIcons.ContainsKey(race))
        {
            this.texture.mainTexture = dictRaceIcons[race].icon;
        }
        else
        {
            this.texture.mainTexture = null;
            Debug.Log("Image for race not found");
        }
    }

    private void SetRace(Race race)
    {
        SetTextureForRace(race);
        currentRace = race;
        // The stored number is the race's enum value, clamped to the range 0 to Count - 1; with 4
        // races, a value of 6 would be stored as 3. SetAllowedRaces later reads this number as a
        // position in allowedRaces.
        this.PrefsData.SetValue(Mathf.Clamp((int)race, 0, this.allowedRaces.Count-1));
        var raceKey = Types.RaceKey(currentRace);
        if (this.list.value != raceKey)
        {
            this.list.value = raceKey;
        }
        // The label text comes from Types.RaceString, while the list uses Types.RaceKey.
        raceName.text = Types.RaceString(race);
        SetUnitTexture();
        if (this.OnChange != null)
        {
            this.OnChange(race);
        }
    }

    private void SetUnitTexture()
    {
        // unitTexture is optional, and the unit picture is skipped when it is not assigned.
        if (this.unitTexture != null)
        {
            SetUnitTexture(this.unitTexture, this.GetMonster());
        }
    }

    public static void SetUnitTexture(UITexture unitTexture, MonsterKind unitMonsterKind)
    {
        // The monster kind is passed by ref into VersusImages.SetTexture, so the local copy is
        // what that call works on.
        VersusImages.SetTexture(unitTexture, ref unitMonsterKind, VersusImageKind.Small);
        var tweener = unitTexture.GetComponent<TweenPosition>();
        if (tweener != null)
        {
            // If the texture has a TweenPosition, its factor is reset to 0 and it is played
            // forward, so the slide-in animation starts over for each new picture.
            tweener.tweenFactor = 0f;
            tweener.PlayForward();
            tweener.enabled = true;
        }
    }

    public MonsterKind GetMonster()
    {
        return this.currentRace.RaceMonster();
    }

    internal void SetPrefsKey(string newPrefKey, bool useSessionPlayer = false)
    {

        // Race.None is at position 0, so the stored default of 0 selects None.
        var races = new List<Race>() { Race.None };
        races.AddRange(GlobalSetup.AllowedRaces);
        this.PrefsData = new PrefsInt(newPrefKey, 0);
        this.SetAllowedRaces(races, useSessionPlayer);
    }

    void SetAllowedRaces(List<Race> races, bool useSessionPlayer = false)
    {
        this.allowedRaces = races;
        var raceKeys = new List<string>();
        foreach (var race in this.allowedRaces)
        {
            var raceKey = Types.RaceKey(race);
            raceKeys.Add(raceKey);
            racesDics.Add(raceKey, race);
        }

        this.list.items = raceKeys; 

        // A stored position outside the list is only logged; SetRace is not called, so the icon,
        // label and OnChange stay unchanged.
        if (this.allowedRaces.Count > (int)this.PrefsData)
        {
            currentRace = this.allowedRaces[(int)this.PrefsData];
            // When asked, the session player's race, if there is one, replaces the stored choice
            // before it is applied.
            if (useSessionPlayer)
            {
                var sessionPlayer = Session.GetPlayer();
                if (sessionPlayer != null)
                {
                    currentRace = sessionPlayer.Race;
                    Debug.Log("Creating players?" + sessionPlayer.Race);
                }
            }
            this.SetRace(currentRace);
        }
        else
        {
            Debug.Log("Current race not found:" + this.PrefsData);
        }
    }

    public static void GetPrefsTexture(UITexture leftUnit, string newPrefKey, bool useSessionPlayer = false)
    {
        // The race stored under newPrefKey is read, with the same optional session-player override
        // that SetAllowedRaces uses, and its monster picture is shown on leftUnit.
        var race = Types.GetRaceFromPrefs(newPrefKey);
        if (useSessionPlayer)
        {
            var sessionPlayer = Session.GetPlayer();
            if (sessionPlayer != null)
            {
                race = sessionPlayer.Race;
            }
        }
        var monster = race.RaceMonster();
        SetUnitTexture(leftUnit, monster);
    }
}
