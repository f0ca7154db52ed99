/*
 * Drives one artifact slot in the shop grid through NGUI event callbacks, showing an
 * ArtifactInShop's name, price, level and icon. Clicking opens the buy popup. Dropping an
 * inventory ArtifactItemSlot onto it opens the sell popup for that slot's artifact. Hover, press
 * and drag forward to ArtifactItemSlots.HighlightSlotsFromShop, using the registry that Awake
 * joins and OnDestroy leaves. Scrolling runs the page actions given to SetScrollActions.
 */
using System;
using UnityEngine;


public class ArtifactShopItemSlot : MonoBehaviour {
	public enum ArtifactItemSlotState {
		Empty,
		Full,
		Dragged,
		Locked,
		Closed
	}

	/// <summary>
	/// Null means an empty slot, and UpdateArtifact then hides the price, level and icon.
	/// </summary>
	internal ArtifactInShop artifactInShop;
	public UISprite icon;
	public UISprite artifactColor;
	public UILabel artifactName;
	public UILabel priceLabel;
	public UILabel lvlLabel;

	/// <summary>
	/// Cached in Awake; the tooltip uses it to compute the stats description.
	/// </summary>
	SessionPlayer currentPlayer;
	Action prevScrollAction;
	Action nextScrollAction;
	internal ShopBase shopBase;

	void Awake() {
		currentPlayer = Session.GetPlayer();
		// Registers with ArtifactItemSlots so shop hover can highlight matching slots; OnDestroy
		// below removes it again.
		ArtifactItemSlots.AddShopItemSlot(this);
	}

	void OnDestroy() {
		ArtifactItemSlots.RemoveShopItemSlot(this);
	}

	/// <summary>
	/// Three lines are shown: the localized kind name, the stats for the cached player (the second
	/// argument is 0), and the description. Passing false, or having no artifact, clears the
	/// tooltip with null.
	/// </summary>
	void OnTooltip(bool show) {
		ArtifactInShop n = (show) ? artifactInShop : null;
		if (n != null) {
			UITooltip.ShowText(Localization.Get(artifactInShop.ArtifactKind.ToString()) + '\n' +
			                   n.GetStatsDescription(currentPlayer, 0) + '\n' +
			                   n.GetDescription());
		} else {
			UITooltip.ShowText(null);
		}
	}
	
	void OnHover(bool isOver) {
		ArtifactItemSlots.HighlightSlotsFromShop(artifactInShop, isOver);
	}
	
	void OnClick() {
		if (artifactInShop != null) {
			GuiBase.ShowArtifactBuyPopup(artifactInShop, this, ArtifactSlot.None, 0);
		}
	}
	
	void OnSubmit() {
	}
	
	void OnDoubleClick() {
	}
	
	/// <summary>
	/// On release it clears the highlight and treats the release as a drop onto this same object.
	/// OnDrop therefore opens a sell popup only if this GameObject also carries an
	/// ArtifactItemSlot, and because go equals gameObject it does not turn the hover back on.
	/// </summary>
	void OnPress(bool isPressed) {
		if (!isPressed) {
			OnHover(false);
			OnDrop(gameObject);
		} else {
			OnHover(true);
		}
	}
	
	void OnSelect(bool selected) {
	}

	public void SetScrollActions(Action prevBackpackPage, Action nextBackpackPage) {
		prevScrollAction = prevBackpackPage;
		nextScrollAction = nextBackpackPage;
	}

	/// <summary>
	/// The tooltip is hidden first so it does not stay over a page that has changed. A positive
	/// delta (wheel up) goes to the previous page; zero or a negative delta goes to the next.
	/// </summary>
	void OnScroll(float delta) {
		OnTooltip(false);
		if (delta > 0) {
			if (prevScrollAction != null) {
				prevScrollAction();
			}
		} else {
			if (nextScrollAction != null) {
				nextScrollAction();
			}
		}
	}
	
	
	void OnDrag(Vector2 delta) {
		OnHover(true);
		
		if (artifactInShop != null) {
			// While dragging, the cursor sprite takes the name of the artifact kind.
			UICursor.Set(artifactInShop.ArtifactKind.ToString());
		}
	}
	
