/*
 * Confirmation popup for destroying one of the player's own buildings. SetBuilding fills in the
 * icon, level and durability bar, then wires the destroy button to destroy the building, close the
 * popup and call onDestroySuccess if it is set.
 */
using System;
using UnityEngine;
public class DestroyConfirmPopup : IngamePopup
{

	[SerializeField] public UILabel lvlLabel;
	[SerializeField] public UILabel Header;
	[SerializeField] public UILabel Descr;
	[SerializeField] public UISprite ArtifactIcon;
	[SerializeField] public UISprite Durability;
	[SerializeField] public UIImageButton DestroyButton;

	internal Action onDestroySuccess;

	public void SetBuilding(Building building)
	{
		this.ArtifactIcon.spriteName = SdUtils.GetSpriteName(building.buildingKind, "icon90");
		this.ArtifactIcon.MakePixelPerfect();
		this.lvlLabel.text = building.level.ToString();
		
		this.Durability.fillAmount = 1- building.attackable.HpPercent ;
		UIEventListener.Get(DestroyButton.gameObject).onClick = _ => {
			building.DestroyOwnBuilding();
			this.Close();
			if (onDestroySuccess != null) onDestroySuccess();
		};
	}
}
