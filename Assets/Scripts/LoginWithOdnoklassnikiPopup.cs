/*
 * Its one button switches the payment system to PartnerKind.OkAndroid, then closes the popup.
 */
using UnityEngine;

public class LoginWithOdnoklassnikiPopup : IngamePopup
{
  public UIButton LoginButton;

  protected override void ManualStart()
  {
    UIEventListener.Get(LoginButton.gameObject).onClick = go =>
    {
      Session.IntegrationService.SwitchPaymentSystem(PartnerKind.OkAndroid);
      Close();
    };
  }
}