	/// <summary>
	/// Clears the drag cursor before anything else. When another object was dropped here the
	/// pointer is still over this slot, so the highlight is turned back on.
	/// </summary>
	void OnDrop(GameObject go) {
		UICursor.Set(null);
		Debug.Log(name + ": Brosili!! OnDrop:" + go.name);
		
		ArtifactItemSlot artifactItemSlot = go.GetComponent<ArtifactItemSlot>();
		if (artifactItemSlot != null) {
			MyArtifactWasDropped(artifactItemSlot);
		}

		if (go != gameObject) {
			OnHover(true);
		}
	}
	
	void MyArtifactWasDropped(ArtifactItemSlot artifactItemSlot) {
		// Dropping an empty inventory slot does nothing.
		if (artifactItemSlot.artifact != null) {
			GuiBase.OpenSellPopup(artifactItemSlot.artifact, null);
		}
	}
	
	void OnInput(string text) {
	}
	
	void OnKey(KeyCode key) {
	}

	/// <summary>
	/// Redraws only when the item changes, except that null always redraws. Calling with no
	/// argument therefore clears the slot and refreshes it even if it was already empty.
	/// </summary>
	internal void SetArtifactInShop(ArtifactInShop item = null) {
		if (artifactInShop != item || item == null) {
			artifactInShop = item;
			UpdateArtifact();
		}
	}
	
	public void UpdateArtifact() {
		// A kind of None is treated like an empty slot for the level label and icon, but the name
		// and price still come from artifactInShop whenever it is non-null. Each widget is
		// optional and skipped when unassigned.
		ArtifactKind artifactKind = (artifactInShop != null) ? artifactInShop.ArtifactKind : ArtifactKind.None;

		if (artifactName != null) {
			artifactName.text = (artifactInShop != null) ? Localization.Get(artifactInShop.ArtifactKind.ToString()) : Localization.Get("ArtifactNone");
		}

		if (priceLabel != null) {
			if (artifactInShop != null) {
				NGUITools.SetActive(priceLabel.gameObject, true);
				priceLabel.text = artifactInShop.GetPrice() + " [gold]";
			} else {
				NGUITools.SetActive(priceLabel.gameObject, false);
			}			
		}

		if (artifactKind != ArtifactKind.None) {
			if (lvlLabel != null) {
				artifactInShop.SetLevelLabel(lvlLabel, lvlLabel.gameObject);
			}
		} else if (lvlLabel != null) {
			NGUITools.SetActive(lvlLabel.gameObject, false);
		}

		if (icon != null) {
			if (artifactKind == ArtifactKind.None) {
				icon.enabled = false;
			} else {
				icon.spriteName = artifactKind.ToString();
				icon.enabled = true;
			}
		}
	}
	
	public void SetSlotState(ArtifactItemSlotState newSlotState) {
	}
	
	
	public void SetPosition(int i) {
		// Lays slots out in a row 115 units apart; for example, index 3 gives x = 345.
		transform.localPosition = new Vector3(115 * i, 0, 0);
	}

	public void StartHighlight() {
		TweenScale tween = GetComponent<TweenScale>();
		// A new tween starts only when none is running, so repeated calls don't restart the pulse.
		// The slot pulses between scale 1.2 and 1 over one second, ping-pong.
		if (tween == null || !tween.enabled) {
			tween = TweenScale.Begin(gameObject, 1, Vector3.one);
			tween.from = new Vector3(1.2f, 1.2f, 1.2f);
			tween.method = UITweener.Method.EaseIn;
			tween.style = UITweener.Style.PingPong;
			if (artifactColor != null) {
				artifactColor.color = ArtifactItemSlots.HighlightColor;
			}
		}
	}

	public void StopHighlight() {
		TweenScale tween = GetComponent<TweenScale>();
		if (tween != null) {
			// Disabling the tween leaves the scale at its mid-animation value, so the scale is
			// reset to one.
			tween.enabled = false;
			transform.localScale = Vector3.one;
		}
		if (artifactColor != null) {
			artifactColor.color = new Color(255, 255, 255, 0);
		}
	}

	public void SetShopBase(ShopBase newshopBase) {
		shopBase = newshopBase;
	}
}
