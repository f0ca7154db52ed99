/*
 * Popup shown while a duel with a friend is pending: it shows the friend's photo and name, and its
 * cancel button sends a duel cancel request, then closes.
 */
using UnityEngine;

public class WaitingDuelPopup : IngamePopup {

    public UISprite Loading;
    public UITexture PhotoTexture;
    public UILabel FriendNameLabel;
    public UIButton CancelDuelButton;

    private FriendInfo friendInfo;
    
    protected override void ManualStart() {
        UIEventListener.Get(CancelDuelButton.gameObject).onClick = a => {
            Debug.Log("Cancel!?");
            Session.IntegrationService.DuelCancelRequest();
            Close();
        };
    }

    public void SetFriendInfo(FriendInfo newFriendInfo)  {
        friendInfo = newFriendInfo;
        // Passes the Loading sprite's object along with the texture and a 100 by 100 size.
        friendInfo.GetPhoto(Loading.gameObject,PhotoTexture,MonsterKind.None,100,100);
        // Trim removes the newline when one part is empty, e.g. "Ann" + "\n" + "" becomes "Ann".
        FriendNameLabel.text = (friendInfo.name+"\n"+friendInfo.lastName).Trim();
    }

    /// <summary>
    /// Looks up the friend by uid through the integration service, then fills the popup via
    /// SetFriendInfo.
    /// </summary>
    public void SetFriendUid(string uid) {
        var friend = Session.IntegrationService.GetFriendInfo(uid);
        SetFriendInfo(friend);
    }
    
}
