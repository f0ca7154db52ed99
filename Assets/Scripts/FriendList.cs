/*
 * Runs a docking panel at the bottom of the screen. The panel slides between a collapsed and an
 * expanded position and switches between an info view, a chat view, a paged strip of friend tiles
 * and a pre-chat button. Awake registers the static instance, wires the panel's buttons through
 * UIEventListener, creates the chat window and collapses the panel instantly. Resize works out
 * from the screen width how many tiles fit; SetSkip clamps the paging offset and updates the arrow
 * buttons; UpdateFriendList then reuses, shows, hides or creates FriendButton tiles for the
 * visible page. SetPanelState is the one place views change, and every call ends by refreshing
 * button availability through UpdateFriendSupported.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendList : MonoBehaviour
{
    /// <summary>
    /// Slid and faded between y 0 and y -windowHeight, but only when maxMinObject is not assigned.
    /// </summary>
    public GameObject movingPanel;
    public FriendButton extistingFriendButtonPrefab;
    public FriendButton newFriendButtonPrefab;
    public GameObject existingFriendsPanel;
    public GameObject chatPanel;
    public UISprite FriendListBackground;
    public UIButton prevButton;
    public UIButton prevBigButton;
    public UIButton nextButton;
    public UIButton nextBigButton;
    public UIButton duelButton;
    public UIButton duelButtonBig;
    public GameObject starsPanelLeft;
    public UIButton inviteFriends;
    public UIButton massSendButton;
    public UIButton toggleChatFriendsButton;
    public UIButton ShowChatButton;
    public UIButton ShowFriendsButton;
    public UIButton maxMinButton;
    public UIButton soundButton;
    public UIButton pinButton;
    public UIButton profileButton;
    public GameObject prechatButtonPanel;
    public UIButton prechatButton;

    public enum PanelState
    {
        Info,
        Chat,
        Friends,
        PreChat
    };

    public BoxCollider windowBgCollider;
    /// <summary>
    /// When assigned, this object moves instead of movingPanel, between y 0 and y windowHeight at z
    /// -50, with no fade and no main-menu tweening.
    /// </summary>
    public GameObject maxMinObject;
    public ChatWindow chatWindowPrefab;

    [NonSerialized]
    internal ChatWindow chatWindow;

    /// <summary>
    /// Tile i shows friend i and is visible only while skip &lt;= i &lt; skip + maxItemCount.
    /// </summary>
    List<FriendButton> friendButtonsList = new List<FriendButton>();
    /// <summary>
    /// Index of the first friend shown in the strip; it is changed only through SetSkip.
    /// </summary>
    int skip;
    PanelState panelState = PanelState.Info;

    public enum SoundType
    {
        Minimize,
        Maximize        
    };

    public AudioClip minimizeSound;
    public AudioClip maximizeSound;
    /// <summary>
    /// While pinned, the max/min button is disabled and Minimize skips its animated branch, but an
    /// instant Minimize still applies.
    /// </summary>
    bool pinned;
    /// <summary>
    /// The animated paths set this only when their tween finishes, so during an animation it still
    /// holds the previous state.
    /// </summary>
    bool minimized = false;
    [NonSerialized]
    internal bool muted;

    /// <summary>
    /// Distance between neighbouring tile centres, also used by Resize to work out how many tiles
    /// fit.
    /// </summary>
    int spacing = 144;
    /// <summary>
    /// Recomputed in UpdateFriendList before any tile is placed, so the row is centred on x 0: with
    /// 6 tiles it is -(5 * 144) / 2 = -360, which puts the slots at -360, -216, …, 360.
    /// </summary>
    int paddingX = -359;
    int paddingY = 115;
    /// <summary>
    /// Tile slots per page; Resize recalculates it from the screen width and the friend count.
    /// </summary>
    int maxItemCount = 6;

    [NonSerialized]
    internal float minMaxAnimTime = 0.25f;

    [NonSerialized]
    internal int windowWidth = 800;
    [NonSerialized]
    internal int windowHeight = 203;

    static FriendList instance = null;

    public static void SetInstance(FriendList newInstance)
    {
        instance = newInstance;
    }

    public static FriendList GetInstance()
    {
        return instance;
    }

    void OnDestroy()
    {
        // Clears the static instance only if it still points to this panel, so a newer panel that
        // is already registered stays registered.
        if (GetInstance() == this)
        {
            SetInstance(null);
        }
    }

    /// <summary>
    /// Hides the whole panel when the partner config disables chat, but still configures the
    /// buttons below. Invite and mass-send are shown only when an integration service exists and
    /// supports friends; otherwise the friends button is hidden. In the supported case the
    /// friend-related buttons are enabled only with at least one friend, and the chat button only
    /// when The.Multiplayer is not null.
    /// </summary>
    internal void UpdateFriendSupported()
    {
        if (PartnerSetup.CurrentPartnerConfig.ChatDisabled)
        {
            NGUITools.SetActive(gameObject, false);
        }

        if (!Session.IntegrationServiceExists() || !Session.IntegrationService.IsFriendsSupported())
        {
            NGUITools.SetActive(inviteFriends.gameObject, false);
            NGUITools.SetActive(massSendButton.gameObject, false);
         
            if (toggleChatFriendsButton != null)
            {
                NGUITools.SetActive(toggleChatFriendsButton.gameObject, true);
            }

            if (ShowChatButton != null)
            {
                NGUITools.SetActive(ShowChatButton.gameObject, true);
            }

            if (ShowFriendsButton != null)
            {
                NGUITools.SetActive(ShowFriendsButton.gameObject, false);
            }
        }
        else
        {
            NGUITools.SetActive(inviteFriends.gameObject, true);
            NGUITools.SetActive(massSendButton.gameObject, true);

            if (toggleChatFriendsButton != null)
            {
                NGUITools.SetActive(toggleChatFriendsButton.gameObject, true);
            }

            if (ShowChatButton != null)
            {
                NGUITools.SetActive(ShowChatButton.gameObject, true);
            }

            if (ShowFriendsButton != null)
            {
                NGUITools.SetActive(ShowFriendsButton.gameObject, true);
            }

            if (toggleChatFriendsButton != null)
            {
                UIUtils.SetEnabled(toggleChatFriendsButton.transform, Session.IntegrationService.GetFriends().Count > 0);
            }
            if (ShowChatButton != null)
            {
                UIUtils.SetEnabled(ShowChatButton.transform, The.Multiplayer != null);
            }
            if (ShowFriendsButton != null)
            {
                UIUtils.SetEnabled(ShowFriendsButton.transform, Session.IntegrationService.GetFriends().Count > 0);
            }
        }

        SetToggleButtonLabel();
    }

    void SetToggleButtonLabel()
    {
        if (toggleChatFriendsButton != null)
        {
            UILabel label = toggleChatFriendsButton.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                if (panelState == PanelState.Chat || !Session.IntegrationServiceExists() || !Session.IntegrationService.IsFriendsSupported())
                {
                    label.text = Localization.Get("GoToChat");
                }
                else
                {
                    label.text = Localization.Get("GoToFriends");
                }
            }
        }
    }

    void UpdateButtonsState()
    {
        UpdateFriendSupported();
    }

    void Awake()
    {
        // Registered first so that code reached from the calls below already finds this panel
        // through GetInstance.
        SetInstance(this);
        UpdateButtonsState();
        // Starts collapsed at once, with no tween or sound.
        Minimize(true, true);
        // The chat window is instantiated under chatPanel and left inactive here.
        chatWindow = NGUITools.AddChild(chatPanel, chatWindowPrefab.gameObject).GetComponent<ChatWindow>(); ;
        NGUITools.SetActive(chatWindow.gameObject, false);

        UIEventListener.Get(maxMinButton.gameObject).onClick = ToggleMaximizeMinimize;
        if (duelButton != null)
        {
            // With chat disabled, the duel buttons' parent objects are hidden, and starsPanelLeft
            // is shown in their place, but only when duelButtonBig is assigned.
            if (PartnerSetup.CurrentPartnerConfig.ChatDisabled)
            {
                NGUITools.SetActive(duelButton.transform.parent.gameObject, false);
                if (duelButtonBig != null)
                {
                    NGUITools.SetActive(duelButtonBig.transform.parent.gameObject, false);
                    NGUITools.SetActive(starsPanelLeft, true);
                }
                
            }
            else
            {
                NGUITools.SetActive(duelButton.transform.parent.gameObject, true);
                if (duelButtonBig != null)
                {
                    NGUITools.SetActive(duelButtonBig.transform.parent.gameObject, true);
                    NGUITools.SetActive(starsPanelLeft, false);
                }
            }
            UIEventListener.Get(duelButton.gameObject).onClick = delegate(GameObject a)
            {
                GuiBase.ShowQuickPlayPopup();
            };
            if (duelButtonBig != null)
            {
                UIEventListener.Get(duelButtonBig.gameObject).onClick = delegate(GameObject a)
                {
                    GuiBase.ShowQuickPlayPopup();
                };
            }
        }

        UIEventListener.Get(inviteFriends.gameObject).onClick = delegate(GameObject a)
        {
            Session.IntegrationService.InviteFriends();
        };

        UIEventListener.Get(prechatButton.gameObject).onClick = delegate(GameObject a)
        {
            The.Multiplayer.SetPlayerInfo();
        };

        // Clicking the background expands the panel, and so does hovering over it; the hover state
        // is ignored, so the pointer leaving also calls Maximize.
        UIEventListener.Get(windowBgCollider.gameObject).onClick = MaximizeClick;
        UIEventListener.Get(windowBgCollider.gameObject).onHover = MaximizeHover;

        UIEventListener.Get(profileButton.gameObject).onClick = delegate(GameObject a)
        {
            GuiBase.ShowProfilePanelPopup();
        };

        // Pinning forces the panel open and locks the max/min button; unpinning unlocks it and
        // collapses the panel with the animation.
        UIEventListener.Get(pinButton.gameObject).onClick = delegate(GameObject a)
        {
            pinned = !pinned;

            if (pinned)
            {
                pinButton.tweenTarget.SetSpriteName("unpin");
                maxMinButton.SetNewState(UIButtonColor.State.Disabled);
                maxMinButton.collider.enabled = false;
                // Forced, so the tween and sound play even if the panel is already expanded.
                Maximize(true);
            }
            else
            {
                pinButton.tweenTarget.SetSpriteName("pin");
                maxMinButton.SetNewState(UIButtonColor.State.Normal); 
                maxMinButton.collider.enabled = true;
                Minimize();
            }
        };

        // The mute flag is read only by PlaySound.
        UIEventListener.Get(soundButton.gameObject).onClick = delegate(GameObject a)
        {
            muted = !muted;

            if (muted)
            {
                soundButton.tweenTarget.SetSpriteName("sound-off");
            }
            else
            {
                soundButton.tweenTarget.SetSpriteName("sound-on");
            }
        };

        // The small arrows move the strip by one friend and the big arrows by a full page; SetSkip
        // clamps the result.
        UIEventListener.Get(prevButton.gameObject).onClick = delegate(GameObject a)
        {
            SetSkip(skip - 1);
        };

        UIEventListener.Get(prevBigButton.gameObject).onClick = delegate(GameObject a)
        {
            SetSkip(skip - maxItemCount);
        };        
        
        UIEventListener.Get(nextButton.gameObject).onClick= delegate(GameObject a)
        {
            SetSkip(skip + 1);
        };

        UIEventListener.Get(nextBigButton.gameObject).onClick = delegate(GameObject a)
        {
            SetSkip(skip + maxItemCount);
        };

        UIEventListener.Get(massSendButton.gameObject).onClick = delegate(GameObject a)
        {
            // UpdateFriendList is passed as the callback so the tiles can be redrawn after the
            // gifts are sent.
            GuiBase.SendMassGift(UpdateFriendList);
        };

        if (toggleChatFriendsButton != null)
        {
            // Goes to chat from the friends view, or whenever friends are unsupported; from any
            // other view it goes to friends.
            UIEventListener.Get(toggleChatFriendsButton.gameObject).onClick = delegate(GameObject a)
            {
                if (panelState == PanelState.Friends || !Session.IntegrationService.IsFriendsSupported())
                {
                    SetPanelState(PanelState.Chat);
                }
                else 
                {
                    SetPanelState(PanelState.Friends);
                }
            };
        }
        if (ShowChatButton != null)
        {
            UIEventListener.Get(ShowChatButton.gameObject).onClick = delegate(GameObject a)
            {
                SetPanelState(PanelState.Chat);
            };
        }
        if (ShowFriendsButton != null)
        {
            UIEventListener.Get(ShowFriendsButton.gameObject).onClick = delegate(GameObject a)
            {
                SetPanelState(PanelState.Friends);
            };
        }

        Resize();
    }

    /// <summary>
    /// Decides by the minimized flag, which changes only when a tween ends, so a press during an
    /// animation acts on the state before it.
    /// </summary>
    private void ToggleMaximizeMinimize(GameObject go)
    {
        if (minimized)
            Maximize();
        else Minimize();
    }

    /// <summary>
    /// An instant call snaps the panel collapsed, and only a forced call does so when minimized is
    /// already true. An animated call runs only while the panel is expanded and not pinned; forced
    /// alone does not bypass that check.
    /// </summary>
    internal void Minimize(bool forced = false, bool instant = false)
    {
        // Resize runs first so the background width and tile count match the current screen.
        Resize();

        if (forced || !minimized)
        {
            if (instant)
            {
                // Turns the max/min arrow 180 degrees to mark the collapsed state.
                maxMinButton.tweenTarget.transform.eulerAngles = new Vector3(0, 0, -180);
                minimized = true;

                if (maxMinObject == null)
                {
                    movingPanel.transform.localPosition = new Vector3(0, -windowHeight);
                    if (MainMenu.GetInstance() != null)
                    {
                        // Moves the main-menu button panel back to its start position.
                        MainMenu.GetButtonPanel().StartPosition();        
                    }
                }
                else
                {
                    maxMinObject.transform.localPosition = new Vector3(
                        0, 0, -50);
                }
            }
            else if (!minimized && !pinned)
            {
                maxMinButton.tweenTarget.transform.eulerAngles = new Vector3(0, 0, -180);
                PlaySound(SoundType.Minimize);          
                if (maxMinObject == null)
                {
                    // Fades to half alpha while sliding down by windowHeight.
                    TweenAlpha.Begin(movingPanel, minMaxAnimTime, 0.5f);
                    TweenPosition pos = TweenPosition.Begin(movingPanel,
                        minMaxAnimTime,
                        new Vector3(0, -windowHeight));
                    pos.onFinished.Set(delegate()
                    {
                        minimized = true;
                    }, true);

                    // Moves the main-menu buttons and logo to their start positions in step with
                    // the panel.
                    if (MainMenu.GetInstance() != null)
                    {
                        MainMenu.GetButtonPanel().TweenToStartPosition(minMaxAnimTime);
                        MainMenu.GetButtonPanel().TweenLogoToStartPosition(
                            MainMenu.GetInstance().startLogoObject,
                            minMaxAnimTime);
                    }
                }
                else
                {
                    TweenPosition pos = TweenPosition.Begin(maxMinObject, minMaxAnimTime,
                        new Vector3(0, 0, -50));
                    pos.onFinished.Set(delegate()
                    {
                        minimized = true;
                    }, true);
                }
            }            
        }
    }

    void MaximizeClick(GameObject go)
    {
        Maximize();
    }

    void MaximizeHover(GameObject go, bool state)
    {
        Maximize();
    }

    /// <summary>
    /// Unlike Minimize, this ignores pinned. The animated branch runs when forced or collapsed;
    /// chat input focus is requested both here and again when the tween finishes.
    /// </summary>
    internal void Maximize(bool forced = false)
    {
        Resize();

        if (forced || minimized)
        {
            maxMinButton.tweenTarget.transform.eulerAngles = new Vector3(0, 0, 0);
            PlaySound(SoundType.Maximize);

            if (maxMinObject == null)
            {
                TweenAlpha.Begin(movingPanel, minMaxAnimTime, 1f);
                TweenPosition pos = TweenPosition.Begin(movingPanel,
                    minMaxAnimTime,
                    new Vector3(0, 0));
                pos.onFinished.Set(delegate()
                {
                    minimized = false;

                    if (panelState == PanelState.Chat)
                    {
                        chatWindow.chatInput.Focus();
                    }
                }, true);

                if (MainMenu.GetInstance() != null)
                {
                    MainMenu.GetButtonPanel().TweenToMaxPosition(minMaxAnimTime);
                    MainMenu.GetButtonPanel().TweenLogoToMaxPosition(
                        MainMenu.GetInstance().startLogoObject,
                        minMaxAnimTime);
                }
            }
            else
            {
                TweenPosition pos = TweenPosition.Begin(maxMinObject, minMaxAnimTime,
                    new Vector3(0, windowHeight, -50));
                pos.onFinished.Set(delegate()
                {
                    minimized = false;

                    if (panelState == PanelState.Chat)
                    {
                        chatWindow.chatInput.Focus();
                    }
                }, true);
            }            
        }

        // Focuses the chat input even when nothing moves, for example when the panel is already
        // open.
        if (panelState == PanelState.Chat)
        {
            chatWindow.chatInput.Focus();
        }
    }

    /// <summary>
    /// Sets the player info, hides the friends and pre-chat panels, shows the chat panel, and then
    /// re-lays out the chat window, the anchors and the panel.
    /// </summary>
    void ShowChat()
    {
        The.Multiplayer.SetPlayerInfo();
        NGUITools.SetActive(existingFriendsPanel, false);
        NGUITools.SetActive(prechatButtonPanel, false);
        NGUITools.SetActive(chatPanel, true);
        chatWindow.Resize();

        UIOptimizedAnchor.OnResize();

        Resize();
    }

    /// <summary>
    /// Shows only the friend strip, then re-lays it out and redraws the tiles.
    /// </summary>
    void ShowFriends()
    {
        NGUITools.SetActive(existingFriendsPanel, true);
        NGUITools.SetActive(chatPanel, false);
        NGUITools.SetActive(prechatButtonPanel, false);

        Resize();
        UpdateFriendList();
    }

    /// <summary>
    /// Clamps the offset to [0, friendCount - maxItemCount] and disables whichever arrow pair has
    /// reached its end. For example, with 10 friends and 6 slots, SetSkip(7) gives 4 and disables
    /// next, and SetSkip(-3) gives 0 and disables prev.
    /// </summary>
    void SetSkip(int newSkip)
    {
        // Without an integration service, the offset, the arrows and the tiles are all left
        // unchanged.
        if (!Session.IntegrationServiceExists())
        {
            return;
        }

        newSkip = Mathf.Max(0, newSkip);
        int friendCount = Session.IntegrationService.GetFriends().Count;
        newSkip = Mathf.Min(friendCount - maxItemCount, newSkip);

        skip = newSkip;

        if (skip == 0)
        {
            prevButton.SetNewState(UIButtonColor.State.Disabled);
            prevBigButton.SetNewState(UIButtonColor.State.Disabled);
            prevButton.collider.enabled = false;
            prevBigButton.collider.enabled = false;
        }
        else
        {
            prevButton.SetNewState(UIButtonColor.State.Normal);
            prevBigButton.SetNewState(UIButtonColor.State.Normal);
            prevButton.collider.enabled = true;
            prevBigButton.collider.enabled = true;
        }

        if (skip == friendCount - maxItemCount)
        {
            nextButton.SetNewState(UIButtonColor.State.Disabled);
            nextBigButton.SetNewState(UIButtonColor.State.Disabled);
            nextButton.collider.enabled = false;
            nextBigButton.collider.enabled = false;
        }
        else
        {
            nextButton.SetNewState(UIButtonColor.State.Normal);
            nextBigButton.SetNewState(UIButtonColor.State.Normal);
            nextButton.collider.enabled = true;
            nextBigButton.collider.enabled = true;
        }

        UpdateFriendList();
    }

    /// <summary>
    /// The Caps Lock or Menu key acts as a press of the max/min button by calling its click
    /// listener directly.
    /// </summary>
    void Update()
    {
        if (maxMinButton != null)
        {
            if (Utils.GetKeyDown(KeyCode.CapsLock) ||
                (Utils.GetKeyDown(KeyCode.Menu)))
            {
                maxMinButton.GetComponent<UIEventListener>().onClick(maxMinButton.gameObject);
            }
        }
    }

    /// <summary>
    /// Redraws the friend strip in one of three ways: by laying out tiles already in the list, by
    /// adopting tiles found under existingFriendsPanel, or by creating a first page of tiles.
    /// </summary>
    internal void UpdateFriendList()
    {
        paddingX = -(maxItemCount - 1) * spacing / 2;

        if (friendButtonsList != null && friendButtonsList.Count > 0)
        {
            int childrenCount = 0;
            foreach (FriendButton child in friendButtonsList)
            {
                // A tile outside the window [skip, skip + maxItemCount) is hidden; a tile inside
                // it goes to slot index - skip and is reset.
                if (childrenCount - skip >= maxItemCount || childrenCount < skip)
                {
                    NGUITools.SetActive(child.gameObject, false);
                }
                else
                {
                    NGUITools.SetActive(child.gameObject, true);
                    SetPosition(child, childrenCount - skip);
                    child.Reset();
                }
                childrenCount++;
            }

            // ensure that all children slots are filled
            if (childrenCount - skip < maxItemCount)
            {
                Debug.Log(
                    "Max children:" + maxItemCount + " current " + childrenCount + " skip (" + skip + ")"
                    );

                // we'll add new child on our own
                for (int i = childrenCount; i < maxItemCount + skip; i++)
                {
                    if ( i < Session.IntegrationService.GetFriends().Count)
                    {
                        AddFriendButton(i, skip);
                    }
                }
            }

            return;
        }

        // no children in FriendList. Checking if there are children on existingFriendsPanel
        FriendButton[] currentFriendButtons = existingFriendsPanel.GetComponentsInChildren<FriendButton>();
        // Adopted tiles are placed from slot 0 in child order, whatever the value of skip, and are
        // not given new friend data here.
        if (currentFriendButtons.Length > 0)
        {
            Debug.Log("Children found, but list is empty");
            int childrenCount = 0;
            foreach (FriendButton child in currentFriendButtons)
            {
                SetPosition(child, childrenCount);
                friendButtonsList.Add(child);
                child.Reset();
                childrenCount++;
            }
            return;
        }

        // no children in FriendList, no children in existingFriendsPanel
        AddFriendButtons();
    }

    /// <summary>
    /// Starts a fresh list and creates tiles for friends 0 to maxItemCount - 1, with friend i in
    /// slot i.
    /// </summary>
    private void AddFriendButtons()
    {
        friendButtonsList = new List<FriendButton>();

        for (int friendIndex = 0; friendIndex < maxItemCount; friendIndex++)
        {
            AddFriendButton(friendIndex);
        }
    }

    /// <summary>
    /// The slot is friendIndex - skip, so the tile lands at its place on the current page.
    /// </summary>
    private void AddFriendButton(int friendIndex, int skip = 0)
    {
        FriendButton friend = NGUITools.AddChild(
            existingFriendsPanel, extistingFriendButtonPrefab.gameObject).GetComponent<FriendButton>();

        SetPosition(friend, friendIndex - skip);

        // Throws if friendIndex is not below the friend count; callers check that first.
        friend.SetFriendInfo(Session.IntegrationService.GetFriends()[friendIndex]);

        friendButtonsList.Add(friend);
    }

    /// <summary>
    /// Slot 0 sits at paddingX and each later slot one spacing further right, at z -1. The tile
    /// also gets a reference back to this panel and its slot number.
    /// </summary>
    private void SetPosition(FriendButton friend, int slot)
    {
        friend.transform.localPosition = new Vector3(paddingX + slot * spacing, paddingY, -1);
        
        friend.friendList = this;
        friend.slotNumber = slot;
    }

    /// <summary>
    /// The width in UI units is the screen width divided by resizeKoef. For example, a width of
    /// 1024 gives Floor((1024 - 160) / 144) = 6 tiles, capped at 20 and at the friend count, so 3
    /// friends give 3 slots. The tile count is updated only when an integration service exists.
    /// </summary>
    public void Resize()
    {
        float width = GuiBase.screenWidth / GuiBase.resizeKoef;
        FriendListBackground.width = (int)width;

        if (Session.IntegrationServiceExists())
        {
            maxItemCount = (int)Mathf.Min(20, Mathf.Floor((width - 160) / spacing), Session.IntegrationService.GetFriends().Count);
        }

        switch (panelState)
        {
            case PanelState.Info:
                break;

            case PanelState.Chat:
                if (chatWindow != null)
                {
                    chatWindow.Resize();
                }
                break;

            case PanelState.Friends:
                // In the friends view, a resize returns the strip to the first page and redraws
                // it.
                SetSkip(0);
                UpdateFriendList();
                break;
        }
    }

    /// <summary>
    /// Changing views happens only on an actual change of state, but button availability is
    /// refreshed on every call. PreChat collapses the panel instantly; every other state expands
    /// it.
    /// </summary>
    void SetPanelState(PanelState newPanelState)
    {
        if (panelState != newPanelState)
        {
            panelState = newPanelState;

            switch (panelState)
            {
                case PanelState.Info:
                    Maximize();
                    break;

                case PanelState.Chat:
                    ShowChat();
                    Maximize();
                    break;

                case PanelState.Friends:
                    ShowFriends();
                    Maximize();
                    break;

                case PanelState.PreChat:
                    Minimize(true, true);
                    break;
            }
        }

        UpdateButtonsState();
    }

    /// <summary>
    /// Plays nothing while muted; otherwise plays the clip that matches the sound type.
    /// </summary>
    internal void PlaySound(SoundType soundType)
    {
        if (!muted)
        {
            switch (soundType)
            {
                case SoundType.Minimize:
                    SdUtils.PlaySound(minimizeSound);
                    break;
                case SoundType.Maximize:
                    SdUtils.PlaySound(maximizeSound);
                    break;
            }
        }
    }
    
    /// <summary>
    /// With any friends, this moves to the friends view unless chat is showing. Otherwise only the
    /// pre-chat button panel is shown and the panel collapses instantly.
    /// </summary>
    public void SetPreChat()
    {
        if (Session.IntegrationService.GetFriends().Count > 0)
        {
            EnableFriends();
        }
        else
        {
            NGUITools.SetActive(existingFriendsPanel, false);
            NGUITools.SetActive(chatPanel, false);
            NGUITools.SetActive(prechatButtonPanel, true);

            SetPanelState(PanelState.PreChat);
        }
    }

    /// <summary>
    /// Joins the chat and switches to the chat view, except when the friends view is open.
    /// </summary>
    public void JoinChat()
    {
        chatWindow.Join();

        if (panelState != PanelState.Friends)
        {
            SetPanelState(PanelState.Chat);
        }
    }

    /// <summary>
    /// Switches to the friends view, but never takes over from an open chat view.
    /// </summary>
    public void EnableFriends()
    {
        if (panelState != PanelState.Chat)
        {
            SetPanelState(PanelState.Friends);
        }
    }
}
