/*
 * Shows a grid of item buttons for one event such as unlocks, upgrades, losses or found artifacts.
 * A caller fills the building, unit, spell and artifact collections and calls SetType, which picks
 * the header and close labels and may share or offer a share button. When AfterStartAnimation runs
 * it creates buttons from the collections that match the type, and SortButtons sizes the window
 * and tweens each button into a grid of up to seven per row. Each button opens a detail popup for
 * its item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewItemsPopup : IngamePopup
{
    public NewItemKind newItemPrefab;

    public UILabel CloseButtonLabel;
    public GameObject ButtonPanel;
    public UILabel HeaderName1;
    public GameObject shareButton;

    /// <summary>
    /// Every AddButton appends here and SortButtons lays buttons out in this order; nothing here
    /// clears it, so repeated adds accumulate.
    /// </summary>
    internal List<NewItemKind> allButtons = new List<NewItemKind>();
    internal List<Artifact> artifactList = new List<Artifact>();
    /// <summary>
    /// Dictionary values are levels: they become the button's level and the level passed to
    /// ShareUpgrade.
    /// </summary>
    internal Dictionary<BuildingKind, int> buildingList = new Dictionary<BuildingKind, int>();
    internal Dictionary<MonsterKind, int> unitList = new Dictionary<MonsterKind, int>();
    internal Dictionary<SpellKind, int> spellList = new Dictionary<SpellKind, int>();
    /// <summary>
    /// Set by SetType; decides which collections get buttons and which get shared.
    /// </summary>
    internal PopupEventType popupEventType;

    /// <summary>
    /// Only creates buttons; their movement and fade-in come later from SortButtons. A null
    /// collection adds nothing.
    /// </summary>
    public void StartBuildingsAnimation()
    {
        if (buildingList != null)
        {
            foreach (var item in buildingList)
            {
                AddButton(item.Key, item.Value);
            }
        }
    }

    public void StartUnitsAnimation()
    {
        if (unitList != null)
        {
            foreach (var item in unitList)
            {
                AddButton(item.Key, item.Value);
            }
        }
    }

    public void StartSpellsAnimation()
    {
        if (spellList != null)
        {
            foreach (var item in spellList)
            {
                AddButton(item.Key, item.Value);
            }
        }
    }

    public void StartArtifactAnimation()
    {
        if (artifactList != null)
        {
            foreach (Artifact artifact in artifactList)
            {
                // The artifact's Level is cast to int for SetLevel.
                AddButton(artifact, (int)artifact.Level);
            }
        }
    }

    protected override void AfterStartAnimation()
    {
        // Types not listed add no buttons, yet SortButtons still runs and sizes the empty window
        // to its minimum.
        switch (popupEventType)
        {
            case PopupEventType.NewUnitsAvailableForUnlock:
            case PopupEventType.NewUnitsUnlocked:
            case PopupEventType.UpgradedUnits:
            case PopupEventType.UnitsKilled:
            case PopupEventType.UnitsLost:
                StartUnitsAnimation();
                break;
            case PopupEventType.NewSpellsAvailableForUnlock:
            case PopupEventType.NewSpellsUnlocked:
            case PopupEventType.UpgradedSpells:
                StartSpellsAnimation();
                break;
            case PopupEventType.NewBuildingsAvailableForUnlock:
            case PopupEventType.NewBuildingsUnlocked:
            case PopupEventType.UpgradedBuildings:
            case PopupEventType.BuildingsKilled:
            case PopupEventType.BuildingsLost:
                StartBuildingsAnimation();
                break;
            case PopupEventType.NewArtifactsFound:
            case PopupEventType.BrokenArtifacts:
                StartArtifactAnimation();
                break;
            // Both requirement types show all four collections in the order units, spells,
            // buildings, artifacts, which is also the grid order.
            case PopupEventType.MissingAny:
                StartUnitsAnimation();
                StartSpellsAnimation();
                StartBuildingsAnimation();
                StartArtifactAnimation();
                break;
            case PopupEventType.MissingAll:
                StartUnitsAnimation();
                StartSpellsAnimation();
                StartBuildingsAnimation();
                StartArtifactAnimation();
                break;
        }
        SortButtons();
    }

    internal void AddButton(BuildingKind buildingKind, int level)
    {
        // The prefab instance is parented to ButtonPanel and given the popup's depth before its
        // fields are set.
        var newItemKind = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
        ApplyDepth(newItemKind.transform);
        newItemKind.SetLevel(level);
        newItemKind.SetSprite(SdUtils.GetSpriteName(buildingKind, "icon90"));
        // The title is the raw enum name, and the timeout panel is hidden for non-artifact items.
        newItemKind.SetTitle(buildingKind.ToString());
        newItemKind.DisableTimeoutPanel();
        // The lambda captures buildingKind, so each button opens the popup for its own building
        // and the session player.
        newItemKind.SetAction(() => GuiBase.ShowSmallBuildingPopup(buildingKind, Session.sessionPlayer));
        allButtons.Add(newItemKind);
    }

    /// <summary>
    /// Same steps as the building overload, opening the small unit popup instead.
    /// </summary>
    internal void AddButton(MonsterKind monsterKind, int level)
    {
        var newItemKind = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
        ApplyDepth(newItemKind.transform);
        newItemKind.SetLevel(level);
        newItemKind.SetSprite(SdUtils.GetSpriteName(monsterKind, "icon90"));
        newItemKind.SetTitle(monsterKind.ToString());
        newItemKind.DisableTimeoutPanel();
        newItemKind.SetAction(() => GuiBase.ShowSmallUnitPopup(monsterKind, Session.sessionPlayer));
        allButtons.Add(newItemKind);
    }

    /// <summary>
    /// Same steps again, with the click opening the small spell popup.
    /// </summary>
    internal void AddButton(SpellKind spellKind, int level)
    {
        var newItemKind = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
        ApplyDepth(newItemKind.transform);
        newItemKind.SetLevel(level);
        newItemKind.SetSprite(SdUtils.GetSpriteName(spellKind, "icon90"));
        newItemKind.SetTitle(spellKind.ToString());
        newItemKind.DisableTimeoutPanel();
        newItemKind.SetAction(() => GuiBase.ShowSmallSpellPopup(spellKind, Session.sessionPlayer));
        allButtons.Add(newItemKind);
    }

    /// <summary>
    /// Unlike the other overloads, sprite and title both come from ArtifactKind's name, and the
    /// timeout panel is enabled for this artifact before it is rechecked.
    /// </summary>
    internal void AddButton(Artifact artifact, int level)
    {
        var newItemKind = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
        ApplyDepth(newItemKind.transform);
        newItemKind.SetLevel(level);
        newItemKind.SetSprite(artifact.ArtifactKind.ToString());
        newItemKind.SetTitle(artifact.ArtifactKind.ToString());
        newItemKind.EnableTimeoutPanel(artifact);
        newItemKind.SetArtifact(artifact);
        newItemKind.RecheckArtifact();
        newItemKind.SetAction(() => GuiBase.ShowArtifactMenuPopup(artifact));
        allButtons.Add(newItemKind);
    }

    protected void SortButtons()
    {
        // At most seven buttons per row; width is the fullest row's count and height the number of
        // rows. For 9 buttons width is 7 and height is (8 / 7) + 1 = 2; with none, -1 / 7
        // truncates to 0, so height is 1 and the loop below does nothing.
        var numOfButtons = allButtons.Count;
        var width = Math.Min(7, numOfButtons);
        var height = ((numOfButtons - 1)/7) + 1;
        const int buttonWidth = 120;
        const int buttonHeight = 140;
        // Sizes never go below 511 by 330. For 9 buttons: 7 * 120 - 10 + 75 = 905 wide and 2 * 140
        // - 30 + 220 = 470 high; for 2 buttons the formulas give 305 and 330, so the size is 511
        // by 330.
        var panelSizeX = Math.Max(511, (width * buttonWidth - 10) + 75);
		var panelSizeY = Math.Max(330, (height * buttonHeight - 30) + 220);
        var window = ButtonPanel.GetComponent<UISprite>();
        // Both tweens resize ButtonPanel's own sprite over 0.3 seconds.
        TweenWidth.Begin(window, 0.3f, panelSizeX);
		TweenHeight.Begin(window, 0.3f, panelSizeY);
        var allButtonsNo = 0;
        foreach (var item in allButtons)
        {
            var x = allButtonsNo % 7;
            var y = allButtonsNo / 7;
            var w = width;

            // The last row is centered on its own count: 9 buttons leave 9 % 7 = 2 there, while 14
            // gives 0, meaning a full row of 7.
            if (height - 1 == y)
            {
                w = numOfButtons % 7;
                if (w == 0) w = 7;
            }
            // x centers each row on zero and shifts left 5 when width is odd; y centers the rows
            // and drops by 24. For 9 buttons, index 0 lands at (-365, 46) and index 7 at (-65,
            // -94).
            SetButtonPosition(item.transform, new Vector2((x - (w - 1) / 2f) * buttonWidth - 5 * (width % 2), -((y - (height - 1) / 2f) * buttonHeight) - 24) );
            allButtonsNo++;
        }
    }

    /// <summary>
    /// Adds the button's child UIPanel to the inherited panels list, then either places the button
    /// at once or, by default, slides it from (x, 0) to its spot while fading that panel in from 0
    /// to 1 over 0.3 seconds.
    /// </summary>
    protected void SetButtonPosition(Transform button, Vector2 position, bool instant = false)
    {
        panels.Add(button.GetComponentInChildren<UIPanel>());
        if (instant)
        {
            button.localPosition = position;
        } else {
            TweenPosition.Begin(button.gameObject, 0.3f, position).from = new Vector2(position.x, 0);
            TweenAlpha.Begin(button.GetComponentInChildren<UIPanel>().gameObject, 0.3f, 1).from = 0;
        }
    }

    public void SetType(PopupEventType newPopupEventType)
    {
        // Call after filling the collections: with auto-share on, ShareAction reads them right
        // here.
        popupEventType = newPopupEventType;
        // Broken artifact and requirement types get a plain Close label; every other type gets
        // GetStuff.
        switch (popupEventType)
        {
            case PopupEventType.BrokenArtifacts:
            case PopupEventType.MissingAny:
            case PopupEventType.MissingAll:
                CloseButtonLabel.Localize("Close");
                break;
            default:
                CloseButtonLabel.Localize("GetStuff");
                break;
        }

        // Any type without a case leaves the header text unchanged.
        switch (popupEventType)
        {
            case PopupEventType.NewUnitsAvailableForUnlock:
                HeaderName1.Localize("NewUnitsAvailableToUnlock1");
                break;
            case PopupEventType.NewSpellsAvailableForUnlock:
                HeaderName1.Localize("NewSpellsAvailableToUnlock1");
                break;
            case PopupEventType.NewBuildingsAvailableForUnlock:
                HeaderName1.Localize("NewBuildingsAvailableToUnlock1");
                break;
            case PopupEventType.NewUnitsUnlocked:
                HeaderName1.Localize("NewUnitsAvailable1");
                break;
            case PopupEventType.NewSpellsUnlocked:
                HeaderName1.Localize("NewSpellsAvailable1");
                break;
            case PopupEventType.NewBuildingsUnlocked:
                HeaderName1.Localize("NewBuildingsAvailable1");
                break;
            case PopupEventType.UpgradedUnits:
                HeaderName1.Localize("NewUnitsUpgradesAvailable1");
                break;
            case PopupEventType.UpgradedSpells:
                HeaderName1.Localize("NewSpellsUpgradesAvailable1");
                break;
            case PopupEventType.UpgradedBuildings:
                HeaderName1.Localize("NewBuildingsUpgradesAvailable1");
                break;
            case PopupEventType.NewArtifactsFound:
                HeaderName1.Localize("NewArtifactsAvailable1");
                break;
            case PopupEventType.BrokenArtifacts:
                HeaderName1.Localize("BrokenArtifactsAvailable1");
                break;
            case PopupEventType.MissingAny:
                HeaderName1.Localize("RequirementsAny");
                break;
            case PopupEventType.MissingAll:
                HeaderName1.Localize("RequirementsAll");
                break;
            case PopupEventType.UnitsLost:
                HeaderName1.Localize("StatisticsUnitsTabUnits");
                break;
            case PopupEventType.UnitsKilled:
                HeaderName1.Localize("StatisticsUnitsTabUnitsEnemy");
                break;
            case PopupEventType.BuildingsLost:
                HeaderName1.Localize("StatisticsUnitsTabBuildings");
                break;
            case PopupEventType.BuildingsKilled:
                HeaderName1.Localize("StatisticsUnitsTabBuildingsEnemy");
                break;
        }
        // Only unlock, upgrade and found-artifact types can share; available-for-unlock, loss,
        // kill, broken and requirement types never do.
        if(
            popupEventType == PopupEventType.UpgradedBuildings ||
            popupEventType == PopupEventType.UpgradedUnits ||
            popupEventType == PopupEventType.UpgradedSpells ||
            popupEventType == PopupEventType.NewBuildingsUnlocked ||
            popupEventType == PopupEventType.NewUnitsUnlocked ||
            popupEventType == PopupEventType.NewSpellsUnlocked ||
            popupEventType == PopupEventType.NewArtifactsFound
          )
        {
            if (Session.IntegrationServiceExists())
            {
                // Auto-share and the share button are independent: both can apply, so an
                // auto-shared event can be shared again by hand.
                if (Session.IntegrationService.AutoShare())
                {
                    ShareAction(true);
                }
                if (Session.IntegrationService.CanShare())
                {
                    // The share button replaces the close button; clicking it shares manually and
                    // then closes.
                    NGUITools.SetActive(CloseButton.gameObject, false);
                    NGUITools.SetActive(shareButton, true);
                    UIUtils.SetEnabled(shareButton.transform, true);
                    UIEventListener.Get(shareButton.gameObject).onClick = go =>
                    {
                        ShareAction(false);
                        Close();
                    };
                }
            }
        }
    }

    /// <summary>
    /// Upgrades share each key with its level, unlocks share only the key, and found artifacts
    /// share each artifact; other types share nothing. The automatic flag is passed through
    /// unchanged.
    /// </summary>
    private void ShareAction(bool automatic)
    {
        switch(popupEventType)
        {
            case PopupEventType.UpgradedBuildings:
                if(buildingList != null)
                {
                    foreach(var item in buildingList)
                    {
                        Session.IntegrationService.ShareUpgrade(item.Key, item.Value, automatic);
                    } 
                }
                break;
            case PopupEventType.UpgradedUnits:
                if (unitList != null)
                {
                    foreach (var item in unitList)
                    {
                        Session.IntegrationService.ShareUpgrade(item.Key, item.Value, automatic);
                    }
                }
                break;
            case PopupEventType.UpgradedSpells:
                if (spellList != null)
                {
                    foreach (var item in spellList)
                    {
                        Session.IntegrationService.ShareUpgrade(item.Key, item.Value, automatic);
                    }
                }
                break;
            case PopupEventType.NewBuildingsUnlocked:
                if(buildingList != null)
                {
                    foreach (var item in buildingList)
                    {
                        Session.IntegrationService.ShareUnlock(item.Key, automatic);
                    }
                }
                break;
            case PopupEventType.NewUnitsUnlocked:
                if (unitList != null)
                {
                    foreach (var item in unitList)
                    {
                        Session.IntegrationService.ShareUnlock(item.Key, automatic);
                    }
                }
                break;
            case PopupEventType.NewSpellsUnlocked:
                if (spellList != null)
                {
                    foreach (var item in spellList)
                    {
                        Session.IntegrationService.ShareUnlock(item.Key, automatic);
                    }
                }
                break;
            case PopupEventType.NewArtifactsFound:
                if (artifactList != null)
                {
                    foreach(Artifact artifact in artifactList)
                    {
                        Session.IntegrationService.ShareCollectArtifact(artifact, automatic);
                    }
                }
                break;
        }
    }
}
