/*
 * Lets the player equip or unequip one artifact, either the one given to SetArtifact or, when that
 * is null, the artifact being dragged (ArtifactItemSlots.draggedArtifact). Clicking with no
 * artifact at hand toggles the shared static ArtifactItemSlot.SlotMode between Menu and Equip, and
 * entering Equip mode stores Equip() as that mode's action. UpdateSlotMode chooses the look:
 * EquipModeOn highlights the button, and EquipModeOff shows either the equip or the unequip label
 * and icon. Equip uses the same equipped-or-slotted test to choose between unequipping and
 * equipping, soft-saves on success, and otherwise opens a buy-slot or failure popup.
 */
using UnityEngine;

public class EquipButton : MonoBehaviour
{
	public UISprite backgroundSprite;
	public UISprite iconSprite;
	
	public UILabel equipLabel;
	
	/// <summary>
	/// Set only when Equip falls back to the dragged artifact; Sync is called on it after a
	/// successful equip.
	/// </summary>
	private ArtifactItemSlot CurrentSlot;
	private Artifact currentArtifact;
	
	internal ArtifactMenuPopup parentPopup;
	
	public UILabel buttonName;
	public UILabel buttonPrice;
	
	private void Start()
	{
		UpdateSlotMode();
	}
	
	internal void UpdateSlotMode()
	{
		// The static slot mode is shown only while no artifact is attached; with an artifact, the
		// button always shows its equip or unequip state.
		if (currentArtifact == null)
		{
			if (ArtifactItemSlot.SlotMode == ArtifactItemSlot.ItemSlotMode.Equip)
			{
				EquipModeOn();
			}
			else
			{
				EquipModeOff();
			}
		}
		else
		{
			EquipModeOff();
		}
		
		if (buttonName != null)
		{
			Artifact artifactForCheck = currentArtifact;
			
			if (artifactForCheck == null)
			{
				artifactForCheck = ArtifactItemSlots.draggedArtifact;
			}
			
			if (artifactForCheck != null)
			{
				// An artifact that is already equipped keeps the button enabled even if it could
				// not be equipped now, so unequipping stays possible.
				if (artifactForCheck.CanBeEquipped(Session.sessionPlayer) || Session.sessionPlayer.IsEquipped(artifactForCheck))
				{
					UIUtils.SetEnabled(transform, true);
					buttonPrice.text = "";
				}
				else
				{
					UIUtils.SetEnabled(transform, false);
					buttonPrice.text = "";
				}
			}
			else
			{
				buttonPrice.text = "";
			}
		}
	}
	
	private void StartButtonSmallAnimation()
	{
		float timeAnim = 0.01f;
		TweenPosition.Begin( buttonName.gameObject, timeAnim, new Vector2(0, 27)).from = new Vector2(0, -27);
		TweenPosition.Begin( buttonPrice.gameObject, timeAnim, new Vector2(0, -27)).from = new Vector2(0, 27);
		TweenAlpha.Begin( buttonPrice.gameObject, timeAnim, 1).from = 0;
	}
	
	private void OnClick()
	{
		if (currentArtifact != null || ArtifactItemSlots.draggedArtifact != null)
		{
			// With no own artifact, the dragged one is used; only the own-artifact path refreshes
			// the parent popup here.
			if (currentArtifact == null)
			{
				Equip();
			}
			else
			{
				Equip(currentArtifact);
				
				if (parentPopup != null)
				{
					parentPopup.RefreshData();
				}
			}
			
			if (ArtifactItemSlot.SlotMode == ArtifactItemSlot.ItemSlotMode.Equip)
			{
				UnityEngine.Debug.Log("Setting artifact to nullll!");
			
				// SetArtifact(null) does not leave the button empty: it picks up the dragged
				// artifact again, if there is one.
				SetArtifact (null);
			}
		}
		else
		{
			if (ArtifactItemSlot.SlotMode == ArtifactItemSlot.ItemSlotMode.Equip)
			{
				ArtifactItemSlot.SlotMode = ArtifactItemSlot.ItemSlotMode.Menu;
				EquipModeOff();
			}
			else
			{
				// Equip mode is entered with nothing in hand, so the stored Equip() later falls
				// back to whatever is being dragged.
				ArtifactItemSlot.SlotMode = ArtifactItemSlot.ItemSlotMode.Equip;

				ArtifactItemSlot.modeAction = delegate() { Equip(); };

				EquipModeOn();
			}
		}
	}

