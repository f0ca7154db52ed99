/*
 * Runs the world map overlay, which shows star progress for the current campaign and a mission
 * title and description, and wires up its Back and Play buttons. One instance is kept as a static
 * singleton: it is registered in Awake and cleared in OnDestroy. Star counts refresh each time the
 * object is enabled. ManualStart is called from outside and needs Session.sessionPlayer to be set,
 * since it reads the player's levels before wiring buttons and adding a language selector under
 * the top-right anchor. FadeIn and FadeOut toggle the MapOver object and minimize the friend list
 * in both directions.
 */
using UnityEngine;
using System;

using System.Linq;

public class WorldMapOver : MonoBehaviour {
    public Transform MapOver;
    public UILabel starsCount;
    public UISprite starsProgress;
    public LanguageSelectorSmall LanguageSelectorPrefab;
    LanguageSelectorSmall languageSelector;
    public UIScrollBar uiScrollBar;

    static WorldMapOver instance;


    public UILabel missionName;
    public UILabel missionDescr;

    //buttons
    public UIButton BackButton;
    public UIButton PlayButton;
    public Transform AnchorTopRight;
    public Transform AnchorBottomRight;
    public Transform AnchorBottomLeft;

    public static void SetInstance( WorldMapOver newInstance ) {
        instance = newInstance;
    }

    public static WorldMapOver GetInstance() {
        return instance;
    }

    void OnDestroy() {
        // An object destroyed after another has registered itself leaves the newer registration in
        // place.
        if ( GetInstance() == this ) {
            SetInstance( null );
        }
    }

    void Awake() {
        SetInstance( this );
    }

    void SyncFullScreen() {
        if ( languageSelector != null ) {
            languageSelector.SyncFullScreen();
        }
    }

    internal void UpdateStarsCount() {
        if ( Session.sessionPlayer == null ) {
            Debug.LogWarning("Player not found for updating stars!");
        } else {
            int totalStars = Session.sessionPlayer.GetTotalStars(Session.sessionPlayer.CurrentCampaign);
            // Bought stars count as earned, so the label and bar show progress including
            // purchases.
            int earntStars = Session.sessionPlayer.GetTotalStarsEarnedAndBought(Session.sessionPlayer.CurrentCampaign);
            if (starsCount != null) {
                starsCount.text = earntStars + "/" + totalStars;
            }
            if (starsProgress!=null) {
                // Both operands are cast to float so the bar gets a fraction; with 12 of 30 stars
                // the label reads "12/30" and the fill is 0.4.
                starsProgress.fillAmount =(float)earntStars / (float) totalStars;
            }
        }
    }

    void OnEnable() {
        UpdateStarsCount();
    }

    internal void SetWorldMapDescription(int levelIndex = 0) {
        // An index of 0 means "describe the next unlocked level", but only while levels remain; a
        // positive index shows that level even when all are completed.
        if (Session.CurrentCampaignConfig != null
            && (!Session.sessionPlayer.AllLevelsCompleted()
            || levelIndex>0)) {

            LevelConfig levelConfig;
            if (levelIndex == 0) {
                levelConfig = Session.sessionPlayer.DetectNextUnlockedLevel();
            } else {
                levelConfig = Session.CurrentCampaignConfig.GetLevelByIndex(levelIndex);
            }

            string levelName = Session.CurrentCampaignConfig.GetLevelName(levelConfig.Index);

            // Localization keys are built from the level name plus a "Name" or "Descr" suffix.
            Utils.Localize(missionName, levelName + "Name");
            Utils.Localize(missionDescr, levelName + "Descr");
        } else {
            // With no level left to show, the endless mode text is used if the campaign enables
            // it, otherwise fixed placeholder text.
            if (Session.CurrentCampaignConfig != null && Session.CurrentCampaignConfig.IsEndlessEnabled()) {
                missionName.text = string.Format(Localization.Get("EndlessLevelIndex")
                , Session.sessionPlayer.GetNextEndlessLevel());


                Utils.Localize(missionDescr, "EndlessDescription");
            } else {
                missionName.text = "No next level";
                missionDescr.text = "Lets play multilayer!";
            }
        }
    }






    public void FadeOut() {
        if (MapOver != null) {
            NGUITools.SetActive(MapOver.gameObject, false);
        }
        if (FriendList.GetInstance() != null) {
            FriendList.GetInstance().Minimize( true, true );
        }
    }

    public void FadeIn() {

        if (MapOver != null) {
            NGUITools.SetActive(MapOver.gameObject, true);
        }

        if (FriendList.GetInstance() != null) {
            FriendList.GetInstance().Minimize(true, true);
        }

    }

    public void ManualStart() {
        // An already chosen level is kept; only an empty slot is filled with the next unlocked
        // level.
        if (Session.CurrentLevel == null) {
            Session.CurrentLevel = Session.sessionPlayer.DetectNextUnlockedLevel();
        }

        int lvl = Session.sessionPlayer.GetMaxUnlockedLevel();
        // The maximum unlocked level is passed, so if it is positive the description shows it even
        // after every level is completed.
        SetWorldMapDescription( lvl );

        // Assigning onClick replaces any earlier handler instead of adding one.
        UIEventListener.Get(BackButton.gameObject).onClick = delegate (GameObject go) {
                UpgradeScreen.GetInstance().windowPanelUnlock.GoToPanel(WindowPanelUnlock.PanelType.Skills);
        };

        UIEventListener.Get(PlayButton.gameObject).onClick = delegate (GameObject go) {
            Debug.Log("Dolzhna bitj zagruzka novogo urovnja!");

            Session.LoadNextUnlockedLevel();
        };

        // create language selector
        languageSelector = NGUITools.AddChild(AnchorTopRight.gameObject, LanguageSelectorPrefab.gameObject).GetComponent<LanguageSelectorSmall>();
        languageSelector.SetPosition(this.gameObject, new Vector2(-70f, -200f));
        languageSelector.DisableLanguages();
        // Runs after the selector is created, because SyncFullScreen does nothing while the
        // selector field is null.
        SyncFullScreen();

    }

}
