using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hero's equipment slots and one page of the backpack: the page's slots show backpack
/// positions page*count.., the slot after the last backpack place offers to buy one more.
/// </summary>
public class EquipmentBase : MonoBehaviour
{
	public List<ArtifactItemSlot> equipmentSlots = new List<ArtifactItemSlot>();
	public List<ArtifactItemSlot> backpackSlots = new List<ArtifactItemSlot>();
	public BuyArtifactItemSlot buySlot;
	public UILabel pageLabel;

	internal SessionPlayer currentPlayer;
	private int page;

	public void ManualStart()
	{
		if (currentPlayer == null)
		{
			currentPlayer = Session.GetPlayer();
		}
		foreach (ArtifactItemSlot slot in equipmentSlots)
		{
			slot.Sync();
		}
		foreach (ArtifactItemSlot slot in backpackSlots)
		{
			slot.prevScrollAction = PrevBackpackPage;
			slot.nextScrollAction = NextBackpackPage;
		}
		if (backpackSlots.Count > 0)
		{
			buySlot.SetArtifactItemSlot(backpackSlots[0]);
		}
		SyncBackpackSlots();
	}

	private int PageCount()
	{
		int perPage = Mathf.Max(1, backpackSlots.Count);
		return currentPlayer.BackpackSize / perPage + 1;
	}

	public void NextBackpackPage()
	{
		if (page + 1 < PageCount())
		{
			page++;
			SyncBackpackSlots();
		}
	}

	public void PrevBackpackPage()
	{
		if (page > 0)
		{
			page--;
			SyncBackpackSlots();
		}
	}

	/// <summary>
	/// Places past the backpack size are hidden; the first of them becomes the buy slot.
	/// </summary>
	public void SyncBackpackSlots()
	{
		if (currentPlayer == null)
		{
			return;
		}
		page = Mathf.Min(page, PageCount() - 1);
		int size = currentPlayer.BackpackSize;
		bool buyPlaced = false;
		for (int i = 0; i < backpackSlots.Count; i++)
		{
			ArtifactItemSlot slot = backpackSlots[i];
			int pos = page * backpackSlots.Count + i;
			slot.artifactSlot = ArtifactSlot.None;
			slot.artifactSlotPos = pos;
			NGUITools.SetActive(slot.gameObject, pos < size);
			if (pos < size)
			{
				slot.Sync();
			}
			else if (!buyPlaced)
			{
				buyPlaced = true;
				buySlot.transform.localPosition = slot.transform.localPosition;
				buySlot.SetPrice(RubySetup.GetSlotPrice(size));
			}
		}
		NGUITools.SetActive(buySlot.gameObject, buyPlaced);
		pageLabel.text = (page + 1) + "/" + PageCount();
	}
}
