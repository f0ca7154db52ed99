using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All artifact slots on screen and the shop slots: redraws the slots an artifact change touches,
/// keeps the artifact being dragged, and highlights the slots a shop item would fit.
/// </summary>
public static class ArtifactItemSlots
{
	public static readonly Color HighlightColor = new Color(1f, 0.85f, 0.2f, 0.6f);

	internal static Artifact draggedArtifact;
	internal static Action onBackpackResize;

	private static readonly List<ArtifactItemSlot> slots = new List<ArtifactItemSlot>();
	private static readonly List<ArtifactShopItemSlot> shopSlots = new List<ArtifactShopItemSlot>();

	internal static void AddSlot(ArtifactItemSlot slot)
	{
		if (!slots.Contains(slot))
		{
			slots.Add(slot);
		}
	}

	internal static void RemoveSlot(ArtifactItemSlot slot)
	{
		slots.Remove(slot);
	}

	internal static void AddShopItemSlot(ArtifactShopItemSlot slot)
	{
		if (!shopSlots.Contains(slot))
		{
			shopSlots.Add(slot);
		}
	}

	internal static void RemoveShopItemSlot(ArtifactShopItemSlot slot)
	{
		shopSlots.Remove(slot);
	}

	/// <summary>
	/// Slots destroyed with their screen drop out here.
	/// </summary>
	private static List<ArtifactItemSlot> LiveSlots()
	{
		slots.RemoveAll(s => s == null);
		return new List<ArtifactItemSlot>(slots);
	}

	internal static void SyncAllArtifacts()
	{
		foreach (ArtifactItemSlot slot in LiveSlots())
		{
			slot.Sync();
		}
	}

	private static void SyncShowing(Artifact artifact)
	{
		foreach (ArtifactItemSlot slot in LiveSlots())
		{
			if (slot.artifact == artifact || (slot.artifact != null && slot.artifact.Serial == artifact.Serial))
			{
				slot.Sync();
			}
		}
	}

	internal static void DestroyArtifact(Artifact artifact)
	{
		if (draggedArtifact == artifact)
		{
			draggedArtifact = null;
		}
		SyncShowing(artifact);
	}

	internal static void RepairArtifact(Artifact artifact)
	{
		SyncShowing(artifact);
	}

	internal static void UpgradeArtifact(Artifact artifact)
	{
		SyncShowing(artifact);
	}

	internal static void UpdateArtifactNewItemKind(Artifact artifact)
	{
		SyncShowing(artifact);
	}

	internal static void UpdateArtifactSlotPos(ArtifactSlot artifactSlot, int artifactSlotPos)
	{
		foreach (ArtifactItemSlot slot in LiveSlots())
		{
			if (slot.artifactSlot == artifactSlot && slot.artifactSlotPos == artifactSlotPos)
			{
				slot.Sync();
			}
		}
	}

	internal static void SetBackpackSize(int newSize)
	{
		if (onBackpackResize != null)
		{
			onBackpackResize();
		}
		SyncAllArtifacts();
	}

	/// <summary>
	/// Equip buttons and slots follow the player's artifacts again (after a repair, an equip...).
	/// </summary>
	internal static void UpdateButtons()
	{
		foreach (EquipButton button in UnityEngine.Object.FindObjectsOfType(typeof(EquipButton)))
		{
			button.UpdateSlotMode();
		}
		SyncAllArtifacts();
	}

	/// <summary>
	/// While the pointer is over a shop item, the backpack slots and the equipment slots of the
	/// item's kind light up.
	/// </summary>
	internal static void HighlightSlotsFromShop(ArtifactInShop artifactInShop, bool isOver)
	{
		ArtifactSlot working = artifactInShop != null ? artifactInShop.GetWorkingSlot() : ArtifactSlot.None;
		foreach (ArtifactItemSlot slot in LiveSlots())
		{
			slot.SetHighlight(isOver && artifactInShop != null && (slot.artifactSlot == ArtifactSlot.None || slot.artifactSlot == working));
		}
		shopSlots.RemoveAll(s => s == null);
		foreach (ArtifactShopItemSlot shopSlot in shopSlots)
		{
			if (isOver && shopSlot.artifactInShop == artifactInShop)
			{
				shopSlot.StartHighlight();
			}
			else
			{
				shopSlot.StopHighlight();
			}
		}
	}
}
