/*
 * Offers ways to refill lives: converting rubies, buying the premium account, or inviting friends.
 * SetMissingLives fills the labels from current and maximum lives and sets neededRuby, which the
 * life button handler from ManualStart spends, so it has to run before that button is used or
 * neededRuby is still 0.
 */
using UnityEngine;

public class LifePopup : IngamePopup
{
  public UISprite ArtifactIcon;
  public UILabel PopupName;
  public UILabel PopupDescr;
  public UIButton LiveButton;
  public UILabel liveButtonLabel;
  public UILabel livePanelLabel;
  public UIButton VipButton;
  public UIButton InviteFriendsButton;
  public UILabel vipButtonLabel;
  public ResourcesListenerSmall LivesListener;

  private int missingLives;
  private int neededRuby;

  internal void SetMissingLives()
  {
    // Example: with a maximum of 5, 2 lives held and a ratio of 1.5, missingLives is 3 and 4.5
    // rounds up to 5 rubies.
    missingLives = RubySetup.MaxLives - Session.IntegrationService.Get(WealthType.LIVES);
    // Registering itself here means the labels are recomputed whenever the listener's onTimerEnd
    // fires.
    LivesListener.onTimerEnd = SetMissingLives;
    neededRuby = (int)Mathf.Ceil(missingLives * RubySetup.LifeToRubyRatio);
    if (Session.IntegrationService.Get(WealthType.LIVES) > 0)
    {
      PopupName.text = string.Format(Localization.Get("LivesLeft"), Session.IntegrationService.Get(WealthType.LIVES));
      PopupDescr.text = Localization.Get("LivesLeftAddMore");
      NGUITools.SetActive(LivesListener.gameObject, true);
    } else {
      PopupName.text = Localization.Get("NoLives");
      PopupDescr.text = Localization.Get("NoLivesAddMore");
      NGUITools.SetActive(LivesListener.gameObject, true);
    }
    liveButtonLabel.text = string.Format(Localization.Get("BuyLifeForRuby"), missingLives, neededRuby);
    livePanelLabel.text = "+" + missingLives + " [life]";
    vipButtonLabel.text = string.Format(Localization.Get("BuyVipForRuby"), Session.IntegrationService.GetItemPrice(ItemType.premium_account));
  }

  protected override void ManualStart()
  {
    UIEventListener.Get(InviteFriendsButton.gameObject).onClick = go =>
    {
      Session.IntegrationService.InviteFriends();
      Close();
    };
    // Hidden rather than disabled when the service reports friends unsupported.
    if (!Session.IntegrationService.IsFriendsSupported())
    {
      NGUITools.SetActive(InviteFriendsButton.gameObject, false);
    }
    UIEventListener.Get(LiveButton.gameObject).onClick = go =>
    {
      // A missing service or a failed conversion opens the payment window instead of closing.
      if(Session.IntegrationServiceExists() && Session.IntegrationService.ConvertRubiesToLives(neededRuby))
      {
        Close();
      } else
      {
        GuiBase.OpenPaymentWindow();
      }
    };
    UIEventListener.Get(VipButton.gameObject).onClick = go =>
    {
      Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account);
      Close();
    };
  }
}
