using System;
using UnityEngine;

/// <summary>
/// One slot of the hero's equipment or backpack (artifactSlot None = backpack, at
/// artifactSlotPos): shows the artifact of the current player that sits there. A click opens the
/// artifact's menu, or in equip mode hands it to the equip action; slots swap artifacts by
/// drag and drop, and a shop item dropped here is offered for this slot.
/// </summary>
public class ArtifactItemSlot : MonoBehaviour
{
	public enum ItemSlotMode
	{
		Menu,
		Equip
	}

	public static ItemSlotMode SlotMode = ItemSlotMode.Menu;
	public static Action modeAction;

	public ArtifactSlot artifactSlot = ArtifactSlot.None;
	public int artifactSlotPos;
	public UISprite icon;
	public UISprite durability;
	public UILabel lvlLabel;
	public UISprite highlight;

	internal Artifact artifact;
	internal Action prevScrollAction;
	internal Action nextScrollAction;

	private void OnEnable()
	{
		ArtifactItemSlots.AddSlot(this);
		Sync();
	}

	private void OnDisable()
	{
		ArtifactItemSlots.RemoveSlot(this);
	}

	public static void SetDraggedArtifact(Artifact newDraggedArtifact)
	{
		ArtifactItemSlots.draggedArtifact = newDraggedArtifact;
		UpdateCursor(newDraggedArtifact == null);
	}

	/// <summary>
	/// The cursor shows the dragged artifact; clear removes it.
	/// </summary>
	public static void UpdateCursor(bool clear)
	{
		if (clear || ArtifactItemSlots.draggedArtifact == null)
		{
			UICursor.Set(null);
		}
		else
		{
			UICursor.Set(ArtifactItemSlots.draggedArtifact.ArtifactKind.ToString());
		}
	}

	/// <summary>
	/// Reads the artifact at this slot from the player and redraws; the artifact learns which slot
	/// shows it.
	/// </summary>
	public void Sync()
	{
		SessionPlayer player = Session.sessionPlayer;
		artifact = player != null ? player.GetArtifactInSlot(artifactSlot, artifactSlotPos) : null;
		if (artifact != null)
		{
			artifact.CurrentStandartItemSlot = this;
			icon.spriteName = artifact.ArtifactKind.ToString();
			icon.enabled = true;
			durability.fillAmount = artifact.Durability;
			NGUITools.SetActive(durability.gameObject, artifact.Durability < 0.9999f);
			artifact.SetLevelLabel(lvlLabel, lvlLabel.gameObject);
		}
		else
		{
			icon.enabled = false;
			NGUITools.SetActive(durability.gameObject, false);
			NGUITools.SetActive(lvlLabel.gameObject, false);
		}
	}

	internal void SetHighlight(bool on)
	{
		highlight.color = on ? ArtifactItemSlots.HighlightColor : new Color(1f, 1f, 1f, 0f);
	}

	private void OnClick()
	{
		if (artifact == null)
		{
			return;
		}
		if (SlotMode == ItemSlotMode.Equip && modeAction != null)
		{
			SetDraggedArtifact(artifact);
			Action action = modeAction;
			SlotMode = ItemSlotMode.Menu;
			modeAction = null;
			action();
			SetDraggedArtifact(null);
			ArtifactItemSlots.SyncAllArtifacts();
			ArtifactItemSlots.UpdateButtons();
		}
		else
		{
			GuiBase.ShowArtifactMenuPopup(artifact);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (artifact != null && ArtifactItemSlots.draggedArtifact == null)
		{
			SetDraggedArtifact(artifact);
		}
	}

	/// <summary>
	/// A slot of this screen dropped here swaps with it; a shop item dropped here is offered for
	/// this very slot.
	/// </summary>
	private void OnDrop(GameObject go)
	{
		ArtifactItemSlot other = go.GetComponent<ArtifactItemSlot>();
		if (other != null && other != this && other.artifact != null)
		{
			if (Session.sessionPlayer.SwitchArtifactSlots(other, this))
			{
				Session.SoftSave();
			}
			ArtifactItemSlots.SyncAllArtifacts();
		}
		ArtifactShopItemSlot shopItem = go.GetComponent<ArtifactShopItemSlot>();
		if (shopItem != null && shopItem.artifactInShop != null)
		{
			GuiBase.ShowArtifactBuyPopup(shopItem.artifactInShop, shopItem, artifactSlot, artifactSlotPos);
		}
		SetDraggedArtifact(null);
	}

	private void OnScroll(float delta)
	{
		Action action = delta > 0 ? prevScrollAction : nextScrollAction;
		if (action != null)
		{
			action();
		}
	}
}
