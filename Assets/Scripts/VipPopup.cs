/*
 * Popup offering a premium account purchase or a friend invite; each button calls the integration
 * service and then closes the popup.
 */
using UnityEngine;

public class VipPopup : IngamePopup {

    public UIButton VipButton;
    public UIButton InviteFriendsButton;
    public UILabel vipButtonLabel;

    internal void SetText() {
        // Puts the premium_account price into the placeholder of the localized BuyVipForRuby text;
        // ManualStart does not call this, so it runs only when called separately.
        vipButtonLabel.text = string.Format(Localization.Get("BuyVipForRuby"), Session.IntegrationService.GetItemPrice(ItemType.premium_account));
    }

    protected override void ManualStart () {
        // Assigning onClick replaces any handler already set on that button rather than adding
        // another.
        UIEventListener.Get(InviteFriendsButton.gameObject).onClick = a => {
            Session.IntegrationService.InviteFriends();
            Close();
        };
        UIEventListener.Get(VipButton.gameObject).onClick = a => {
            Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account);
            Close();
        };
    }
}
