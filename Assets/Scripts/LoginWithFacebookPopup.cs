/*
 * Its one button switches the payment system to the PartnerKind.Facebook partner, then closes the
 * popup.
 */
using UnityEngine;

public class LoginWithFacebookPopup : IngamePopup
{
  public UIButton LoginButton;

  protected override void ManualStart()
  {
    UIEventListener.Get(LoginButton.gameObject).onClick = go =>
    {
      Session.IntegrationService.SwitchPaymentSystem(PartnerKind.Facebook);
      Close();
    };
  }
}
