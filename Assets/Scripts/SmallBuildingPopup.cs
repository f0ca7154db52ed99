/*
 * Shows one building's unlock or upgrade state for the local player and lets them buy the next
 * level with gold or rubies. SetBuildingKind stores the kind and role, then UpdatePopupContents
 * runs GetButtonState, which calls SetConfigs to reload levels, cost and configs from
 * BuildingsSetup and the player. It then builds the stats text and sets up the share icon, title
 * and both buy buttons. The buy handlers recompute the state before acting, and after a successful
 * purchase they save to the server and rebuild the popup. Base-class fields (currentLevel,
 * nextLevel, maxLevel, upgradeCost, unlockButtonState, popupDescr) carry state between these
 * calls, so SetConfigs must run before anything reads them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SmallBuildingPopup : DefaultSmallPopup
{
    /// <summary>
    /// The building shown by this popup, set through SetBuildingKind and read by every other
    /// method.
    /// </summary>
    internal BuildingKind buildingKind;
    BuildingConfig buildingConfig;
    /// <summary>
    /// Config of nextLevel. It is reloaded only while nextLevel &lt;= maxLevel, so at max level it
    /// keeps whatever was loaded before.
    /// </summary>
    BuildingLevelConfig buildingLevelConfig;
    /// <summary>
    /// Config of the level the player already owns. It is reloaded only when currentLevel &gt; 0.
    /// </summary>
    BuildingLevelConfig buildingCurrentLevelConfig;
    /// <summary>
    /// Role passed to localPlayer.UpgradeBuilding, derived from buildingKind in SetBuildingKind.
    /// </summary>
    BuildingRole buildingRole;

    /// <summary>
    /// Runs after the opening animation and shows what the player still lacks. The null check
    /// covers the case where SetConfigs has not run yet, because buildingConfig is only assigned
    /// there.
    /// </summary>
    protected override void AfterStartAnimation()
    {
        if (buildingConfig != null) {
            buildingConfig.Reqs.PopupLacking(localPlayer);
        }
    }

    public void SetBuildingKind(BuildingKind newBuildingKind)
    {
        buildingKind = newBuildingKind;
        buildingRole = BuildingsSetup.GetBuildingRole(buildingKind);
        UpdatePopupContents();
    }

    /// <summary>
    /// The checks run in a fixed order: level cap, then requirements, then gold, then unlocked or
    /// not. For example, currentLevel 2 of maxLevel 5 with the requirements met, too little gold
    /// and the building unlocked gives UpgradeNoMoney.
    /// </summary>
    void GetButtonState()
    {
        SetConfigs();
        if (buildingConfig == null || localPlayer == null) {
            unlockButtonState = UnlockButtonState.None;
            Debug.LogError("buildingConfig or LocalPlayer == null");
        } else if (maxLevel > 0) {
            if (currentLevel < maxLevel) {
                if (buildingConfig.Reqs.Fits(localPlayer)) {
                    if (localPlayer.EnoughGold(upgradeCost)) {
                        if (localPlayer.IsUnlocked(buildingKind)) {
                            unlockButtonState = UnlockButtonState.Upgrade;
                        } else {
                            unlockButtonState = UnlockButtonState.Unlock;
                        }
                    } else {
                        if (localPlayer.IsUnlocked(buildingKind)) {
                            unlockButtonState = UnlockButtonState.UpgradeNoMoney;
                        } else {
                            unlockButtonState = UnlockButtonState.UnlockNoMoney;
                        }
                    }
                } else {
                    // Tells "some requirements met" (LockedReqs) apart from "none met"
                    // (LockedReqsAll). UpdatePopupContents colours the button differently for
                    // each.
                    if (buildingConfig.Reqs.FitsAtLeastOne(localPlayer)) {
                        unlockButtonState = UnlockButtonState.LockedReqs;
                    } else {
                        unlockButtonState = UnlockButtonState.LockedReqsAll;
                    }
                }
            } else {
                // This branch is also reached when currentLevel exceeds maxLevel, and that case
                // then throws.
                unlockButtonState = UnlockButtonState.MaxLevel;
                if (maxLevel < currentLevel) {
                    throw new Exception("Building already [ff0000]GREATER than max level: " + currentLevel + "/" + maxLevel + "[-]\n");
                }
            }
        } else {
            // A maxLevel of zero or below throws. The exception propagates out of
            // UpdatePopupContents and both buy handlers, since they all call this method.
            throw new Exception("Alarmo!!! maxlevel for " + buildingKind + "==0! Pipec!");
        }
    }

    void SetConfigs()
    {
        name = buildingKind.ToString();
        maxLevel = BuildingsSetup.GetMaxLevel(buildingKind);
        currentLevel = localPlayer.GetBuildingUnlockedLevel(buildingKind);
        currentHeroLevel = localPlayer.CurrentHeroLevel;
        nextLevel = localPlayer.GetNextUpgradeLevel(buildingKind);

        // At max level nextLevel is above maxLevel, so upgradeCost and buildingLevelConfig keep
        // their previous values. The cast truncates the cost to an int.
        if (nextLevel <= maxLevel) {
            buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, nextLevel);
            upgradeCost = (int)buildingLevelConfig.ResearchUnlockCost;
        }
        // Level 0 means not unlocked yet, so there is no current-level config to load.
        if (currentLevel > 0) {
            buildingCurrentLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, currentLevel);
        }
        buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
    }

    /// <summary>
    /// Rebuilds the whole popup. It is called by SetBuildingKind, after each successful purchase
    /// and as the callback of the payment windows.
    /// </summary>
    internal void UpdatePopupContents()
    {
        GetButtonState();
        SetPopupDescription();
        if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare()) {
            HeaderIconObject.transform.SetEnabled(true);
            // The handler reads the currentLevel field when clicked, so it uses the latest
            // refresh. Above level 1 it shares an upgrade; otherwise it shares the unlock.
            UIEventListener.Get(HeaderIconObject.gameObject).onClick = delegate {
                if (currentLevel > 1) {
                    Session.IntegrationService.ShareUpgrade(buildingKind, currentLevel, false);
                } else {
                    Session.IntegrationService.ShareUnlock(buildingKind, false);
                }
                return;
            };
        } else {
            HeaderIconObject.transform.SetEnabled(false);
        }
        // Ruby price derived from the gold cost. The ruby button label and BuyForRubies both use
        // it.
        int goldCostInRubies = IntegrationService.GetGoldCostInRubies(upgradeCost);

        string name = Localization.Get(buildingKind.ToString());
        string buttonName = string.Format(Localization.Get("Upgrade"), upgradeCost);
        string buttonRubyName = string.Format(Localization.Get("UpgradeForRuby"), goldCostInRubies);
        // Red is the fallback for states the switch below does not list, such as None.
        SmallPopupButton.ButtonType goBtnColor = SmallPopupButton.ButtonType.Red;

        switch (unlockButtonState) {
            case UnlockButtonState.LockedReqsAll:
                goBtnColor = SmallPopupButton.ButtonType.Removed;
                break;
            case UnlockButtonState.LockedReqs:
                goBtnColor = SmallPopupButton.ButtonType.Red;
                // For LockedReqs the ruby and gold buttons stay red unless the ruby cost is 0, in
                // which case they are removed.
                if (goldCostInRubies == 0) {
                    goBtnColor = SmallPopupButton.ButtonType.Removed;
                }
                break;
            case UnlockButtonState.Unlock:
                goBtnColor = SmallPopupButton.ButtonType.Green;
                break;
            case UnlockButtonState.Upgrade:
                goBtnColor = SmallPopupButton.ButtonType.Green;
                break;
            case UnlockButtonState.MaxLevel:
                goBtnColor = SmallPopupButton.ButtonType.Removed;
                name = string.Format(Localization.Get("BuildingMaxLevel"), Localization.Get(buildingKind.ToString()), maxLevel);
                break;
            case UnlockButtonState.UpgradeNoMoney:
                goBtnColor = SmallPopupButton.ButtonType.Green;
                break;
            case UnlockButtonState.UnlockNoMoney:
                goBtnColor = SmallPopupButton.ButtonType.Green;
                break;
        }
        // The three switches work in layers: the first picks the colour, the second sets the title
        // for the upgrade states, and the third overrides the labels and title for the unlock
        // states. A maxLevel of int.MaxValue selects the title text that omits the max level.
        switch (unlockButtonState) {
            case UnlockButtonState.Upgrade:
            case UnlockButtonState.UpgradeNoMoney:
                if (maxLevel < int.MaxValue) {
                    name = string.Format(Localization.Get("UpgradeBuilding"), Localization.Get(buildingKind.ToString()), currentLevel, nextLevel, maxLevel);
                } else {
                    name = string.Format(Localization.Get("UpgradeBuildingEndless"), Localization.Get(buildingKind.ToString()), currentLevel, nextLevel);
                }
                break;
        }
        switch (unlockButtonState) {
            case UnlockButtonState.Unlock:
            case UnlockButtonState.UnlockNoMoney:
                buttonName = string.Format(Localization.Get("Unlock"), upgradeCost);
                buttonRubyName = string.Format(Localization.Get("UnlockForRuby"), goldCostInRubies);
                name = string.Format(Localization.Get("UnlockingBuilding"), Localization.Get(buildingKind.ToString()));
                break;
        }

        // Assigning onClick replaces any handler set by an earlier refresh, so repeated refreshes
        // do not stack purchases.
        UIEventListener.Get(buttonUpgradeRuby).onClick = BuyForRubies;
        UIEventListener.Get(buttonUpgrade).onClick = BuyForGold;

        // Each button must have a child named "ButtonLabel". Both buttons get the same colour,
        // goBtnColor.
        var labelRuby = buttonUpgradeRuby.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
        labelRuby.text = string.Format(buttonRubyName, goldCostInRubies);
        SmallPopupButton.SetButtonColor(goBtnColor, labelRuby, buttonUpgradeRuby.GetComponent<UISprite>(), buttonUpgradeRuby.transform);

        var labelGold = buttonUpgrade.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
        labelGold.text = buttonName;
        SmallPopupButton.SetButtonColor(goBtnColor, labelGold, buttonUpgrade.GetComponent<UISprite>(), buttonUpgrade.transform);

        // The body has two blocks: the building config summary for the player and the stats text
        // built by SetPopupDescription.
        SetContents(
            name,
            SdUtils.GetSpriteName(buildingKind, "icon90"),
            Localization.Get(buildingKind.ToString()),
            Localization.Get(buildingKind + "DescriptionMedium"),
            new[]{
                buildingConfig.ToPopup(localPlayer),
                popupDescr
            }
        );
    }

    void BuyForGold(GameObject go)
    {
        // Recomputes the state so the decision uses the player's current gold and levels, not
        // those from the last refresh.
        GetButtonState();
        bool haveNoMoney = false;
        switch (unlockButtonState) {
            case UnlockButtonState.UpgradeNoMoney:
            case UnlockButtonState.UnlockNoMoney:
                haveNoMoney = true;
                break;
        }
        if (haveNoMoney) {
            // With too little gold, the payment window receives the cost, a refresh callback and a
            // callback that retries this same purchase.
            GuiBase.OpenGoldPaymentWindow(
                upgradeCost,
                "YouNeedMoreGoldDescr2",
                UpdatePopupContents,
                () => BuyForGold(go)
            );
        } else {
            // States other than the no-money ones, such as LockedReqs or MaxLevel, also reach
            // UpgradeBuilding. If it returns false, the "CannotUpgrade" popup is shown.
            if (localPlayer.UpgradeBuilding(buildingRole)) {
                Session.SaveToServer(false, true);
                RunSuccessParticles(buttonUpgrade);
                // The refresh runs before currentLevel is checked, so the check sees the new
                // level. Level 1 means the building was just unlocked and gets the share popup;
                // higher levels update the dependent unlock buttons instead.
                UpdatePopupContents();
                if (currentLevel == 1) {
                    GuiBase.ShowShareBuildingPopup(buildingKind, currentLevel);
                } else {

                    DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(buildingKind), currentLevel);
                }
            } else {
                SmallPopup.CallSmallPopup(transform, Localization.Get("CannotUpgrade"),
                    SdUtils.GetSpriteName(buildingKind, "icon90"),
                    String.Empty,
                    string.Format(Localization.Get("CannotUpgradeBuilding"), Localization.Get(buildingKind.ToString())));
            }
        }
    }

    void BuyForRubies(GameObject go)
    {
        // Unlike BuyForGold, no state is inspected here. The purchase is attempted for the ruby
        // price, and on failure the generic payment window opens with a refresh callback.
        GetButtonState();
        int goldCostInRubies = IntegrationService.GetGoldCostInRubies(upgradeCost);
        if (localPlayer.UpgradeBuilding(buildingRole, goldCostInRubies)) {
            Session.SaveToServer(false, true);
            RunSuccessParticles(buttonUpgradeRuby);
            UpdatePopupContents();
            if (currentLevel == 1) {
                GuiBase.ShowShareBuildingPopup(buildingKind, currentLevel);
            } else {
                DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(buildingKind), currentLevel);
            }
        } else {
            GuiBase.OpenPaymentWindow(UpdatePopupContents);
        }
    }

    /// <summary>
    /// Builds the stats text stored in popupDescr. Each row uses its Key as a format string for its
    /// Value. When both levels exist, rows are paired by index, so both lists must list the stats
    /// in the same order.
    /// </summary>
    void SetPopupDescription()
    {
        var sb = new StringBuilder(1024);
        List<KeyValuePair<string, string>> currentLevelStats = null;
        if (currentLevel > 0) {
            currentLevelStats = buildingCurrentLevelConfig.ToPopup();
            currentLevelStats.AddRange(buildingCurrentLevelConfig.UnitLevelConfig.ToPopupList());
        }

        List<KeyValuePair<string, string>> nextLevelStats = null;
        if (nextLevel <= maxLevel) {
            nextLevelStats = buildingLevelConfig.ToPopup();
            nextLevelStats.AddRange(buildingLevelConfig.UnitLevelConfig.ToPopupList());
        }

        // The row count comes from the current-level stats when the building is unlocked,
        // otherwise from the next-level stats.
        var cycles = currentLevelStats != null ? currentLevelStats.Count : nextLevelStats.Count;
        for (int i = 0; i < cycles; i++) {
            if (currentLevelStats == null) {
                var newLevelStat = nextLevelStats[i];
                sb.Append(string.Format(newLevelStat.Key, newLevelStat.Value)).Append("\n");
            } else if (nextLevelStats == null) {
                var currentLevelStat = currentLevelStats[i];
                sb.Append(string.Format(currentLevelStat.Key, currentLevelStat.Value)).Append("\n");
            } else {
                var currentLevelStat = currentLevelStats[i];
                var newLevelStat = nextLevelStats[i];
                float oldValue;
                float newValue;
                string descrString = string.Empty;
                // For two numbers, the difference is shown next to the new value. For example,
                // "1.5" to "2" gives inc 0.5 and appends the yellow "2" and the green "(+0.5)".
                // Equal numbers append nothing. Non-numeric values show only the new value, and
                // only when the text differs.
                if (float.TryParse(currentLevelStat.Value, out oldValue) && float.TryParse(newLevelStat.Value, out newValue)) {
                    // Rounding to 3 places through decimal keeps float noise out of the shown
                    // difference; for example, a difference of 0.30000001 prints as 0.3.
                    float inc = (float)Math.Round((decimal)(newValue - oldValue), 3);
                    if (inc > 0f) {
                        descrString = " [right] [ffff00]" + newLevelStat.Value + "[-] [008800](+" + inc + ")[-]";
                    } else if (inc < 0f) {
                        descrString = " [right] [ffff00]" + newLevelStat.Value + "[-] [008800](" + inc + ")[-]";
                    }
                } else if (currentLevelStat.Value != newLevelStat.Value) {
                    descrString = " [right] [ffff00]" + newLevelStat.Value + "[-]";
                }

                sb.Append(string.Format(currentLevelStat.Key, currentLevelStat.Value)).Append(descrString).Append("\n");
            }
        }
        sb.AppendLine();

        // Each spell of the building gets its own section: a yellow localized spell name, then
        // rows built with the same comparison as above, then a blank line.
        foreach (SpellConfig spellConfig in buildingConfig.SpellConfig) {
            var spellKind = spellConfig.SpellKind;
            SpellPrefabConfig spellPrefabConfig = PrefabLibrary.GetSpellPrefabConfig(spellKind, true);
            if (spellPrefabConfig != null) {
                Spell spell = spellPrefabConfig.GetComponent<Spell>();
                SpellLevelConfig currentLevelSpellConfig = null;
                if (currentLevel > 0) {
                    currentLevelSpellConfig = spellConfig.MakeLevel(currentLevel);
                }

                SpellLevelConfig nextLevelSpellConfig = null;
                if (nextLevel <= maxLevel) {
                    nextLevelSpellConfig = spellConfig.MakeLevel(nextLevel);
                }
                List<KeyValuePair<string, string>> currentPopData = null;
                List<KeyValuePair<string, string>> newPopData = null;
                if (currentLevelSpellConfig != null) {
                    currentPopData = spell.ToPopup(currentLevelSpellConfig, spellKind);
                }
                if (nextLevelSpellConfig != null) {
                    newPopData = spell.ToPopup(nextLevelSpellConfig, spellKind);
                }
                int cyclesBack = currentPopData != null ? currentPopData.Count : newPopData.Count; 
                // A spell with no rows is skipped entirely, including its trailing blank line.
                if (cyclesBack == 0) {
                    continue;
                }
                sb.Append("[ffff00]").Append(Localization.Get(spellKind.ToString())).Append("[-]\n");
                for (int i = 0; i < cyclesBack; i++) {
                    if (currentPopData == null) {
                        var newLevelStat = newPopData[i];
                        sb.Append(string.Format(newLevelStat.Key, newLevelStat.Value)).Append("\n");
                    } else if (newPopData == null) {
                        var currentLevelStat = currentPopData[i];
                        sb.Append(string.Format(currentLevelStat.Key, currentLevelStat.Value)).Append("\n");
                    } else {

                        var currentLevelStat = currentPopData[i];
                        var newLevelStat = newPopData[i];
                        float oldValue;
                        float newValue;
                        string descrString = string.Empty;
                        if (float.TryParse(currentLevelStat.Value, out oldValue)
                            && float.TryParse(newLevelStat.Value, out newValue)) {
                            float inc = (float)Math.Round((decimal)(newValue - oldValue), 3);
                            if (inc > 0f) {
                                descrString = " [right] [ffff00]" + newLevelStat.Value + "[-] [008800](+" + inc + ")[-]";
                            } else if (inc < 0f) {
                                descrString = " [right] [ffff00]" + newLevelStat.Value + "[-] [008800](" + inc + ")[-]";
                            }
                        } else if (currentLevelStat.Value != newLevelStat.Value) {
                            descrString = " [right] [ffff00]" + newLevelStat.Value + "[-]";
                        }

                        sb.Append(string.Format(currentLevelStat.Key, currentLevelStat.Value)).Append(descrString).Append("\n");
                    }
                }
            } else {
                Debug.LogWarning("spellPrefabConfig for spell " + spellKind + " found!");
            }
            sb.Append("\n");
        }

        // UpdatePopupContents calls this method before SetContents, which passes the text on as
        // the second body block.
        popupDescr = sb.ToString();
    }
}
