/*
 * Shows one friend entry. SetFriendInfo fills the photo, name labels and online marker, then
 * requests extra data with UpdateAdditionalData as the callback. That callback shows the rating
 * and, when the friend has fewer than the maximum lives and gifts can be sent now, a gift marker
 * and the send-gift button. Start reapplies any cached response, hides the button panel and hooks
 * the duel, gift and profile buttons to popups for this friend. Rows with a UIToggle report their
 * check state through the CheckboxCallback delegate.
 */
using UnityEngine;

using System;

using AssemblyCSharp;

public class FriendButton : MonoBehaviour
{
    public UILabel RatingLabel;
    public UILabel LivesLabel;
    public GameObject RatingPanel;
    public GameObject onlineObject;
    public UILabel FriendFullNameLabel;
    public UILabel FriendNameLabel;
    public UILabel FriendSurenameLabel;
    public UISprite Loading;
    public UITexture PhotoTexture;
    public UIPanel ButtonPanel;

    public UIButton InviteToDuelButton;
    public UIButton SendGiftButton;
    public UIButton ProfileButton;

    /// <summary>
    /// This is null until SetFriendInfo runs, and every button handler below reads it.
    /// </summary>
    internal FriendInfo friendInfo;
    internal FriendList friendList;
    internal int slotNumber;
    private Action<FriendInfo, bool> checkboxCallback;
    // Use this for initialization
    void Start()
    {
        // This reapplies the cached response. With no friend or no response, it only hides the
        // rating panel.
        UpdateData();

        if (ButtonPanel != null)
        {
            // The panel starts both inactive and fully transparent.
            NGUITools.SetActive(ButtonPanel.gameObject, false);
            ButtonPanel.GetComponent<UIPanel>().alpha = 0f;
        }

        UIEventListener.Get(this.gameObject).onHover = onHover;
        if(InviteToDuelButton != null)
        {
            UIEventListener.Get(InviteToDuelButton.gameObject).onHover = onHover;
        }

        if(SendGiftButton != null)
        {
            UIEventListener.Get(SendGiftButton.gameObject).onHover = onHover;
        }
        if (ProfileButton != null)
        {
            UIEventListener.Get(ProfileButton.gameObject).onHover = onHover;
        }

        if (SendGiftButton != null)
        {
            UIEventListener.Get(SendGiftButton.gameObject).onClick = delegate(GameObject a)
            {
                // After the gift popup's callback runs, this re-requests the friend's extra data,
                // passing true, and refreshes the owning list if one is set.
                GuiBase.SendGiftPopup(delegate()
                {
                    friendInfo.GetAdditionalData(UpdateAdditionalData, true);

                    if (friendList != null)
                    {
                        friendList.UpdateFriendList();
                    }
                }, friendInfo);
            };
        }

        if (InviteToDuelButton != null)
        {
            UIEventListener.Get(InviteToDuelButton.gameObject).onClick = delegate(GameObject a)
            {
                GuiBase.CreateDuelPopup(friendInfo);
            };
        }

        if (ProfileButton != null)
        {
            UIEventListener.Get(ProfileButton.gameObject).onClick = delegate(GameObject a)
            {
                GuiBase.FriendProfilePopup(friendInfo);
            };
        }

        // Rows without a toggle copy the gift button's click handler onto the whole row. The copy
        // must come after that handler is assigned above.
        if (this.gameObject.GetComponent<UIToggle>() == null && SendGiftButton != null)
        {
            UIEventListener.Get(gameObject).onClick = UIEventListener.Get(SendGiftButton.gameObject).onClick;
        }
    }

    public void OnCheck()
    {
        // UIToggle.current is set only while a toggle is notifying, so this works only when called
        // from a toggle's change event.
        bool check = UIToggle.current.value;
        if (checkboxCallback != null)
        {
            checkboxCallback(friendInfo, check);
        }
        else
        {
            Debug.Log("Callback = null");
        }
    }

    void OnTooltip(bool show)
    {
        // The tooltip shows the full name only when no name label is present. Passing null hides
        // the tooltip.
        if (FriendFullNameLabel == null && FriendNameLabel == null && FriendSurenameLabel == null)
        {
            if (show && friendInfo != null)
            {
                UITooltip.ShowText(friendInfo.GetFullName());
            }
            else
            {
                UITooltip.ShowText(null);
            }
        }
    }

