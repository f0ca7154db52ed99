/*
 * Fills a small friend tile: the photo, name and online marker come from a FriendInfo, then the
 * rating and a lives, gift or VIP marker are set when FriendInfo.GetAdditionalData calls back. A
 * null friend is replaced by a placeholder named with the localized name of the fallback monster
 * kind, with empty last name, photo and uid.
 */
using System;
using UnityEngine;

public class FriendSmallButton : MonoBehaviour
{
    FriendInfo friendInfo;

    public UILabel RatingLabel;
    public UILabel LivesLabel;
    public GameObject RatingPanel;
    public GameObject onlineObject;
    public UILabel FriendFullNameLabel;

    public UISprite Loading;
    public UITexture PhotoTexture;

    /// <summary>
    /// The rating panel and lives label are hidden until the callback decides on them. The name and
    /// last name are joined with a newline, and Trim removes that newline when the last name is
    /// empty.
    /// </summary>
    internal void SetFriendInfo(FriendInfo newFriendInfo, MonsterKind fallBackFace = MonsterKind.None)
    {
        if (newFriendInfo != null)
        {
            friendInfo = newFriendInfo;
            friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, fallBackFace);

            if (onlineObject != null)
            {
                NGUITools.SetActive(onlineObject, newFriendInfo.online);
            }
            FriendFullNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();

            NGUITools.SetActive(RatingPanel, false);
            NGUITools.SetActive(LivesLabel.gameObject, false);

            friendInfo.GetAdditionalData(UpdateAdditionalData, false);
        }
        else
        {
            SetFriendInfo(fallBackFace);
        }
    }

    internal void SetFriendInfo(MonsterKind fallBackFace = MonsterKind.None)
    {
        FriendInfo fallBackFriendInfo = new FriendInfo()
        {
            name = Localization.Get(fallBackFace.ToString()),
            lastName = string.Empty,
            photo = string.Empty,
            uid = string.Empty,
        };

        SetFriendInfo(fallBackFriendInfo, fallBackFace);
    }

    /// <summary>
    /// The rating is shown only when it is positive. For another friend, the gift marker appears
    /// when their lives are below RubySetup.MaxLives and gifts can be sent now; otherwise the label
    /// text is cleared. For the local player, found by reference comparison with GetMyInfo, the
    /// label shows the VIP marker or the life icon with the current lives count. A null response
    /// hides only the rating.
    /// </summary>
    private void UpdateAdditionalData(FriendInfoResponse friendInfoResponse, FriendInfo thisFriendInfo)
    {
        if (friendInfoResponse != null)
        {
            if (friendInfoResponse.rating > 0)
            {
                NGUITools.SetActive(RatingPanel, true);
                RatingLabel.text = friendInfoResponse.rating.ToString();
                RatingLabel.GetComponent<LabelSizeListener>().SetSize();
            }
            else
            {
                NGUITools.SetActive(RatingPanel, false);
            }

            if (onlineObject != null)
            {
                NGUITools.SetActive(onlineObject, friendInfoResponse.online);
            }

			if (Session.IntegrationService.GetMyInfo() != friendInfo)
			{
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
			else 
			{
				if (Session.IntegrationService.IsPremiumAccount()) 
				{
					LivesLabel.text = "[vip]";
				} 
				else 
				{
					LivesLabel.text = "[life] " + Session.IntegrationService.Get(WealthType.LIVES);	
				}

				NGUITools.SetActive(LivesLabel.gameObject, true);
			}
        }
        else
        {
            NGUITools.SetActive(RatingPanel, false);
        }
    }
}
