/*
 * Shows an owned artifact's localized name, icon and sell price, and sets the sell button to sell
 * it, save locally on success, and close.
 */
using UnityEngine;

/// <summary>
/// Sells an owned artifact for its sell price in gold.
/// </summary>
public class SellPopup : IngamePopup
{
	public UILabel ArtifactName;
	public UISprite ArtifactIcon;
	public UILabel PriceLabel;
	public UIButton SellButton;

	private Artifact artifact;

	internal void SetArtifact(Artifact item)
	{
		artifact = item;
		ArtifactName.text = Localization.Get(item.ArtifactKind.ToString());
		ArtifactIcon.spriteName = item.ArtifactKind.ToString();
		PriceLabel.text = item.GetSellPrice() + " [gold]";
		// The handler is replaced on each call and reads the field, so it sells the artifact set
		// last; the popup closes even when the sale fails.
		UIEventListener.Get(SellButton.gameObject).onClick = delegate(GameObject go)
		{
			if (Session.sessionPlayer.SellArtifact(artifact))
			{
				Session.SoftSave();
			}
			Close();
		};
	}
}
