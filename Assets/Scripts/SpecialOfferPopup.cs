using UnityEngine;

/// <summary>
/// Shows a special offer; accepting opens the payment window, and the offer counts as shown.
/// </summary>
public class SpecialOfferPopup : IngamePopup
{
	public UILabel Header;
	public UILabel Descr;
	public UIButton BuyButton;

	private OfferSetup.Offer offer;

	internal void SetOffer(OfferSetup.Offer newOffer)
	{
		offer = newOffer;
		Header.text = Localization.Get("Offer" + offer.OfferKind);
		Descr.text = Localization.Get("Offer" + offer.OfferKind + "Descr");
		UIEventListener.Get(BuyButton.gameObject).onClick = delegate(GameObject go)
		{
			Close();
			GuiBase.OpenPaymentWindow(null);
		};
	}
}