    void onHover(GameObject go, bool state)
    {
    }

    /// <summary>
    /// newFriendInfo and Loading must be non-null, since both are dereferenced. The rating panel
    /// and lives label start hidden until UpdateAdditionalData shows them.
    /// </summary>
    internal void SetFriendInfo(FriendInfo newFriendInfo, MonsterKind fallbackFace = MonsterKind.None, int photoW = 100, int photoH = 100)
    {
        friendInfo = newFriendInfo;

        friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, fallbackFace, photoW, photoH);

        if (onlineObject != null)
        {
            NGUITools.SetActive(onlineObject, friendInfo.online);
        }
        if (FriendFullNameLabel != null)
        {
            // Trim drops the newline when the last name is empty, so "Ann" with an empty last name
            // becomes "Ann".
            FriendFullNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
        }
        else
        {
            if (FriendNameLabel != null)
            {
                FriendNameLabel.text = friendInfo.name;
            }
            if (FriendSurenameLabel != null)
            {
                FriendSurenameLabel.text = friendInfo.lastName;
            }
        }

        if (RatingPanel != null)
        {
            NGUITools.SetActive(RatingPanel, false);
        }
        if (LivesLabel != null)
        {
            NGUITools.SetActive(LivesLabel.gameObject, false);
        }

        friendInfo.GetAdditionalData(UpdateAdditionalData);
    }

    internal void CheckboxCheck(System.Collections.Generic.List<FriendInfo> checkedFriends)
    {
        if (GetComponent<UIToggle>() != null) {
            // The toggle reflects whether this friend is in the list, using List.Contains
            // equality.
            GetComponent<UIToggle>().value = checkedFriends.Contains(friendInfo);
        }
    }

    void UpdateAdditionalData(FriendInfoResponse friendInfoResponse, FriendInfo thisFriendInfo)
    {
        // A null response hides the rating panel; otherwise the online state, rating and lives are
        // refreshed.
        if (friendInfoResponse != null)
        {
            if (onlineObject != null)
            {
                NGUITools.SetActive(onlineObject, friendInfoResponse.online);
            }

            SetRating(friendInfoResponse);
            SetLives(friendInfoResponse);
        }
        else
        {
            NGUITools.SetActive(RatingPanel, false);
        }
    }

    void SetLives(FriendInfoResponse friendInfoResponse)
    {
        if (LivesLabel != null)
        {
            // This shows a gift marker when the friend is below the maximum lives and gifts can be
            // sent now. Otherwise only the text is cleared, and the label keeps its current active
            // state.
            if (friendInfoResponse.livesAmount < RubySetup.MaxLives && Session.IntegrationService.LoginData.CanGiftsBeSentNow)
            {
                LivesLabel.text = "[gift]";
                NGUITools.SetActive(LivesLabel.gameObject, true);
            }
            else
            {
                LivesLabel.text = string.Empty;
            }
            
        }
        if (SendGiftButton != null)
        {
            // The send-gift button is shown under the same condition as the gift marker.
            if (friendInfoResponse.livesAmount < RubySetup.MaxLives && Session.IntegrationService.LoginData.CanGiftsBeSentNow)
            {
                NGUITools.SetActive(SendGiftButton.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(SendGiftButton.gameObject, false);
            }

        }
    }

    void SetRating(FriendInfoResponse friendInfoResponse)
    {
        if (RatingPanel != null)
        {
            NGUITools.SetActive(RatingPanel, true);
        }
        if (RatingLabel != null)
        {
            RatingLabel.text = friendInfoResponse.rating.ToString();
        }
    }

    internal void Reset()
    {
        // This reapplies the stored response without a new request, so friendInfo must be set.
        UpdateAdditionalData(friendInfo.friendInfoResponse, friendInfo);
    }

    private void UpdateData()
    {
        if (friendInfo != null)
        {
            UpdateAdditionalData(friendInfo.friendInfoResponse, friendInfo);
        }
        else
        {
            UpdateAdditionalData(null, null);
        }
    }

    public void CheckboxCallback(Action<FriendInfo, bool> checkboxCallback)
    {
        this.checkboxCallback = checkboxCallback;
    }
}
