/*
 * Shows one spell's popup: it reads the player's current, next and maximum level and the upgrade
 * cost, turns them into a button state, and draws the matching buttons, text and a stat comparison
 * between levels. UpdatePopupContents is the entry point. It calls GetButtonState, which first
 * refreshes all level and config fields through SetConfigs, and then SetPopupDescription, so those
 * fields are recomputed before anything is drawn. The gold and ruby click handlers recompute the
 * state before acting, and after a successful purchase they save and redraw. SetSpellKind switches
 * the popup to another spell and redraws it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SmallSpellPopup : DefaultSmallPopup
{
    /// <summary>
    /// The spell this popup describes; every level, cost and config lookup below is keyed on it.
    /// </summary>
    internal SpellKind spellKind;
    private SpellConfig spellConfig;
    private SpellLevelConfig spellLevelConfig;
    /// <summary>
    /// Stat config for the player's current level; SetPopupDescription assigns it only when the
    /// current level is above zero.
    /// </summary>
    private SpellLevelConfig spellCurrentLevelConfig;
    private SpellPrefabConfig spellPrefabConfig;
    private Spell spell;

    /// <summary>
    /// Once the opening animation ends, the requirements mark what the local player still lacks;
    /// this waits until SetConfigs has loaded a config.
    /// </summary>
    protected override void AfterStartAnimation()
    {
        if (spellConfig != null)
        {
            spellConfig.Reqs.PopupLacking(localPlayer);
        }
    }

    internal void SetSpellKind(SpellKind kind)
    {
        spellKind = kind;
        UpdatePopupContents();
    }

    /// <summary>
    /// Checks run in priority order: max level beats requirements, and requirements beat gold. For
    /// example, level 3 of max 3 yields MaxLevel even if requirements fail. When gold is short,
    /// IsUnlocked picks the upgrade or unlock variant.
    /// </summary>
    private void GetButtonState()
    {
        SetConfigs();
        if ((spellConfig == null) || (localPlayer == null))
        {
            unlockButtonState = UnlockButtonState.None;
            Debug.LogError("buildingConfig or LocalPlayer == null");
        }
        else if (maxLevel <= 0)
        {
            // A spell with no configured levels aborts with an exception instead of getting a
            // state.
            throw new Exception("Alarmo!!! maxlevel for " + spellKind + "==0! Pipec!");
        }
        else if (currentLevel >= maxLevel)
        {
            unlockButtonState = UnlockButtonState.MaxLevel;
            if (maxLevel < currentLevel)
            {
                throw new Exception("Spell already [ff0000]GREATER than max level: " + currentLevel + "/" + maxLevel + "[-]\n");
            }
        }
        else if (!spellConfig.Reqs.Fits(localPlayer))
        {
            // LockedReqs means some requirements are met; LockedReqsAll means none are.
            unlockButtonState = spellConfig.Reqs.FitsAtLeastOne(localPlayer) ? UnlockButtonState.LockedReqs : UnlockButtonState.LockedReqsAll;
        }
        else if (!localPlayer.EnoughGold(upgradeCost))
        {
            unlockButtonState = localPlayer.IsUnlocked(spellKind) ? UnlockButtonState.UpgradeNoMoney : UnlockButtonState.UnlockNoMoney;
        }
        else
        {
            unlockButtonState = localPlayer.IsUnlocked(spellKind) ? UnlockButtonState.Upgrade : UnlockButtonState.Unlock;
        }
    }

    private void SetConfigs()
    {
        // A spell missing from HeroSpellLevel counts as level 0, meaning not yet unlocked.
        currentLevel = localPlayer.HeroSpellLevel.ContainsKey(spellKind) ? localPlayer.HeroSpellLevel[spellKind].GetValue() : 0;
        currentHeroLevel = localPlayer.CurrentHeroLevel;
        nextLevel = localPlayer.GetNextUpgradeLevel(spellKind);
        maxLevel = SpellsSetup.GetMaxLevel(spellKind);
        // Endless mode lifts the cap to int.MaxValue, so MaxLevel is effectively unreachable and
        // the text switches to the endless variant.
        if (localPlayer.IsEndlessUnlocked())
        {
            maxLevel = int.MaxValue;
        }
        // A cost of -1 marks that no further level exists.
        upgradeCost = nextLevel <= maxLevel ? localPlayer.GetNextSpellUpgradeCost(spellKind, 0) : -1;
        spellConfig = SpellsSetup.GetSpellConfig(spellKind);
        spellPrefabConfig = PrefabLibrary.GetSpellPrefabConfig(spellKind);
        if (spellPrefabConfig != null)
        {
            // The Spell component later produces the per-level stat rows in SetPopupDescription.
            spell = spellPrefabConfig.GetComponent<Spell>();
        }
        else
        {
            Debug.LogWarning("spellPrefabConfig for spell " + spellKind + " found!");
        }
    }

    internal void UpdatePopupContents()
    {
        GetButtonState();
        SetPopupDescription();

        // The header icon appears only when sharing is available. A click shares an upgrade when
        // the level is above 1 and an unlock otherwise.
        if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
        {
            UIUtils.SetEnabled(HeaderIconObject.transform, true);
            UIEventListener.Get(HeaderIconObject.gameObject).onClick = a =>
            {
                if (currentLevel > 1)
                {
                    Session.IntegrationService.ShareUpgrade(spellKind, currentLevel, false);
                }
                else
                {
                    Session.IntegrationService.ShareUnlock(spellKind, false);
                }
            };
        }
        else
        {
            UIUtils.SetEnabled(HeaderIconObject.transform, false);
        }

        // The ruby price is derived from the gold cost. In the LockedReqs state, a ruby price of 0
        // removes the button.
        var rubiesCost = IntegrationService.GetGoldCostInRubies(upgradeCost);
        string descr = Localization.Get(spellKind.ToString());
        string btnTextGold = string.Format(Localization.Get("Upgrade"), upgradeCost);
        string btnTextRubies = string.Format(Localization.Get("UpgradeForRuby"), rubiesCost);
        // Red is the fallback, so a state the switch does not list, such as None, keeps a red
        // button.
        SmallPopupButton.ButtonType btnType = SmallPopupButton.ButtonType.Red;
        switch (unlockButtonState)
        {
            case UnlockButtonState.LockedReqsAll:
                btnType = SmallPopupButton.ButtonType.Removed;
                break;
            case UnlockButtonState.LockedReqs:
                btnType = SmallPopupButton.ButtonType.Red;
                if (rubiesCost == 0)
                {
                    btnType = SmallPopupButton.ButtonType.Removed;
                }
                break;
            case UnlockButtonState.Unlock:
                btnType = SmallPopupButton.ButtonType.Green;
                break;
            case UnlockButtonState.Upgrade:
                btnType = SmallPopupButton.ButtonType.Green;
                break;
            case UnlockButtonState.MaxLevel:
                btnType = SmallPopupButton.ButtonType.Removed;
                descr = string.Format(Localization.Get("SpellMaxLevel"), Localization.Get(spellKind.ToString()), maxLevel);
                break;
            case UnlockButtonState.UpgradeNoMoney:
                btnType = SmallPopupButton.ButtonType.Green;
                break;
            case UnlockButtonState.UnlockNoMoney:
                btnType = SmallPopupButton.ButtonType.Green;
                break;
        }
        // Upgrade text shows current, next and max levels. The endless variant leaves out the max,
        // because int.MaxValue marks endless mode.
        if (unlockButtonState == UnlockButtonState.Upgrade || unlockButtonState == UnlockButtonState.UpgradeNoMoney)
        {
            if (maxLevel < int.MaxValue)
            {
                descr = string.Format(Localization.Get("UpgradeSpell"), Localization.Get(spellKind.ToString()), currentLevel, nextLevel, maxLevel);
            }
            else
            {
                descr = string.Format(Localization.Get("UpgradeSpellEndless"), Localization.Get(spellKind.ToString()), currentLevel, nextLevel);
            }
        }
        // Unlock states replace both button labels and the description with unlock wording.
        if (unlockButtonState == UnlockButtonState.Unlock || unlockButtonState == UnlockButtonState.UnlockNoMoney)
        {
            btnTextGold = string.Format(Localization.Get("Unlock"), upgradeCost);
            btnTextRubies = string.Format(Localization.Get("UnlockForRuby"), rubiesCost);
            descr = string.Format(Localization.Get("UnlockingSpell"), Localization.Get(spellKind.ToString()));
        }
        // Assigning onClick replaces any earlier handler, so repeated refreshes do not stack
        // purchase handlers.
        UIEventListener.Get(buttonUpgradeRuby).onClick = BuyForRubies;
        UIEventListener.Get(buttonUpgrade).onClick = BuyForGold;
        var rubyLabel = buttonUpgradeRuby.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
        rubyLabel.text = string.Format(btnTextRubies, rubiesCost);
        SmallPopupButton.SetButtonColor(btnType, rubyLabel, buttonUpgradeRuby.GetComponent<UISprite>(), buttonUpgradeRuby.transform);
        var goldLabel = buttonUpgrade.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
        goldLabel.text = btnTextGold;
        SmallPopupButton.SetButtonColor(btnType, goldLabel, buttonUpgrade.GetComponent<UISprite>(), buttonUpgrade.transform);

        // Passes the header, icon, name, long description, requirement text from the config and
        // the stat block built by SetPopupDescription.
        SetContents(descr, SdUtils.GetSpriteName(spellKind, "icon90"), Localization.Get(spellKind.ToString()), Localization.Get(spellKind + "_Desc"), spellConfig.ToPopup(localPlayer), popupDescr);
    }

    /// <summary>
    /// Recomputes the state first, so the gold check uses the player's latest balance instead of
    /// the values from when the popup was drawn.
    /// </summary>
    private void BuyForGold(GameObject go)
    {
        GetButtonState();
        bool showGold = false;
        switch (unlockButtonState)
        {
            case UnlockButtonState.UpgradeNoMoney:
            case UnlockButtonState.UnlockNoMoney:
                showGold = true;
                break;
            default:
                showGold = false;
                break;
        }
        if (showGold)
        {
            // When gold is short, opens the gold payment window with a refresh callback and a
            // retry that calls this handler again, then stops without upgrading.
            GuiBase.OpenGoldPaymentWindow(upgradeCost, "YouNeedMoreGoldDescr2", UpdatePopupContents, () => BuyForGold(go));
            return;
        }
        // Passes zero as the ruby price, so this upgrade is paid in gold only.
        var isUpgraded = localPlayer.UpgradeSpell(spellKind, 0);
        if (isUpgraded)
        {
            Session.SaveToServer(false, true, false);
            RunSuccessParticles(buttonUpgrade);
            UpdatePopupContents();
            // UpdatePopupContents has already reloaded currentLevel, so a value of 1 means the
            // spell was just unlocked and the share popup is offered. Higher levels update
            // dependent unlock buttons instead. Moving this check before the refresh would compare
            // the old level.
            if (currentLevel == 1)
            {
                GuiBase.ShowShareSpellPopup(spellKind, currentLevel);
            }
            else
            {
                DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(spellKind), currentLevel);
            }
        }
        else
        {
            SmallPopup.CallSmallPopup(transform, Localization.Get("CannotUpgrade"), SdUtils.GetSpriteName(spellKind, "icon90"), "", string.Format(Localization.Get("CannotUpgradeSpell"), Localization.Get(spellKind.ToString())), null, null);
        }
    }

    /// <summary>
    /// Unlike the gold path, this does not branch on the button state. The ruby price is derived
    /// from the freshly computed gold cost.
    /// </summary>
    private void BuyForRubies(GameObject go)
    {
        GetButtonState();
        var price = IntegrationService.GetGoldCostInRubies(upgradeCost);
        var isUpgraded = localPlayer.UpgradeSpell(spellKind, price);
        if (isUpgraded)
        {
            Session.SaveToServer(false, true, false);
            RunSuccessParticles(buttonUpgradeRuby);
            UpdatePopupContents();
            if (currentLevel == 1)
            {
                GuiBase.ShowShareSpellPopup(spellKind, currentLevel);
            }
            else
            {
                DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(spellKind), currentLevel);
            }
        }
        else
        {
            // Any failed ruby purchase opens the general payment window, which refreshes this
            // popup through the callback.
            GuiBase.OpenPaymentWindow(UpdatePopupContents);
        }
    }

    /// <summary>
    /// Rebuilds popupDescr from scratch, one line per stat row, comparing the current level with
    /// the next one when both are available.
    /// </summary>
    private void SetPopupDescription()
    {
        popupDescr = string.Empty;
        if (currentLevel > 0)
        {
            spellCurrentLevelConfig = SpellsSetup.GetSpellLevelConfig(spellKind, localPlayer.HeroMonster, currentLevel, localPlayer.CurrentHeroLevel);
        }
        // Both branches load the next level's config; only the cost differs, with -1 once the cap
        // is passed.
        if (nextLevel <= maxLevel)
        {
            spellLevelConfig = SpellsSetup.GetSpellLevelConfig(spellKind, localPlayer.HeroMonster, nextLevel, localPlayer.CurrentHeroLevel);
            upgradeCost = localPlayer.GetNextSpellUpgradeCost(spellKind, 0);
        }
        else
        {
            spellLevelConfig = SpellsSetup.GetSpellLevelConfig(spellKind, localPlayer.HeroMonster, nextLevel, localPlayer.CurrentHeroLevel);
            upgradeCost = -1;
        }
        if (spell != null)
        {
            List<KeyValuePair<string, string>> currentLevelDescr = null;
            List<KeyValuePair<string, string>> nextLevelDescr = null;
            if (spellCurrentLevelConfig != null)
            {
                currentLevelDescr = spell.ToPopup(spellCurrentLevelConfig, spellKind);
            }
            if (spellLevelConfig != null)
            {
                nextLevelDescr = spell.ToPopup(spellLevelConfig, spellKind);
            }
            // The row count comes from the current-level list when there is one, otherwise from
            // the next-level list. Rows are paired by index across the two lists.
            int itemsToProcess = currentLevelDescr != null ? currentLevelDescr.Count : nextLevelDescr.Count;
            for (int i = 0; i < itemsToProcess; i++)
            {
                if (currentLevelDescr == null)
                {
                    var row2 = nextLevelDescr[i];
                    popupDescr += string.Format(row2.Key, row2.Value) + "\n";
                }
                else if (nextLevelDescr == null)
                {
                    var row = currentLevelDescr[i];
                    popupDescr += string.Format(row.Key, row.Value) + "\n";
                }
                else
                {
                    var row = currentLevelDescr[i];
                    var nextLevelRow = nextLevelDescr[i];
                    float numCurrent;
                    float numNext;
                    string diff = string.Empty;
                    // The diff is shown only when both values parse as numbers. Otherwise a
                    // changed text value is shown plainly, and equal values add no suffix.
                    if (Single.TryParse(row.Value, out numCurrent) && Single.TryParse(nextLevelRow.Value, out numNext))
                    {
                        // The difference is rounded to three decimals through decimal. For
                        // example, current "1.5" and next "2" give "2" in yellow followed by
                        // "(+0.5)" in green, and a zero difference adds nothing.
                        var diffValue = (float)Math.Round((decimal)(numNext - numCurrent), 3);
                        if (diffValue > 0)
                        {
                            diff = " [right] [ffff00]" + nextLevelRow.Value + "[-] [008800](+" + diffValue + ")[-]";
                        }
                        else
                        {
                            if (diffValue < 0)
                            {
                                diff = " [right] [ffff00]" + nextLevelRow.Value + "[-] [008800](" + diffValue + ")[-]";
                            }
                        }
                    }
                    else if (row.Value != nextLevelRow.Value)
                    {
                        diff = " [right] [ffff00]" + nextLevelRow.Value + "[-]";
                    }
                    // Each row's Key is a format string that takes the current value; the
                    // next-level suffix goes after it.
                    popupDescr += string.Format(row.Key, row.Value) + string.Empty + diff + "\n";
                }
            }
        }
    }
}
