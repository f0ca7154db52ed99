using UnityEngine;

/// <summary>
/// Actions on one owned artifact: equip or unequip (EquipButton), sharpen, repair and sell.
/// GuiBase keeps one instance and gives it each artifact the player picks.
/// </summary>
public class ArtifactMenuPopup : IngamePopup
{
	public UILabel ArtifactName;
	public UISprite ArtifactIcon;
	public UILabel LevelLabel;
	public UILabel StatsLabel;
	public UISprite Durability;
	public EquipButton equipButton;
	public UIButton SharpenButton;
	public UIButton RepairButton;
	public UIButton SellButton;

	private Artifact artifact;

	protected override void ManualAwake()
	{
		equipButton.parentPopup = this;
		UIEventListener.Get(SharpenButton.gameObject).onClick = delegate(GameObject go) { GuiBase.ShowSharpenPopup(artifact, RefreshData); };
		UIEventListener.Get(RepairButton.gameObject).onClick = delegate(GameObject go) { GuiBase.OpenRepairPopup(artifact, RefreshData); };
		UIEventListener.Get(SellButton.gameObject).onClick = delegate(GameObject go)
		{
			Artifact item = artifact;
			Close();
			GuiBase.OpenSellPopup(item, null);
		};
	}

	internal void SetArtifact(Artifact item)
	{
		artifact = item;
		equipButton.SetArtifact(item);
		RefreshData();
	}

	/// <summary>
	/// Redraws after an action; an artifact the player no longer owns (sold, broken) closes the
	/// menu.
	/// </summary>
	internal void RefreshData()
	{
		if (artifact == null || !artifact.IsOwnedBy(Session.sessionPlayer))
		{
			Close();
			return;
		}
		ArtifactName.text = Localization.Get(artifact.ArtifactKind.ToString());
		ArtifactIcon.spriteName = artifact.ArtifactKind.ToString();
		artifact.SetLevelLabel(LevelLabel, LevelLabel.gameObject);
		StatsLabel.text = artifact.GetStatsDescription(Session.sessionPlayer, 0) + "\n" + artifact.GetDescription();
		Durability.fillAmount = artifact.Durability;
		SharpenButton.isEnabled = artifact.CanUpgrade(Session.sessionPlayer);
		RepairButton.isEnabled = artifact.CanRepair(Session.sessionPlayer);
		SellButton.isEnabled = artifact.CanSell(Session.sessionPlayer);
		equipButton.UpdateSlotMode();
	}
}
