/*
 * Runs a backpack slot that can be bought, with an optional ruby price label. Clicking, or
 * dropping an inventory ArtifactItemSlot onto it, opens the buy-slot popup, passing the dropped
 * artifact along. Scrolling is forwarded to the page actions of the ArtifactItemSlot set by
 * SetArtifactItemSlot.
 */
using UnityEngine;

public class BuyArtifactItemSlot : MonoBehaviour {
	public UILabel price;
	public Transform icon;

	ArtifactItemSlot artifactItemSlot;
	
	public void SetPrice(int newPrice) {
		NGUITools.SetActive(price.gameObject, true);
		price.text = newPrice + " [ruby]";
		// The icon moves up 14 units to make room for the price; HidePrice centers it again.
		icon.localPosition = new Vector3(0, 14, 0);
	}

	public void HidePrice() {
		NGUITools.SetActive(price.gameObject, false);
		icon.localPosition = new Vector3(0, 0, 0);
	}

	public void BuyBackpackSlot() {
		GuiBase.OpenBuySlotPopup(null, null);
	}
	
	void OnDrop(GameObject go) {
		UICursor.Set(null);
		Debug.Log(name + ": Brosili!! OnDrop:" + go.name);
		
		ArtifactItemSlot artifactItemSlot = go.GetComponent<ArtifactItemSlot>();
		if (artifactItemSlot != null) {
			MyArtifactWasDropped(artifactItemSlot);
		}
	}
	
	void MyArtifactWasDropped(ArtifactItemSlot artifactItemSlot) {
		// The artifact is passed through even when it is null, as it is for an empty dropped slot.
		GuiBase.OpenBuySlotPopup(artifactItemSlot.artifact, null);
	}

	void OnScroll(float delta) {
		// Does nothing until SetArtifactItemSlot has been called. A positive delta pages back;
		// anything else pages forward.
		if (artifactItemSlot != null) {
			if (delta > 0) {
				if (artifactItemSlot.prevScrollAction != null) {
					artifactItemSlot.prevScrollAction();
				}
			} else {
				if (artifactItemSlot.nextScrollAction != null) {
					artifactItemSlot.nextScrollAction();
				}
			}
		}
	}

	public void SetArtifactItemSlot(ArtifactItemSlot newArtifactItemSlot) {
		artifactItemSlot = newArtifactItemSlot;
	}
}
