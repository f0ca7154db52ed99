/*
 * Popup for redeeming a gift card: on awake it clears and focuses the input, and ActivateGiftCard
 * sends the typed code and then closes.
 */
using UnityEngine;

public class GiftCardPopup : IngamePopup {
	public UIInput message;
	protected override void ManualAwake () {
		message.value = string.Empty;
		UICamera.selectedObject = message.gameObject;

	}

	public void ActivateGiftCard() {
		Session.IntegrationService.ActivateGiftCard(message.value);
		Close();
	}
}