	private void EquipModeOff()
	{
		Artifact artifactForCheck = currentArtifact;
		if (artifactForCheck == null)
		{
			artifactForCheck = ArtifactItemSlots.draggedArtifact;
		}
		
		backgroundSprite.spriteName = "flat-button-passive";

		
		// An artifact counts as equipped when the player reports it so, or when it sits in a
		// standard slot whose artifactSlot is not None; Equip uses the same test, so the label
		// matches the action.
		if (artifactForCheck != null && 
		    (Session.sessionPlayer.IsEquipped(artifactForCheck) || 
		 (artifactForCheck.CurrentStandartItemSlot != null && artifactForCheck.CurrentStandartItemSlot.artifactSlot != ArtifactSlot.None))) 
		{
			equipLabel.text = Localization.Get("UnequipArtifact");
			iconSprite.spriteName = "unequip-blue";
		}
		else 
		{
			equipLabel.text = Localization.Get("EquipArtifact");
			iconSprite.spriteName = "equip-blue";
		}
		
		iconSprite.MakePixelPerfect();
	}
	
	private void EquipModeOn()
	{
		equipLabel.text = Localization.Get("EquipArtifact");
		
		backgroundSprite.spriteName = "flat-button-hover";
		iconSprite.spriteName = "equip-blue";
		iconSprite.MakePixelPerfect();
	}
	
	internal void SetArtifact(Artifact item = null)
	{
		currentArtifact = item;
		
		if (item == null)
		{
			currentArtifact = ArtifactItemSlots.draggedArtifact;
		}
		
		UpdateSlotMode();
	}
	
	/// <summary>
	/// With no item, equips or unequips the dragged artifact and remembers that artifact's slot in
	/// CurrentSlot.
	/// </summary>
	private void Equip(Artifact item = null)
	{
		if (item == null)
		{
			item = ArtifactItemSlots.draggedArtifact;
			if (item != null)
			{
				CurrentSlot = item.CurrentStandartItemSlot;
			}
		}
		
		Artifact baseArtifact = item;
		if (baseArtifact == null)
		{
			UnityEngine.Debug.Log("currentArtifact is null");
			return;
		}
		
		SessionPlayer sessionPlayer = Session.sessionPlayer;
		
		if (sessionPlayer.IsEquipped(baseArtifact) || 
			(baseArtifact.CurrentStandartItemSlot != null && 
		 baseArtifact.CurrentStandartItemSlot.artifactSlot != ArtifactSlot.None))
		{
			UnityEngine.Debug.Log("!Unequipping: " + baseArtifact);

			if (sessionPlayer.UnequipArtifact(baseArtifact, false))
			{
				Session.SoftSave();
			}
			else
			{
				UnityEngine.Debug.Log("No place for UNequip!");
				
				// The retry callback captures item, which by now holds the dragged artifact if
				// none was passed, so the retry acts on the same artifact.
				GuiBase.OpenBuySlotPopup(baseArtifact, delegate() { Equip(item); });

				if (parentPopup != null)
				{
					parentPopup.RefreshData();
				}
			}
		}
		else
		{
			UnityEngine.Debug.Log("!Equipping: " + baseArtifact);

			if (sessionPlayer.EquipArtifact(baseArtifact))
			{				
				Session.SoftSave();

				if (CurrentSlot != null)
				{
					CurrentSlot.Sync();
				}
			}
			else
			{
				UnityEngine.Debug.Log("No place for equip!");

				GuiBase.ShowArtifactPopup(baseArtifact, null, ArtifactPopup.PopupType.ArtifactEquipFailed, Localization.Get("EquipFailed"), Localization.Get("EquipFailedDescr"), "equip-blue");

				if (parentPopup != null)
				{
					parentPopup.RefreshData();
				}
			}
		}
	}
	
	/// <summary>
	/// Dropping a dragged artifact onto the button works like a click with it: it toggles that
	/// artifact's equipped state.
	/// </summary>
	void OnDrop(GameObject go)
	{
		if (ArtifactItemSlots.draggedArtifact != null)
		{
			UnityEngine.Debug.Log("ondrop" + ArtifactItemSlots.draggedArtifact.ArtifactKind);

			Equip();
		}
	}
}
