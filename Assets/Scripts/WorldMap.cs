/*
 * Builds the scrollable campaign map. On Awake it instantiates the map prefab for the current
 * campaign, collects its level buttons, fits the map to the screen, and registers itself as the
 * static instance that other code reaches through GetInstance. ManualStart, called when the levels
 * page opens, resizes the map, scrolls to the highest unlocked level and places markers for the
 * player and for friends. Each friend's last marker level per campaign is kept in a static
 * dictionary, so it survives across map instances and lets a marker show movement from its
 * previous level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;
using Object = System.Object;

public class WorldMap : MonoBehaviour
{
    public UIScrollView draggablePanel;
    public UIDragScrollView draggableCollider;

    public Transform TopAnchor;

    public GameObject HumanMap;
    public GameObject NatureMap;

    public FriendButton MapFriendPrefab;
    public FriendButton MapMePrefab;

    private UIScrollBar uiScrollBar;
    private List<LevelButtonNew> levelButtonsList = new List<LevelButtonNew>();
    private UITexture currentMapTexture;
    private Transform levelButtons;
    private Transform currentMap;

    /// <summary>
    /// Campaign, then friend uid, to the level index of the last marker placed.
    /// </summary>
    static Dictionary<Campaign, Dictionary<string, int>> friendsPositions = new Dictionary<Campaign, Dictionary<string, int>>();

    private static WorldMap instance;

#pragma warning disable 108,114
    public static void SetInstance(WorldMap newInstance)
#pragma warning restore 108,114
    {
        instance = newInstance;
    }

#pragma warning disable 108,114
    public static WorldMap GetInstance()
#pragma warning restore 108,114
    {
        return instance;
    }

    /// <summary>
    /// Clears the static reference only if it still points here, so a newer map that registered in
    /// its own Awake is not unset.
    /// </summary>
    private void OnDestroy()
    {
        if (GetInstance() == this)
        {
            SetInstance(null);
        }
    }

    private void Awake()
    {
        SetInstance(this);

        // A null campaign config falls back to the human map.
        if (Session.CurrentCampaignConfig != null && Session.CurrentCampaignConfig.Campaign == Campaign.NatureCampaign)
        {
            currentMap = NGUITools.AddChild(draggablePanel.gameObject, NatureMap).transform;
        }
        else
        {
            currentMap = NGUITools.AddChild(draggablePanel.gameObject, HumanMap).transform;
        }

        levelButtons = currentMap.FindChild("LevelButtons");

        // Friend markers are cleared before the new map's buttons are collected; passing true to
        // GetComponentsInChildren also collects buttons on inactive objects.
        LevelButtonNew.ClearFriendsOnMap();

        foreach (var levelButton in currentMap.GetComponentsInChildren<LevelButtonNew>(true))
        {
            levelButtonsList.Add(levelButton);
        }

        currentMapTexture = currentMap.FindChild("Texture").GetComponent<UITexture>();

        ResizeWorldMap();
    }

    internal void SetScroll(UIScrollBar scrollBar)
    {
        uiScrollBar = scrollBar;
        draggablePanel.verticalScrollBar = scrollBar;
    }

    public void ScrollToLevel(int levelIndex)
    {
        var levelButton = GetLevelButton(levelIndex);

        if (levelButton != null)
        {
            // Maps the button's depth to a 0..1 scroll value against a 1536-unit height, then
            // snaps the ends. y = -768 gives 0.5; y = -1300 gives about 0.85, which becomes 1; y =
            // -200 gives about 0.13, which becomes 0. uiScrollBar must have been set through
            // SetScroll first.
            var value = -levelButton.transform.localPosition.y/1536f;
			if (value >0.75f)value = 1.0f;
			if (value <0.25f)value = 0f;

            uiScrollBar.value = value;

            draggablePanel.OnScrollBar();
        }
    }

    /// <summary>
    /// A negative index, such as the -1 returned for a friend with no known position, yields null;
    /// otherwise the first button with a matching levelIndex is returned.
    /// </summary>
    private LevelButtonNew GetLevelButton(int levelIndex)
    {
        if (levelIndex < 0)
        {
            return null;
        }

        foreach (var levelButton in levelButtonsList)
        {
            if (levelButton.levelIndex == levelIndex)
            {
                return levelButton;
            }
        }

        return null;
    }

    internal void ResizeWorldMap()
    {
        if (uiScrollBar != null)
        {
            draggablePanel.ResetPosition();
        }

        // Example: with screenHeight/resizeKoef = 900 and a width of 1024, the clip region is 760
        // high and centred at y = -380, and the top anchor sits at (760 - 140) / 2 = 310. The
        // level buttons keep scale 1, and the texture becomes 1024 by 1536, since its height is
        // set to 1.5 times the width. The drag collider is centred at y = -768 so it covers the
        // texture.
        float topAnchorHeight = 140; // Anchor, which is placed at the top
        float coll = GuiBase.screenHeight/GuiBase.resizeKoef - topAnchorHeight;
        float worldWidth = GuiBase.screenWidth/GuiBase.resizeKoef;

        draggablePanel.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, (-coll/2f), worldWidth, coll);
        TopAnchor.localPosition = new Vector3(0, (coll - topAnchorHeight)/2f, 0);
        levelButtons.localScale = new Vector2(worldWidth/1024, worldWidth/1024);

        currentMapTexture.width = (int) worldWidth;
        currentMapTexture.height = (int) (worldWidth*1.5f);

        BoxCollider boxCollider = draggableCollider.GetComponent<BoxCollider>();
        boxCollider.center = new Vector3(0, -currentMapTexture.height/2f, 0);
        boxCollider.size = new Vector3(currentMapTexture.width, currentMapTexture.height, 0);
    }

    /// <summary>
    /// When an integration service exists, the payment service is told the map was left; FadeIn
    /// below mirrors this on entry. The top anchor is then hidden.
    /// </summary>
    public void FadeOut()
    {
        if (Session.IntegrationServiceExists())
        {
            Session.IntegrationService.paymentService.OnLeftCampaignMap();
        }


        if (TopAnchor != null)
        {
            NGUITools.SetActive(TopAnchor.gameObject, false);
        }
    }

    public void FadeIn()
    {
        if (Session.IntegrationServiceExists())
        {
            Session.IntegrationService.paymentService.OnEnteredCampaignMap();
        }
        if (TopAnchor != null)
        {
            NGUITools.SetActive(TopAnchor.gameObject, true);
        }
    }

    /// <summary>
    /// Resizing comes before scrolling, so the scroll value applies to the current clip region.
    /// </summary>
    public void ManualStart()
    {
        if (Session.CurrentLevel == null)
        {
            Session.CurrentLevel = Session.sessionPlayer.DetectNextUnlockedLevel();
        }

        int currLevelIndex = Session.sessionPlayer.GetMaxUnlockedLevel();
        ResizeWorldMap();
        ScrollToLevel(currLevelIndex);
        AddFriendsToMap();
    }

    private void AddFriendsToMap()
    {
        // The player's own marker uses the max unlocked level, or index 25 once endless is
        // unlocked. Friend levels come from each friend's additional data, keyed by the current
        // campaign's enum name, and their markers are placed inside that callback; the player's
        // own uid is skipped in the friend list.
        if (Session.IntegrationServiceExists() && Session.IntegrationService.IsFriendsSupported())
        {
            FriendInfo myInfo = Session.IntegrationService.GetMyInfo();
            int maxUnlockedLevel = Session.sessionPlayer.GetMaxUnlockedLevel();
            if (Session.sessionPlayer.IsEndlessUnlocked())
            {
                maxUnlockedLevel = 25;
            }
            AddFriendToLevel(myInfo, maxUnlockedLevel, true);
            foreach (var friendInfo in Session.IntegrationService.GetFriends())
            {
                if (friendInfo.uid != myInfo.uid)
                {
                    friendInfo.GetAdditionalData((FriendInfoResponse response, FriendInfo thisFriendInfo) =>
                    {
                        if (response.campaigns != null)
                        {
                            string camp = Session.CurrentCampaignConfig.Campaign.ToString();
                            if (response.campaigns.ContainsKey(camp))
                            {
                                int maxCompletedLevel = response.campaigns[camp];
                                AddFriendToLevel(thisFriendInfo, maxCompletedLevel);
                            }
                        }

                    }, false);
                }
            }
        }
    }

    static int GetFriendLastKnownPosition(FriendInfo thisFriendInfo)
    {
        Campaign campaign = Session.CurrentCampaignConfig.Campaign;
        if (friendsPositions.ContainsKey(campaign) && friendsPositions[campaign].ContainsKey(thisFriendInfo.uid))
        {
            return friendsPositions[campaign][thisFriendInfo.uid];
        }

        return -1;
    }

    static void SetFriendLastKnownPosition(FriendInfo thisFriendInfo, int position)
    {
        Campaign campaign = Session.CurrentCampaignConfig.Campaign;
        if (!friendsPositions.ContainsKey(campaign))
        {
            friendsPositions.Add(campaign, new Dictionary<string, int>());
        }
        if (friendsPositions[campaign].ContainsKey(thisFriendInfo.uid))
        {
            friendsPositions[campaign][thisFriendInfo.uid] = position;
        }
        else
        {
            friendsPositions[campaign].Add(thisFriendInfo.uid, position);
        }
    }

    /// <summary>
    /// The previous position is read before the new one is stored. If the old and new buttons both
    /// exist and differ, the marker is added to both, with true on the old button and false on the
    /// new one; otherwise it is added once to the new button with true. An index with no matching
    /// button only logs.
    /// </summary>
    void AddFriendToLevel(FriendInfo friendInfo, int levelIndex, bool me = false)
    {
        int lastKnownPosition = GetFriendLastKnownPosition(friendInfo);

        SetFriendLastKnownPosition(friendInfo, levelIndex);

        LevelButtonNew currentLevelButtonNew = GetLevelButton(lastKnownPosition);
        LevelButtonNew levelButtonNew = GetLevelButton(levelIndex);

        FriendButton markerPrefab = MapFriendPrefab;
        if (me)
        {
            markerPrefab = MapMePrefab;
        }

        if (levelButtonNew != null)
        {
            if (currentLevelButtonNew != null && currentLevelButtonNew != levelButtonNew)
            {
                // moving
                currentLevelButtonNew.AddFriend(markerPrefab, friendInfo, true, me);
                levelButtonNew.AddFriend(markerPrefab, friendInfo, false, me);
            }
            else
            {
                levelButtonNew.AddFriend(markerPrefab, friendInfo, true, me);
            }
        }
        else
        {
            Debug.Log("Not found buttonNew for level:" + levelIndex + "/" + lastKnownPosition);
        }
    }
}
