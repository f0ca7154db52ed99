/*
 * Acts as a shared static hub for the NGUI interface. It finds the single GuiBasePrefabs object in
 * the scene on first use and exposes its panels, UI roots and GUI camera. It derives a scale
 * factor from the screen size against a 1024x768 layout, passes resource refreshes to registered
 * listeners, and opens nearly every popup. Most openers follow one path: look up a prefab with
 * PrefabLibrary.GetPopup by type, instantiate it under PopupPanel or PopupPanelNoResize with
 * NGUITools.AddChild, configure it, set its close callback, then call StartAnimation. Network
 * openers first make sure the Network pack is loaded and otherwise retry through
 * CheckAssetsLoadedPopup. A few popups are cached in static fields and reused.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Runtime.Data;
using UnityEngine;

#endregion

/// <summary>
/// Base class for all classes with GUI
/// Gui cameras setter, getter, some resize settings.
/// </summary>
public class GuiBase : MonoBehaviour
{
    /// <summary>
    /// Listeners that UpdateResourceListeners calls. List.Add does no duplicate check, so a
    /// listener registered twice is updated twice per refresh. List.Remove drops only the first
    /// match.
    /// </summary>
    public static List<IResourcesListener> ResourceListeners = new List<IResourcesListener>();

    /// <summary>
    /// Camera that renders GUI
    /// </summary>
    private static Camera guiCamera;

    public static Camera GuiCamera3D;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static ArtifactMenuPopup artifactMenuPopup;

    /// <summary>
    /// The resize koef
    /// </summary>
    public static float resizeKoef = 1f;

    /// <summary>
    /// Main camera height, we are expecting it to be somewhere around 100
    /// </summary>
    internal static float mainCameraHeight = 1f;

    /// <summary>
    /// The screen width.
    /// </summary>
    internal static float screenWidth = Screen.width;

    /// <summary>
    /// The screen height.
    /// </summary>
    internal static float screenHeight = Screen.height;

    /// <summary>
    /// Holds the most recent BuyScreenNew created by OpenPaymentWindow. Each call overwrites the
    /// reference without touching any earlier window.
    /// </summary>
    internal static BuyScreenNew paymentWindow;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static DifficultySelector difficultySelector;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static GuiBasePrefabs guiPrefabs;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static WaitingForSharePopup waitingForSharePopup;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static PopupBlockedPopup popupBlockedPopup;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static SkillPickPanel skillPickPanel;

    /// <summary>
    /// Static reference for easier access.
    /// </summary>
    private static WaitingRubyPopup waitingRubyPopup;

    /// <summary>
    /// When set, ResizeScreen hands the whole resize over to this manager instead of recomputing
    /// resizeKoef here.
    /// </summary>
    public static ScreenManager screenManager;

    /// <summary>
    /// Cached instance that WaitingDuelPopup reuses, so repeated calls drive one popup instead of
    /// stacking new ones.
    /// </summary>
    private static WaitingDuelPopup waitingDuelPopup;
    /// <summary>
    /// Target of SetDuelFriendUid and SetDuelInvitationFriendUid, which dereference it without a
    /// null check. It must be assigned through SetDuelIconsPanel before either of them runs.
    /// </summary>
    private static LanguageSelectorSmall duelIconsPanel;

    public delegate void OnLanguageChange();

    /// <summary>
    /// Starts unassigned. Handlers are combined onto it, and whoever invokes it must check it for
    /// null first.
    /// </summary>
    public static OnLanguageChange onLanguageChange;

    /// <summary>
    /// Queue of popups to show
    /// </summary>
    private static List<Action> popupQueue = new List<Action>();

    #region GUI camera property 

    /// <summary>
    /// Gets and sets Gui Camera, static
    /// </summary>
    public static Camera GuiCamera
    {
        // If no camera is stored yet, ManualAwake gives the prefabs object a chance to set up
        // before the field is read. The field is returned as it stands afterwards, so the result
        // can still be null.
        get
        {
            // Unity's overloaded equality treats a destroyed Camera as null, so a camera destroyed
            // with its scene also sends this getter back through ManualAwake.
            if (guiCamera == null && GuiPrefabs != null)
            {
                GuiPrefabs.ManualAwake();
            }
            return guiCamera;
        }

        set 
		{
			guiCamera = value;
            // The lambda reads the static field each time NGUI asks for its base camera, so NGUI
            // always sees the current value.
            NGUITools.GetBaseCamera = () => guiCamera;
        }
    }

    #endregion

    /// <summary>
    /// Panel center for resize.
    /// </summary>
    protected internal static GameObject PanelCenter
    {
        get
        {
            // Every panel and root property forwards to GuiPrefabs. With no GuiBasePrefabs in the
            // scene that property is null and these getters throw NullReferenceException.
            return GuiPrefabs.PanelCenter;

        }
    }

    /// <summary>
    /// Same forwarding as PanelCenter, for the centre panel that has no resize applied.
    /// </summary>
    protected internal static GameObject PanelCenterNoResize
    {
        get
        {
            return GuiPrefabs.PanelCenterNoResize;

        }
    }

    /// <summary>
    /// Forwards to the centre panel under the 3D UI root.
    /// </summary>
    protected internal static GameObject PanelCenter3D
    {
        get
        {
            return GuiPrefabs.PanelCenter3D;
            
        }
    }

    /// <summary>
    /// Panel for popups.
    /// </summary>
    protected internal static GameObject PopupPanel
    {
        get
        {
            // Parent of most popups opened below. Anything added here goes through the same
            // GuiPrefabs lookup.
            return GuiPrefabs.PopupPanel;

        }
    }

    /// <summary>
    /// Panel for popups.
    /// </summary>
    protected internal static GameObject PopupPanelNoResize
    {
        get
        {
            // Parent that the small unit, building, spell and info popups use instead of
            // PopupPanel.
            return GuiPrefabs.PopupPanelNoResize;
            
        }
    }

    /// <summary>
    /// The UI root containing this gui base (if any).
    /// </summary>
    protected internal static UIRoot UIRoot2D
    {
        get
        {
            // Also used by SyncShortCuts, which needs this root to be non-null.
            return GuiPrefabs.uiRoot2D;
        }
    }

    /// <summary>
    /// The UI root containing this gui base (if any).
    /// </summary>
    protected internal static UIRoot UIRoot3D
    {
        get
        {
            return GuiPrefabs.uiRoot3D;
        }
    }

    /// <summary>
    /// The pause on n gui.
    /// </summary>
    internal  bool pauseOnNGui = true;

    /// <summary>
    /// Persisted in PlayerPrefs. A missing key reads as 1, so shortcuts are shown by default, and
    /// any nonzero stored value counts as true.
    /// </summary>
    internal static bool ShowShortcuts
    {
        get
        {
            return PlayerPrefs.GetInt("ShowShortcuts", 1) != 0;
        }
        set
        {
            // Saves right away and then refreshes the shortcut objects, so a toggle is both
            // persisted and visible in the same call.
            PlayerPrefs.SetInt("ShowShortcuts", value ? 1 : 0);
            PlayerPrefs.Save();
            SyncShortCuts();
        }
    }

    internal static void SyncShortCuts()
    {
        // Passing true includes inactive children, so shortcut objects that are hidden at the
        // moment also pick up the new setting.
        foreach (ShortCutObject shortCutObject in UIRoot2D.GetComponentsInChildren<ShortCutObject>(true))
        {
            if (shortCutObject != null) shortCutObject.Sync();
        }
    }

    /// <summary>
    /// Screen width/height divided by 2
    /// </summary>
    /// <value>
    /// The screen width div2.
    /// </value>
    internal static int ScreenWidthDiv2
    {
        get
        {
            // Rounds half sizes up. A width of 1365 gives 682.5, which becomes 683. The Float
            // variants below keep the 0.5.
            return (int) Mathf.Ceil(Screen.width*1.0f/2.0f);
        }
    }

    /// <summary>
    /// Screen width/height divided by 2
    /// </summary>
    /// <value>
    /// The height of the screen div2.
    /// </value>
    internal static int ScreenHeightDiv2
    {
        get
        {
            return (int) Mathf.Ceil(Screen.height*1.0f/2.0f);
        }
    }

    /// <summary>
    /// Screen width/height divided by 2
    /// </summary>
    /// <value>
    /// The screen width div2.
    /// </value>
    internal static float ScreenWidthDiv2Float
    {
        get
        {
            // Exact half with no rounding. A width of 1365 gives 682.5.
            return Screen.width*1.0f/2.0f;
        }
    }

    /// <summary>
    /// Screen width/height divided by 2
    /// </summary>
    /// <value>
    /// The height of the screen div2.
    /// </value>
    internal static float ScreenHeightDiv2Float
    {
        get
        {
            return Screen.height*1.0f/2.0f;
        }
    }

    public static void UpdateLanguage() 
    {
        // Relies on the GuiPrefabs lookup, so it throws when no GuiBasePrefabs exists.
        GuiPrefabs.UpdateLanguage();
    }
    #region Static methods

    /// <summary>
    /// Checks or add ui root
    /// </summary>
    public static void CheckOrAddUIRoot()
    {
        // The list only serves the emptiness test below. FindObjectsOfType returns active objects
        // only, so an inactive UIRoot does not count.
        List<UIRoot> uiRoots = new List<UIRoot>();

        foreach (UIRoot ui in UnityEngine.Object.FindObjectsOfType(typeof (UIRoot)))
            uiRoots.Add(ui);

        if (uiRoots.Count == 0)
        {
            // With no active root, loads the UIRoot prefab from Resources and adds it at scene
            // root. Its name is changed so it is easy to spot in the hierarchy.
            Transform uiRootTransform = NGUITools.AddChild(null, Resources.Load("ui/UIRoot") as GameObject).transform;
            uiRootTransform.name = "!UIRoot";
        }
    }

    /// <summary>
    /// Gets gui prefabs.
    /// </summary>
    /// <value>
    /// The gui prefabs.
    /// </value>
    internal static GuiBasePrefabs GuiPrefabs
    {
        get
        {
            // The lookup runs only while the cache is null. If no GuiBasePrefabs exists, the scene
            // is searched again on every access.
            if (guiPrefabs == null)
            {
                foreach (GuiBasePrefabs item in UnityEngine.Object.FindObjectsOfType(typeof (GuiBasePrefabs)))
                {
                    // Assigns on every pass, so when several GuiBasePrefabs exist the last one
                    // FindObjectsOfType returns is kept.
                    GuiPrefabs = item;
                }
            }

            return guiPrefabs;
        }
        set
        {
            guiPrefabs = value;
        }
    }

    public static void SetDuelIconsPanel(LanguageSelectorSmall newDuelIconsPanel)
    {
        // Points the new panel at the stored state by running both setters with the values already
        // held. The invitation setter sees no change in that case, so it only refreshes the panel
        // and opens no duel popup.
        duelIconsPanel = newDuelIconsPanel;
        SetDuelFriendUid(duelFriendUid);
        SetDuelInvitationFriendUid(duelInvitationFriendUid);
    }

    internal static string duelFriendUid;
    public static void SetDuelFriendUid(string friendUid)
    {
        duelFriendUid = friendUid;
        // Stores the uid and then pushes it to the panel. A null uid is accepted and passed
        // through as it is.
        duelIconsPanel.SetDuelFriendUid(duelFriendUid);
    }

    internal static string duelInvitationFriendUid;
    public static void SetDuelInvitationFriendUid(string friendUid)
    {
        // Only a change of uid reaches the popup branch. Calling with "A" twice opens the duel
        // request once; the second call just refreshes the panel.
        if (duelInvitationFriendUid != friendUid)
        {
            duelInvitationFriendUid = friendUid;
            // A new non-null uid opens a duel request for it. Setting null clears the invitation
            // without any popup.
            if(duelInvitationFriendUid != null)
            {
                DuelRequestPopup(duelInvitationFriendUid);
            }
        }
        // Runs on every call, changed or not, so the panel always shows the stored invitation.
        duelIconsPanel.SetDuelInvitationFriendUid(duelInvitationFriendUid);
    }

    #endregion

    #region Unity Callbacks

    #region The Game::Awake
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Each GuiBase-derived component recomputes the screen scaling when it wakes.
        ResizeScreen();
    }
    #endregion
    #endregion

    public static void ResizeScreen() {
        // A screen manager, when one is registered, takes over the resize. Otherwise only the
        // scale factor and the friend list are updated here.
        if(screenManager != null) {
            screenManager.ResizeScreen();
        } else {
            UpdateResizeKoef(false);
        }
    }

    internal static void UpdateResizeKoef(bool hasBottomPanel = false) 
    {
        screenHeight = Screen.height;
        screenWidth = Screen.width;
        // Picks the tighter of the two axis ratios so a 1024x768 layout fits inside the screen. At
        // 1920x1080 the ratios are 1.875 and 1.40625, so 1.40625 is used. At 800x600 both are
        // 0.78125.
        float res = Math.Min(screenWidth/1024.0f, screenHeight/768.0f);
        resizeKoef = res;
        // The friend list is resized only if an instance exists, so this works before the list is
        // created.
        FriendList friendList = FriendList.GetInstance();
        if(friendList != null) {
            friendList.Resize();
        }
    }

    public static void AddResourceListener(IResourcesListener resourcesListener)
	{
		ResourceListeners.Add(resourcesListener);
    }

	public static void RemoveResourceListener(IResourcesListener resourcesListener)
	{
		ResourceListeners.Remove(resourcesListener);
    }
    /// <summary>
    /// Unity sends this to every active GuiBase-derived component. Resources are refreshed on
    /// gaining focus, once per component in the scene.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus) {
        if(focusStatus) {
            UpdateResourceListeners();
        }
    }
	public static void UpdateResourceListeners()
	{
		// A List enumerated with foreach throws InvalidOperationException if it changes during the
		// loop. Working from a snapshot lets listeners add or remove themselves inside
		// UpdateResources. A listener removed mid-loop is still called this round.
		var listeners = new List<IResourcesListener> (ResourceListeners); // We need to avoid some problems with changing list.
		foreach(var listener in listeners)
		{
			listener.UpdateResources();
		}
	}

    public static void SendMassGift(Action action = null) 
    {
        // When a gift can be sent now, the mass-gift popup opens with its friend list reloaded.
        // Otherwise one of two explanation popups opens. The caller's action becomes the close
        // callback either way.
        if(Session.IntegrationService.LoginData.CanGiftsBeSentNow) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SendMassGiftPopup));
            SendMassGiftPopup sendMassGiftPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SendMassGiftPopup>();
            sendMassGiftPopup.ReloadFriends();
            sendMassGiftPopup.onClose = action;
            sendMassGiftPopup.StartAnimation();
        } else {
            // The timer popup is used when gifting is allowed in general but not right now. The
            // invite popup is used when it is not allowed at all.
            ShowDefaultIngamePopup(action, Session.IntegrationService.LoginData.CanGiftsBeSentInGeneral?typeof(GiftNotSentTimerPopup):typeof(GiftNotSentInvitePopup));
        }
    }

    /// <summary>
    /// Popup for asking server if the game assets have been loaded
    /// </summary>
    /// <param name="onComplete">Action performed on response from the server containing info about the assets status</param>
    public static void ShowCheckAssetsLoadedPopup(Action onComplete) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(CheckAssetsLoadedPopup));
        CheckAssetsLoadedPopup checkAssetsLoadedPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<CheckAssetsLoadedPopup>();
        // The callback is handed to the popup. The network openers below pass a lambda that calls
        // themselves again.
        checkAssetsLoadedPopup.SetOnCompleteAction(onComplete);
        checkAssetsLoadedPopup.StartAnimation();
    }

    public static void ShowSkirmishPopup() 
    {
        // If the Network pack is missing, the check popup opens with a callback that reruns this
        // method. If the pack is still missing then, the check popup appears again, and so on
        // until it loads.
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            ShowCheckAssetsLoadedPopup(() => ShowSkirmishPopup());
            return;
        }
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SkirmishPopup));
        SkirmishPopup skirmishPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SkirmishPopup>();
        skirmishPopup.StartAnimation();
    }    

    public static void ShowMultiplayerMenuPopup() 
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            ShowCheckAssetsLoadedPopup(() => ShowMultiplayerMenuPopup());
            return;
        }
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(MultiplayerMenuPopup));
        MultiplayerMenuPopup MultiplayerMenuPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<MultiplayerMenuPopup>();
        MultiplayerMenuPopup.StartAnimation();
        // The menu opens first. On an Error or PublicIPPortBlocked connection test, a warning
        // confirm popup with empty button text is stacked over it.
        if(Multiplayer.ConnectionTestResult == ConnectionTesterStatus.Error || Multiplayer.ConnectionTestResult == ConnectionTesterStatus.PublicIPPortBlocked) {
            Debug.Log(Multiplayer.ConnectionTestResult);
            ConfirmPopup(Localization.Get("PossibleNetworkProblems"), string.Empty);
        }
    }    

    public static void ShowWaitingForServerPlayerPopup(string getName, Race getRace, string getMap, string serverName)
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            // The retry lambda captures all four arguments, so the rerun uses the same player,
            // race, map and server.
            ShowCheckAssetsLoadedPopup(() => ShowWaitingForServerPlayerPopup(getName, getRace, getMap, serverName));
            return;
        };

        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(WaitingForServerPlayerPopup));
        WaitingForServerPlayerPopup waitingForServerPlayerPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<WaitingForServerPlayerPopup>();
        waitingForServerPlayerPopup.SetPlayer(getName, getRace, getMap, serverName);
        waitingForServerPlayerPopup.StartAnimation();
    }

    public static void ShowConnectToIpPopup()
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            // Same pack gate and retry as the other network popups.
            ShowCheckAssetsLoadedPopup(() => ShowConnectToIpPopup());
            return;
        };

        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ConnectIpPopup));
        ConnectIpPopup connectIpPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ConnectIpPopup>();
        connectIpPopup.StartAnimation();
    }    

    public static void ShowCreateMultiplayerGamePopup()
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            // Same pack gate and retry. The local named connectIpPopup holds a
            // CreateMultiplayerGamePopup here.
            ShowCheckAssetsLoadedPopup(() => ShowCreateMultiplayerGamePopup());
            return;
        };
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(CreateMultiplayerGamePopup));
        CreateMultiplayerGamePopup connectIpPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<CreateMultiplayerGamePopup>();
        connectIpPopup.StartAnimation();
    }

    public static void ShowGameListPopupPopup()
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            // Same pack gate and retry, then opens the game list.
            ShowCheckAssetsLoadedPopup(() => ShowGameListPopupPopup());
            return;
        };
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(GameListPopup));
        GameListPopup connectIpPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<GameListPopup>();
        connectIpPopup.StartAnimation();
    }

    public static void ShowQuickPlayConnectingPopup(string getName, Race getRace) {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            ShowCheckAssetsLoadedPopup(() => ShowQuickPlayConnectingPopup(getName, getRace));
            return;
        };
        // Gated twice: first on the Network pack, then on lives. Without enough lives the life or
        // VIP popup opens instead.
        if(Session.IntegrationService.IsLivesOk()) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(QuickPlayConnectingPopup));
            QuickPlayConnectingPopup quickPlayConnectingPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<QuickPlayConnectingPopup>();
            quickPlayConnectingPopup.SetPlayer(getName, getRace);
            quickPlayConnectingPopup.StartAnimation();
        } else {
            ShowLifeAndVipPopup(() => {
                // On close, the method is retried only if lives are now sufficient. Closing
                // without gaining lives ends the flow silently.
                if(Session.IntegrationService.IsLivesOk()) {
                    ShowQuickPlayConnectingPopup(getName, getRace);
                }
            });
        }
    }

    public static void ShowQuickPlayPopup() 
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) {
            ShowCheckAssetsLoadedPopup(() => ShowQuickPlayPopup());
            return;
        };
        // Same lives gate and conditional retry as ShowQuickPlayConnectingPopup.
        if(Session.IntegrationService.IsLivesOk()) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(QuickPlayPopup));
            QuickPlayPopup quickPlayPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<QuickPlayPopup>();
            quickPlayPopup.StartAnimation();
        } else {
            ShowLifeAndVipPopup(() => {
                    if(Session.IntegrationService.IsLivesOk()) {
                        ShowQuickPlayPopup();
                    }
                });
        }
    }    

    public static void ShowDailyPopup(BonusResponse bonusResponse, Action onCloseAction) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(DailyBonusPopup));
        DailyBonusPopup dailyBonusPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<DailyBonusPopup>();
        // Bonus data is set before StartAnimation, so the popup already has its content when it
        // starts animating.
        dailyBonusPopup.SetBonus(bonusResponse);
        dailyBonusPopup.onClose = onCloseAction;
        dailyBonusPopup.StartAnimation();
    }

    public static void ShowBonusRubyPopup(BonusResponse bonusResponse, Action updateDailyBonus) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BonusPopupRuby));
        BonusPopupRuby bonusPopupRuby = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BonusPopupRuby>();
        // Same pattern as the daily popup for a ruby bonus. The passed action runs as the close
        // callback.
        bonusPopupRuby.SetBonus(bonusResponse);
        bonusPopupRuby.onClose = updateDailyBonus;
        bonusPopupRuby.StartAnimation();
    }

    public static void ShowBonusGoldPopup(BonusResponse bonusResponse, Action updateDailyBonus) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BonusPopupGold));
        BonusPopupGold bonusPopupGold = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BonusPopupGold>();
        // Gold variant of the bonus pattern.
        bonusPopupGold.SetBonus(bonusResponse);
        bonusPopupGold.onClose = updateDailyBonus;
        bonusPopupGold.StartAnimation();
    }  
        
    public static void ShowBonusStarsPopup(BonusResponse bonusResponse, Action updateDailyBonus) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BonusPopupStars));
        BonusPopupStars bonusPopupStars = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BonusPopupStars>();
        // Stars variant of the bonus pattern.
        bonusPopupStars.SetBonus(bonusResponse);
        bonusPopupStars.onClose = updateDailyBonus;
        bonusPopupStars.StartAnimation();
    }

    public static void ShowBonusArtifactPopup(BonusResponse bonusResponse, Action updateDailyBonus) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BonusPopupArtifact));
        BonusPopupArtifact bonusPopupArtifact = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BonusPopupArtifact>();
        // Artifact variant of the bonus pattern.
        bonusPopupArtifact.SetBonus(bonusResponse);
        bonusPopupArtifact.onClose = updateDailyBonus;
        bonusPopupArtifact.StartAnimation();
    }

    public static void ShowBonusLifePopup(BonusResponse bonusResponse, Action updateDailyBonus) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BonusPopupLife));
        BonusPopupLife bonusPopupLife = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BonusPopupLife>();
        // Life variant of the bonus pattern.
        bonusPopupLife.SetBonus(bonusResponse);
        bonusPopupLife.onClose = updateDailyBonus;
        bonusPopupLife.StartAnimation();
    }

    public static void ShowReceivedGiftPopup(GiftResponse giftResponse, Action updateDailyBonus) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ReceivedGiftPopup));
        ReceivedGiftPopup receivedGiftPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ReceivedGiftPopup>();
        // Uses a GiftResponse instead of a BonusResponse, with the same set, close and animate
        // order.
        receivedGiftPopup.SetGift(giftResponse);
        receivedGiftPopup.onClose = updateDailyBonus;
        receivedGiftPopup.StartAnimation();
    }

    public static void ShowDefaultIngamePopup(Action close, Type type) 
    {
        // Generic opener for popups that need only a close callback. The type must have a prefab
        // in PrefabLibrary, and GetComponent<IngamePopup> also matches derived popup components.
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(type);
        IngamePopup ingamePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<IngamePopup>();
        ingamePopup.onClose = close;
        ingamePopup.StartAnimation();
    }

    public static void SendGiftPopup(Action onClose, FriendInfo friendInfo) {
        // Same gifting gate as SendMassGift, aimed at one friend.
        if(Session.IntegrationService.LoginData.CanGiftsBeSentNow) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SendGiftPopup));
            SendGiftPopup sendGiftPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SendGiftPopup>();
            sendGiftPopup.SetFriendInfo(friendInfo);
            sendGiftPopup.onClose = onClose;
            sendGiftPopup.StartAnimation();
        } else {
            ShowDefaultIngamePopup(onClose, Session.IntegrationService.LoginData.CanGiftsBeSentInGeneral?typeof(GiftNotSentTimerPopup):typeof(GiftNotSentInvitePopup));
        }
    }

    public static void FriendProfilePopup(FriendInfo friendInfo, Action onClose = null) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(FriendProfilePopup));
        FriendProfilePopup friendProfilePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<FriendProfilePopup>();
        // The friend info is set first, then the close callback, then the animation starts.
        friendProfilePopup.SetFriendInfo(friendInfo);
        friendProfilePopup.onClose = onClose;
        friendProfilePopup.StartAnimation();
    }

	public static void ShowProfilePanelPopup(Action close = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ProfilePanel));
        ProfilePanel profilePanel = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ProfilePanel>();
        // Profile data is refreshed before the popup animates in.
        profilePanel.UpdateData();
        profilePanel.onClose = close;
        profilePanel.StartAnimation();
    }

    public static void ShowLeaguesPopup(Action close = null)
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(LeaguesPopup));
        LeaguesPopup leaguesPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<LeaguesPopup>();
        // Opens the leagues popup with an optional close callback.
        leaguesPopup.onClose = close;
        leaguesPopup.StartAnimation();
    }

    public static void GiftCardPopup(Action close = null)
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(GiftCardPopup));
        // Opens the gift card popup with an optional close callback.
        GiftCardPopup giftCardPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<GiftCardPopup>();
        giftCardPopup.onClose = close;
        giftCardPopup.StartAnimation();
    }

    public static void OpenGoldPaymentWindow(int gold = 1, string descrKey = null, Action onClose = null, Action onConvert = null) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BuyGoldScreenNew));
        // Gold defaults to 1. The conversion callback and content are set before StartAnimation,
        // and onClose is assigned after it.
        BuyGoldScreenNew buyGoldScreenNew = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BuyGoldScreenNew>();
        buyGoldScreenNew.onConvert = onConvert;
        buyGoldScreenNew.SetGold(gold);
        buyGoldScreenNew.SetDescrKey(descrKey);
        buyGoldScreenNew.StartAnimation();
        buyGoldScreenNew.onClose = onClose;
    }

    public static void OpenGoldBigPaymentWindow(Action onClose = null, Action onConvert = null)
    {
        // No content to set; both callbacks are assigned after StartAnimation.
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BuyGoldBigScreenNew));
        BuyGoldBigScreenNew buyGoldBigScreenNew = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BuyGoldBigScreenNew>();
        buyGoldBigScreenNew.StartAnimation();
        buyGoldBigScreenNew.onClose = onClose;
        buyGoldBigScreenNew.onConvert = onConvert;
    }

    public static void OpenBuyStarsPopup(Action onClose = null, Action onConvert = null) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BuyStarsScreenPopup));
        // Same shape as the big gold window, for buying stars.
        BuyStarsScreenPopup buyStarsScreenNew = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BuyStarsScreenPopup>();
        buyStarsScreenNew.StartAnimation();
        buyStarsScreenNew.onClose = onClose;
        buyStarsScreenNew.onConvert = onConvert;
    }

    public static void OpenPaymentWindow(Action onClose = null)
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(BuyScreenNew));
        // Stores the new window in paymentWindow, replacing any earlier reference.
        paymentWindow = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<BuyScreenNew>();
        paymentWindow.StartAnimation();
        paymentWindow.onClose = onClose;
    }

    public static bool ShowLifeAndVipPopup(Action onClose = null) 
    {
        // Compares current lives with the cap. With a cap of 5 and 3 lives the life popup opens to
        // refill the missing lives. At 5 lives the VIP popup opens instead.
        if(RubySetup.MaxLives > Session.IntegrationService.Get(WealthType.LIVES)) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(LifePopup));
            // Returns false without showing anything when the prefab is missing. True means a
            // popup was opened.
            if(popupPrefab == null) {
                return false;
            }

            LifePopup lifePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<LifePopup>();
            lifePopup.SetMissingLives();
            lifePopup.onClose = onClose;
            lifePopup.StartAnimation();
        } else {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(VipPopup));
            if(popupPrefab == null) {
                return false;
            }

            VipPopup vipPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<VipPopup>();
            vipPopup.onClose = onClose;
            vipPopup.SetText();
            vipPopup.StartAnimation();
        }
        return true;
    }

    /// <summary>
    /// Shows the difficulty selector.
    /// </summary>
    /// <param name="currentLevelConfig">
    /// Current level config.
    /// </param>
    /// <param name="loadUnlockScreen">
    /// If set to <c>true</c> load unlock screen.
    /// </param>
    public static bool ShowDifficultySelectorOrLoadLevel(LevelConfig currentLevelConfig, bool loadUnlockScreen = false) {

        // Resolves the campaign in order of precedence: Campaign.None, then the session's
        // campaign, then the level config's campaign. A non-null config always wins.
        Campaign campaign = Campaign.None;
        if(Session.CurrentCampaignConfig != null) {
            campaign = Session.CurrentCampaignConfig.Campaign;
        }

        if(currentLevelConfig != null) {
            campaign = currentLevelConfig.Campaign;
        }

		// Locked campaigns go to the unlock popup in the else branch. Everything below assumes the
		// campaign is available.
		if (Session.sessionPlayer.IsCampaignAvailable(campaign))
		{
            // This path skips the lives check entirely. It saves only when StartCampaign reports
            // true, then loads the upgrade scene and returns true.
            if(loadUnlockScreen && Session.sessionPlayer.CanShowUpgradeScreen()) {
                if(Session.sessionPlayer.StartCampaign()) {
                    Session.SoftSave();
                }
                
                Session.LoadScene("UpgradeScreen");
                return true;
            }
            

            // Lives are checked only once the integration service is ready. Before that the level
            // proceeds as if lives were fine.
            if(!Session.IntegrationService.Ready || Session.IntegrationService.IsLivesOk()) {
                // Dereferences currentLevelConfig, so a null config that passed the campaign check
                // throws here. DifficultyLevel.None means the player must choose, so the selector is
                // shown; any other value loads the level directly at that difficulty.
                if (currentLevelConfig.DefaultDifficulty == DifficultyLevel.None) {
                    // The selector is created once and reused. If it has been destroyed, Unity's
                    // null check fails and a fresh one is made. A missing prefab makes the method
                    // return false.
                    if (difficultySelector == null)
                    {
                        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (DifficultySelector));
                        if (popupPrefab == null)
                        {
                            return false;
                        }

                        difficultySelector = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<DifficultySelector>();
                    }

                    // The player and level are reassigned on every call, because a reused selector
                    // may still hold values from an earlier level.
                    difficultySelector.localPlayer = Session.sessionPlayer;
                    difficultySelector.SetLevel(currentLevelConfig);
                    difficultySelector.StartAnimation();
                    return true;
                }
                // Applies the level's preset difficulty, soft-saves when starting the campaign
                // reports true, saves to the server if needed, then loads the level.
                Session.sessionPlayer.DifficultyLevel = currentLevelConfig.DefaultDifficulty;
                if(Session.sessionPlayer.StartCampaign()) {
                    Session.SoftSave();                    
                }
                Session.SaveProgressToServerIfNeeded();
                Session.LoadLevel(currentLevelConfig);
            } else {
                Debug.Log("No lives");
                // Returns whether the life or VIP popup could be shown. The retry runs only if
                // lives are now sufficient and passes false, so the upgrade screen is not offered
                // again.
                return ShowLifeAndVipPopup(() => {
                    if(Session.IntegrationService.IsLivesOk()) {
                        ShowDifficultySelectorOrLoadLevel(currentLevelConfig, false);
                    }
                });
            };     
            // Reached after starting a level directly. The selector and upgrade branches have
            // already returned.
            return true;
		} else {
			// Retries on close only if the campaign has become available. The retry also passes
			// false for the upgrade screen.
			return ShowCampaignUnlockPopup(campaign, () => {
                if(Session.sessionPlayer.IsCampaignAvailable(campaign)) {
                    ShowDifficultySelectorOrLoadLevel(currentLevelConfig, false);
                }
            });
		} 
    }

    public static bool ShowCampaignUnlockPopup(Campaign campaign, Action action = null) {
        // Calls GetPopup with a second argument of false. A missing prefab is logged as an error
        // and reported by returning false.
        IngamePopup prefab = PrefabLibrary.GetPopup(typeof (CampaignUnlockPopup), false);
        if (prefab == null)
        {
            Debug.LogError("Cannot ShowCampaignUnlockPopup");
            return false;
        }

        CampaignUnlockPopup campaignUnlockPopup = NGUITools.AddChild(PopupPanel, prefab.gameObject).GetComponent<CampaignUnlockPopup>();
        // The campaign is set before the callback and the animation, so the popup shows the right
        // campaign from the start.
        campaignUnlockPopup.SetCampaign(campaign);
        campaignUnlockPopup.onClose = action;
        campaignUnlockPopup.StartAnimation();
        return true;
    }

    public static void ShowShareUnitPopup(MonsterKind monsterKind, int currentLevel) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ArtifactPopup));
        ArtifactPopup artifactPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactPopup>();
        artifactPopup.SetUnit(monsterKind, currentLevel);
        // Levels above 1 count as an upgrade with the blue icon. Level 1 or lower counts as an
        // unlock with the orange icon.
        if(currentLevel > 1) {
            // String.Format receives no arguments, so the localized description must not hold {n}
            // placeholders, or FormatException is thrown.
            artifactPopup.SetText(ArtifactPopup.PopupType.MonsterUpgrade, Localization.Get("UnitUpgradeDone"), String.Format(Localization.Get("UnitUpgradeDoneDescr")), "sharpen-blue");
        } else {
            artifactPopup.SetText(ArtifactPopup.PopupType.MonsterUnlock, Localization.Get("UnitUnlockDone"), String.Format(Localization.Get("UnitUnlockDoneDescr")), "sharpen-orange");
        }
        // On close, everything that depends on this unit is refreshed with its kind wrapped in
        // SomeKind and its current level.
        artifactPopup.onClose = delegate() {
                DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(monsterKind), currentLevel);
        };
        artifactPopup.StartAnimation();
    }

    public static void ShowShareSpellPopup(SpellKind spellKind, int currentLevel) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ArtifactPopup));
        ArtifactPopup artifactPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactPopup>();
        artifactPopup.SetSpell(spellKind, currentLevel);
        // Spell variant of the share popup, with the same level split and icons.
        if(currentLevel > 1) {
            artifactPopup.SetText(ArtifactPopup.PopupType.SpellUpgrade, Localization.Get("SpellUpgradeDone"), String.Format(Localization.Get("SpellUpgradeDoneDescr")), "sharpen-blue");
        } else {
            artifactPopup.SetText(ArtifactPopup.PopupType.SpellUnlock, Localization.Get("SpellUnlockDone"), String.Format(Localization.Get("SpellUnlockDoneDescr")), "sharpen-orange");
        }
        artifactPopup.onClose = delegate() {
                // Refreshes everything that depends on this spell when the popup closes.
                DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(spellKind), currentLevel);
        };
        artifactPopup.StartAnimation();
    }

    public static void ShowShareBuildingPopup(BuildingKind buildingKind, int currentLevel) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ArtifactPopup));
        ArtifactPopup artifactPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactPopup>();
        artifactPopup.SetBuilding(buildingKind, currentLevel);
        // Building variant of the share popup, with the same level split and icons.
        if(currentLevel > 1) {
            artifactPopup.SetText(ArtifactPopup.PopupType.BuildingUpgrade, Localization.Get("BuildingUpgradeDone"), String.Format(Localization.Get("BuildingUpgradeDoneDescr")), "sharpen-blue");
        } else {
            artifactPopup.SetText(ArtifactPopup.PopupType.BuildingUnlock, Localization.Get("BuildingUnlockDone"), String.Format(Localization.Get("BuildingUnlockDoneDescr")), "sharpen-orange");
        }
        artifactPopup.onClose = delegate() {
                // Refreshes everything that depends on this building when the popup closes.
                DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(buildingKind), currentLevel);
        };
        artifactPopup.StartAnimation();
    }

    public static void ShowArtifactPopup(Artifact artifact, Action close, ArtifactPopup.PopupType popupType, string header, string descr, string iconName, bool showRepair = false, bool showShare = false, Action onRepairSuccess = null) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ArtifactPopup));
        ArtifactPopup artifactPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactPopup>();
        artifactPopup.SetArtifact(artifact);
        artifactPopup.onClose = close;
        artifactPopup.onRepairSuccess = onRepairSuccess;
        // The repair and share flags go to SetText. onRepairSuccess is the callback
        // ShowSharpenPopup uses to retry after a repair.
        artifactPopup.SetText(popupType, header, descr, iconName, showRepair, showShare);
        artifactPopup.StartAnimation();
    }

    public static void ShowNewItemsPopup(PopupEventType popupEventType, Dictionary<BuildingKind, int> newBuildings = null, Dictionary<SpellKind, int> newSpells = null, Dictionary<MonsterKind, int> newUnits = null, List<Artifact> artifactList = null, Action close = null) {
        // Opens only when at least one collection is non-null and non-empty. With all four null or
        // empty nothing is shown, and the close action never runs.
        if((newBuildings != null && newBuildings.Count > 0) || (newSpells != null && newSpells.Count > 0) || (newUnits != null && newUnits.Count > 0) || (artifactList != null && artifactList.Count > 0)) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(NewItemsPopup));
            NewItemsPopup newItemsPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<NewItemsPopup>();
            newItemsPopup.SetType(popupEventType);
            newItemsPopup.buildingList = newBuildings;
            newItemsPopup.spellList = newSpells;
            newItemsPopup.unitList = newUnits;
            newItemsPopup.artifactList = artifactList;
            newItemsPopup.StartAnimation();
            // The item lists are assigned before StartAnimation. onClose is assigned after it.
            newItemsPopup.onClose = close;
        }
    }

    public static void ShowArtifactMenuPopup(Artifact art) {
        if(art != null) {
            // Only artifacts owned by the current player get the menu. Otherwise a warning is
            // logged and the artifact's new-item kind is updated.
            if(art.IsOwnedBy(Session.GetPlayer())) {             
                IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (ArtifactMenuPopup));

                // The menu popup is cached and reused. The prefab lookup above runs on every call,
                // even when the cache is used.
                if (artifactMenuPopup == null)
                {
                    artifactMenuPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactMenuPopup>();
                }
                
                artifactMenuPopup.SetArtifact(art);
                artifactMenuPopup.StartAnimation();

            } else {
                Debug.LogWarning("Error! |Not owning artifact: "+art);
                ArtifactItemSlots.UpdateArtifactNewItemKind(art);
            }
        } else {
            Debug.Log("Artifact is null");
        }
    }

    public static void ShowArtifactBuyPopup(ArtifactInShop art, ArtifactShopItemSlot artifactShopItemSlot, ArtifactSlot artifactSlot = ArtifactSlot.None, int artifactSlotPos = 0) {
        if(art != null) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (ArtifactBuyPopup));
            ArtifactBuyPopup artifactBuyPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactBuyPopup>();
            // The slot and position default to ArtifactSlot.None and 0. A null artifact shows
            // nothing.
            artifactBuyPopup.SetArtifactInShop(art, artifactSlot, artifactSlotPos);
            artifactBuyPopup.SetArtifactInShopSlot(artifactShopItemSlot);
            artifactBuyPopup.StartAnimation();
        }
    }

    public static void ShowSmallUnitPopup(MonsterKind monsterKind, SessionPlayer player, Action action = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SmallUnitPopup));
        // Parented to the no-resize popup panel, like the other small unit, building and spell
        // popups.
        SmallUnitPopup monsterSpawn = NGUITools.AddChild(PopupPanelNoResize, popupPrefab.gameObject).GetComponent<SmallUnitPopup>();
        monsterSpawn.SetPlayer(player);
        monsterSpawn.SetMonsterKind(monsterKind);
        monsterSpawn.onClose = action;
        monsterSpawn.StartAnimation();
    }

    public static void ShowSmallUnitInfoPopup(MonsterKind monsterKind, SessionPlayer player, int currentLevel, Action onCloseAction = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SmallUnitInfoPopup));
        SmallUnitInfoPopup smallInfoPopup = NGUITools.AddChild(PopupPanelNoResize, popupPrefab.gameObject).GetComponent<SmallUnitInfoPopup>();
        smallInfoPopup.SetPlayer(player);
        // The level is set before the monster kind.
        smallInfoPopup.SetLevel(currentLevel);
        smallInfoPopup.SetMonsterKind(monsterKind);
        smallInfoPopup.onClose = onCloseAction;
        smallInfoPopup.StartAnimation();
    }

    public static void ShowSmallBuildingInfoPopup(BuildingKind buildingKind, SessionPlayer player, int currentLevel, Action onCloseAction = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SmallBuildingInfoPopup));
        SmallBuildingInfoPopup smallInfoPopup = NGUITools.AddChild(PopupPanelNoResize, popupPrefab.gameObject).GetComponent<SmallBuildingInfoPopup>();
        smallInfoPopup.SetPlayer(player);
        // Building info variant: player, level, then kind.
        smallInfoPopup.SetLevel(currentLevel);
        smallInfoPopup.SetBuildingKind(buildingKind);
        smallInfoPopup.onClose = onCloseAction;
        smallInfoPopup.StartAnimation();
    }

    public static void ShowSmallBuildingPopup(BuildingKind buildingKind, SessionPlayer player, Action action = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SmallBuildingPopup));
        // Same small-popup setup for a building kind.
        SmallBuildingPopup smallBuildingPopup = NGUITools.AddChild(PopupPanelNoResize, popupPrefab.gameObject).GetComponent<SmallBuildingPopup>();
        smallBuildingPopup.SetPlayer(player);
        smallBuildingPopup.SetBuildingKind(buildingKind);
        smallBuildingPopup.onClose = action;
        smallBuildingPopup.StartAnimation();
    }

    public static void ShowSmallSpellPopup(SpellKind spellKind, SessionPlayer player, Action action = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SmallSpellPopup));
        // Same small-popup setup for a spell kind.
        SmallSpellPopup smallSpellPopup = NGUITools.AddChild(PopupPanelNoResize, popupPrefab.gameObject).GetComponent<SmallSpellPopup>();
        smallSpellPopup.SetPlayer(player);
        smallSpellPopup.SetSpellKind(spellKind);
        smallSpellPopup.onClose = action;
        smallSpellPopup.StartAnimation();
    }    
    
    public static void ShowSmallItemPopup(string spriteName, string text, Action action = null) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SmallItemPopup));
        // Unlike the other small popups, this one goes under the resizing PopupPanel.
        SmallItemPopup smallItemPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SmallItemPopup>();
        smallItemPopup.SetItem(spriteName, text);
        smallItemPopup.onClose = action;
        smallItemPopup.StartAnimation();
    }

    public static void ShowStatisticsPopup(StatisticsFinishState finishState, Action onClose, Action onPrepare, Action onRestart, string comment) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(StatisticsPopup));
        StatisticsPopup statisticsPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<StatisticsPopup>();
        statisticsPopup.SetFinishState(finishState);
        // The three callbacks go through SetActions instead of the onClose field.
        statisticsPopup.SetActions(onClose, onPrepare, onRestart);
        statisticsPopup.StartAnimation();
    }

    public static void ShowWaitingRubyPopup(Action onClose = null)
    {
        // Only one waiting popup exists at a time. While it exists, further calls are ignored,
        // including their onClose, and it shows the ruby count captured at creation.
        if(waitingRubyPopup == null) {
            Debug.Log("ShowWaitingRubyPopup - instantiating");
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (WaitingRubyPopup));
            waitingRubyPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<WaitingRubyPopup>();
            waitingRubyPopup.SetRubies(Session.IntegrationService.Get(WealthType.RUBIES));
            waitingRubyPopup.onClose = onClose;
            waitingRubyPopup.StartAnimation();
        } else {
            Debug.Log("ShowWaitingRubyPopup - already exists");
            return;
        }

    }

    public static void ShowCollectArtifactPopup(Artifact artifact, ArtifactCollectType collectType) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (CollectArtifactPopup));
        CollectArtifactPopup collectArtifactPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<CollectArtifactPopup>();
        // Guards against a prefab without a CollectArtifactPopup component. That case is logged
        // instead of throwing.
        if(collectArtifactPopup == null) {
            Debug.LogError("Cannot find CollectArtifactPopup");
        } else {
            collectArtifactPopup.SetArtifact(artifact, collectType);
            collectArtifactPopup.StartAnimation();
        }
    }

    public static void TakeScreenshot()
    {
        // Reads the backing field rather than the GuiPrefabs property, so the prefabs must already
        // have been found by an earlier access.
        guiPrefabs.TakeScreenshot();
    }

    public static void ShowSharpenPopup(Artifact item, Action onProcessDone) {
        // Sharpening needs the level to be below the config's maximum and durability above zero.
        // Zero durability leads to the repair offer; maximum level leads to the max-level notice.
        if((int) item.Level < item.Config.MaxArtifactLevel) {
            if(item.Durability > 0) {
                IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (SharpenPopup));
                // The cursor is reset before the sharpen popup opens.
                ArtifactItemSlot.UpdateCursor(true);
                SharpenPopup sharpenPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SharpenPopup>();
                sharpenPopup.SetArtifact(item);
                sharpenPopup.SetAction(onProcessDone);
                sharpenPopup.StartAnimation();
            } else {
                // After a successful repair the sharpen popup is requested again with the same
                // callback, so the flow carries on.
                ShowArtifactPopup(item, null, ArtifactPopup.PopupType.ArtifactSharpenRepair, Localization.Get("SharpenRepair"), Localization.Get("SharpenRepairDescr"), "sharpen-blue", true, false, () => ShowSharpenPopup(item, onProcessDone));
            }
        } else {
            // At maximum level onProcessDone becomes the close callback of the notice, so the
            // caller's continuation still runs.
            ShowArtifactPopup(item, onProcessDone, ArtifactPopup.PopupType.ArtifactSharpenMaxLevel, Localization.Get("SharpenMax"), Localization.Get("SharpenMaxDescr"), "sharpen-orange");
        }
    }

    public static void OpenRepairPopup(Artifact item, Action onCloseAction = null, Action onRepairSuccess = null) 
    {
        if(item == null) {
            return;
        }
        // Wraps the caller's close callback so the cursor reset always follows it, whichever popup
        // is shown.
        Action removeCursor = () => {
            if (onCloseAction != null)
                onCloseAction();
            ArtifactItemSlot.UpdateCursor(true);
        };

        // Any durability above 0.9999 counts as full. With 0.99995 the fully-repaired notice opens
        // instead of the repair popup.
        if(item.Durability > 0.9999f) {
            ShowArtifactPopup(item, removeCursor, ArtifactPopup.PopupType.ArtifactFullyRepaired,  Localization.Get("RepairMax"), Localization.Get("RepairMaxDescr"), "repair-orange");
        } else {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (RepairPopup));
            Debug.Log("Removing cursor");
            ArtifactItemSlot.UpdateCursor(true);
            RepairPopup repairPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<RepairPopup>();
            repairPopup.SetArtifact(item);
            repairPopup.onRepairSuccess = onRepairSuccess;
            repairPopup.onClose = removeCursor;
            repairPopup.StartAnimation();
        }
    }

    public static void OpenSellPopup(Artifact item, Action action) 
    {
        if(item == null) {
            return;
        }
        // The cursor is reset before either branch, so it also happens when selling is refused.
        ArtifactItemSlot.UpdateCursor(true);
        // When selling is not allowed, an artifact popup with the CannotSell texts and the gold
        // icon opens, and the caller's action runs on its close.
        if(!item.CanSell(Session.sessionPlayer)) {
            ShowArtifactPopup(item, action, ArtifactPopup.PopupType.ArtifactFullyRepaired, Localization.Get("CannotSell"), Localization.Get("CannotSellDescr"), "gold-icon");
        } else {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (SellPopup));
            SellPopup sellPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SellPopup>();
            sellPopup.SetArtifact(item);
            sellPopup.onClose = action;
            sellPopup.StartAnimation();
        }
    }

    public static void OpenSkillPickPopup(bool withParticles = false, Action onTerminate = null) 
    {
        // Any skill pick panel still tracked is terminated before a new one replaces the
        // reference.
        if(skillPickPanel != null) {
            skillPickPanel.TerminatePopup();
        }

        // When players exist, the camera follows the local hero before the panel appears.
        if(The.Players != null) {
            The.ui.CameraFollowHero(The.Players.Local.Hero, 1f, 2f);
        }

        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (SkillPickPanel));
        skillPickPanel = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SkillPickPanel>();
        // Scaled to 0.8 and started with StartCustomAnimation, which receives the particle flag,
        // instead of StartAnimation.
        skillPickPanel.transform.localScale = Vector3.one * 0.8f;
        skillPickPanel.SetSessionPlayer(Session.GetPlayer());
        skillPickPanel.onTerminate = onTerminate;
        skillPickPanel.StartCustomAnimation(withParticles);
    }

    public static void OpenSkillInfoPopup(SessionPlayer sessionPlayer, Action action = null) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(SkillInfoPopup));
        SkillInfoPopup skillInfoPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SkillInfoPopup>();
        skillInfoPopup.onClose = action;
        skillInfoPopup.SetSessionPlayer(sessionPlayer);
        skillInfoPopup.StartAnimation();
    }

    public static void OpenPopupUnblockPopup(string browserName) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(PopupBlockedPopup));
        // Created once and reused. Any open share-waiting popup is closed so that only one of the
        // pair is visible.
        if(popupBlockedPopup == null) {
            popupBlockedPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<PopupBlockedPopup>();
        }
        Debug.Log("Blocked popup at:" + browserName);
        if(waitingForSharePopup != null) {
            waitingForSharePopup.Close();
        }
        popupBlockedPopup.StartAnimation();
    }

    public static void OpenShareInfoPopup() {
        // Mirrors OpenPopupUnblockPopup: reuses the cached share popup and closes the
        // blocked-popup notice.
        if(waitingForSharePopup == null) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(WaitingForSharePopup));
            waitingForSharePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<WaitingForSharePopup>();
        }
        Debug.Log("OpenShareInfoPopup popup");
        if(popupBlockedPopup != null) {
            popupBlockedPopup.Close();
        }
        waitingForSharePopup.StartAnimation();
    }

    public static void CloseShareInfoPopup() {
        // Closes whichever of the two cached share popups exist and keeps both cached.
        if(waitingForSharePopup != null) {
            waitingForSharePopup.Close();
        }
        if(popupBlockedPopup != null) {
            popupBlockedPopup.Close();
        }
    }

    public static void DestroyConfirmPopup(Building building) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(DestroyConfirmPopup));
        // Without the confirmation prefab the building is destroyed at once, with no confirmation,
        // after logging an error.
        if(popupPrefab != null) {
            DestroyConfirmPopup buyMessagePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<DestroyConfirmPopup>();
            buyMessagePopup.SetBuilding(building);
            buyMessagePopup.StartAnimation();
        } else {
            Debug.LogError("Destroy popup not found!");
            Debug.Log("Destroy building:"+building.buildingKind);
            building.DestroyOwnBuilding();
        }
    }

    /// <summary>
    /// Opens the buy slot popup.
    /// </summary>
	public static void OpenBuySlotPopup(Artifact art = null, Action onSuccess = null)
	{
		IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (ArtifactSlotBuyPopup));
		ArtifactSlotBuyPopup artifactSlotBuyPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ArtifactSlotBuyPopup>();
        // The artifact and success callback, both optional, are set before RefreshData and the
        // animation.
        artifactSlotBuyPopup.SetArtifact(art, onSuccess);
       
        artifactSlotBuyPopup.RefreshData();
        artifactSlotBuyPopup.StartAnimation();
	}

	/// <summary>
	/// Shows the special offer popup.
	/// </summary>
	public static void ShowSpecialOfferPopup(OfferSetup.Offer getOffer)
	{
        // A null offer or one whose kind is None shows nothing.
        if(getOffer == null || getOffer.OfferKind == OfferSetup.OfferKind.None) {
            return;
        }
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (SpecialOfferPopup));
		SpecialOfferPopup specialOfferPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<SpecialOfferPopup>();
		specialOfferPopup.SetOffer(getOffer);
		specialOfferPopup.StartAnimation();

    }

    public static void ConfirmPopup(string headerText, string buttonText = "", System.Action confirmAction = null) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (ConfirmPopup));
        ConfirmPopup messagePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ConfirmPopup>();
        // Button text defaults to empty and the confirm action to null. Both go straight to Init.
        messagePopup.Init(headerText, buttonText, confirmAction);
        messagePopup.StartAnimation();
    }

    public static void MessagePopup(string headerText) {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (MessagePopup));
        MessagePopup messagePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<MessagePopup>();
        // Shows a message with only a header.
        messagePopup.Init(headerText);
        messagePopup.StartAnimation();
    }

    private static DuelRequestPopup duelRequestPopup;
    public static void DuelRequestPopup(string friendUid)
	{
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) { 
            ShowCheckAssetsLoadedPopup(()=>DuelRequestPopup(friendUid));
            return;
        };

        // The duel request popup is created once and reused. Each call points it at the new friend
        // uid and animates it again.
        if(duelRequestPopup == null) {
		    IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (DuelRequestPopup));
            duelRequestPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<DuelRequestPopup>();
        }
        duelRequestPopup.SetFriendUid(friendUid);
        duelRequestPopup.StartAnimation();
    }

    private static DuelPickRacePopup duelPickRacePopup;
    public static void DuelPickRacePopup(string friendUid, string gameId, bool isHost)
	{
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) { 
            ShowCheckAssetsLoadedPopup(()=>DuelPickRacePopup(friendUid, gameId, isHost));
            return;
        };

        // Cached and reused. Host flag, game id and opponent uid are set on every call before
        // animating.
        if(duelPickRacePopup == null) {
		    IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (DuelPickRacePopup));
            duelPickRacePopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<DuelPickRacePopup>();
        }
		duelPickRacePopup.SetHost(isHost);
		duelPickRacePopup.SetGameId(gameId);
		duelPickRacePopup.SetEnemyFriendUid(friendUid);
        duelPickRacePopup.StartAnimation();
    }

    public static void CreateDuelPopup(FriendInfo friendInfo, Action onClose = null) 
    {
        if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) { 
            ShowCheckAssetsLoadedPopup(()=>CreateDuelPopup(friendInfo, onClose));
            return;
        };

		IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (CreateDuelPopup));
        CreateDuelPopup createDuelPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<CreateDuelPopup>();
        createDuelPopup.SetFriendInfo(friendInfo);
        // StartDuel is called before the close callback is set and before the animation starts.
        createDuelPopup.StartDuel();
        createDuelPopup.onClose = onClose;
        createDuelPopup.StartAnimation();
    }

	public static bool ShowLanguagesPopup(Action onClose, LanguagePickerPopup popupBackupPrefab)
	{
		IngamePopup popupPrefab;

		// A backup prefab that is passed in is used as it is. Otherwise the library prefab is
		// used, and a missing one returns false.
		if (popupBackupPrefab == null)
		{
			popupPrefab = PrefabLibrary.GetPopup(typeof (LanguagePickerPopup));
			if (popupPrefab == null)
			{
				return false;
			}
		}
		else
		{
			popupPrefab = popupBackupPrefab;
		}

		LanguagePickerPopup languagePickerPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<LanguagePickerPopup>();
		languagePickerPopup.onClose = onClose;
		languagePickerPopup.StartAnimation();
		return true;
	}

	public static void WaitingDuelPopup(string friendUid, Action onClose = null)
	{
		if(!AssetBundleLoader.IsPackLoaded(Pack.Network)) { 
            ShowCheckAssetsLoadedPopup(()=>WaitingDuelPopup(friendUid, onClose));
            return;
        };

        // The cached popup is reused, and each call replaces both its friend uid and its close
        // callback.
        if(waitingDuelPopup == null) {
            IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (WaitingDuelPopup));
            waitingDuelPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<WaitingDuelPopup>();
        }
        waitingDuelPopup.SetFriendUid(friendUid);
  		waitingDuelPopup.onClose = onClose;
        waitingDuelPopup.StartAnimation();
	}

    public static void ShowPaymentErrorPopup () {
		IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (PaymentErrorPopup));
		PaymentErrorPopup paymentPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<PaymentErrorPopup>();
		// Opens the payment error popup with no extra setup.
		paymentPopup.StartAnimation();
    }


	public static void ShowKeyboardSettingsPopup () {
		IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof (KeyboardSettingsPopup));
		// Opens the keyboard settings popup with no extra setup.
		KeyboardSettingsPopup keyboardPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<KeyboardSettingsPopup>();
		keyboardPopup.StartAnimation();
    }

    public static void AddPopupQueue(Action showPopupAction) 
    {
        // Null actions are not queued, but the run check below still happens for them.
        if(showPopupAction != null) 
        {
            popupQueue.Add(showPopupAction);
        }

        // Runs at once only when the queue holds exactly one action after adding. From empty, A
        // runs and is removed right away, so a later B also runs at once. Actions wait only if
        // added while another is still queued, and RunPopupQueue must then be called to advance.
        if(popupQueue != null && popupQueue.Count == 1) //If only one in the queue we need to invoke first popup
        {
            RunPopupQueue();
        }
    }

    public static void RunPopupQueue() 
    {
        if(popupQueue != null && popupQueue.Count > 0) 
        {
            // The head is removed only after Invoke returns. An action that calls RunPopupQueue
            // itself would run again, and if it throws it stays at the head.
            popupQueue[0].Invoke();
            popupQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Method that should be called from gui's OnGUI call before drawing any 
    /// GUI element to ensure that UI is resized and draw correctly
    /// </summary>
    public static void SetGuiMatrix()
    {
        // Scales IMGUI drawing by resizeKoef on x and y only. With a factor of 1.40625, a 100-unit
        // wide rect is drawn 140.625 pixels wide.
        GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (resizeKoef,
                                                                                    resizeKoef,
                                                                                    1));
    }

    public static TextAnimation SpawnDamageText(Vector3 spawnPosition) {
        // Floating text appears only at Medium quality or above. Otherwise null is returned, and
        // callers must handle that.
        if(QualityDetection.IsAtleast(Quality.Medium)) {
            // PanelCenter is evaluated before guiPrefabs, so the property lookup has filled the
            // field by the time it is read.
            TextAnimation text = NGUITools.AddChild(PanelCenter, guiPrefabs.floatingTextRedPrefab.gameObject).GetComponent<TextAnimation>();
            text.SetPosition(spawnPosition);
            text.StartAnimation(true);
            text.SetText(string.Empty, false);
            return text;
        }
        return null;
    }

    public static TextAnimation SpawnExpText(Vector3 spawnPosition) {
        if(QualityDetection.IsAtleast(Quality.Medium)) {
            // Same as SpawnDamageText but with the purple text prefab.
            TextAnimation text = NGUITools.AddChild(PanelCenter, guiPrefabs.floatingTextPurplePrefab.gameObject).GetComponent<TextAnimation>();
            text.SetPosition(spawnPosition);
            text.StartAnimation(true);
            text.SetText(string.Empty, false);
            return text;
        }
        return null;
    }

    public static TextAnimation SpawnYellowText(Vector3 spawnPosition, GameResources resources) {
        if(QualityDetection.IsAtleast(Quality.Medium)) {
            TextAnimation text = NGUITools.AddChild(PanelCenter, guiPrefabs.floatingTextPrefab.gameObject).GetComponent<TextAnimation>();
            text.SetPosition(spawnPosition);
            // Starts with false instead of true and sets the text at once. A total of 25 displays
            // as "+25".
            text.StartAnimation(false);
            text.SetText("+" + resources.GetTotalResources(), true);
            return text;
        }
        return null;
    }
    public static void ShowFriendActionPanel(List<FriendInfo> friendsToInvite, Action<List<FriendInfo>> action ) 
    {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(InviteFriendsPopup));
        InviteFriendsPopup inviteFriendsPopup =  NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<InviteFriendsPopup>();
        inviteFriendsPopup.SetFriends(friendsToInvite);
        // The invite callback receives the list of friends chosen in the popup.
        inviteFriendsPopup.inviteAction = action;
        inviteFriendsPopup.StartAnimation();
    }

    public static void OpenReportPopup() {
        IngamePopup popupPrefab = PrefabLibrary.GetPopup(typeof(ReportBugPopup));
        // Opens the bug report popup with no extra setup.
        ReportBugPopup reportBugPopup = NGUITools.AddChild(PopupPanel, popupPrefab.gameObject).GetComponent<ReportBugPopup>();
        reportBugPopup.StartAnimation();
    }
}
