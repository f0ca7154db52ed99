using UnityEngine;

/// <summary>
/// The equipment window inside a campaign match (bottom panel's equipment button): the hero's
/// slots and backpack; opened with an artifact (one that found no place), it offers that artifact.
/// </summary>
public class EquipmentScreenSmall : IngamePopup
{
	public EquipmentBase equipment;
	public UILabel artifactLabel;

	private bool shown;

	public void ShowEquipment(Artifact artifact)
	{
		if (artifact != null)
		{
			artifactLabel.text = Localization.Get(artifact.ArtifactKind.ToString());
			ArtifactItemSlot.SetDraggedArtifact(artifact);
		}
		else
		{
			artifactLabel.text = string.Empty;
		}
		if (!shown)
		{
			shown = true;
			NGUITools.SetActive(gameObject, true);
			equipment.ManualStart();
			StartAnimation();
		}
		else
		{
			equipment.SyncBackpackSlots();
		}
	}

	public void HideEquipment()
	{
		if (shown)
		{
			shown = false;
			ArtifactItemSlot.SetDraggedArtifact(null);
			SlowHide();
		}
	}

	public void ToggleEquipment()
	{
		if (shown)
		{
			HideEquipment();
		}
		else
		{
			ShowEquipment(null);
		}
	}
}
