/*
 * Popup whose invite button starts the integration service's friend invite and then closes the
 * popup.
 */
using UnityEngine;

public class GiftNotSentInvitePopup : IngamePopup {
    public UIButton inviteButton;

	protected override void ManualStart() {
		UIEventListener.Get(inviteButton.gameObject).onClick = _ => {
			Session.IntegrationService.InviteFriends();
            Close();
		};
	}
}
