using System;
using UnityEngine;

/// <summary>
/// Repairs a worn artifact for gold or rubies; without enough of either it opens the matching
/// payment window, and a repair done runs onRepairSuccess before the popup closes.
/// </summary>
public class RepairPopup : IngamePopup
{
	public UILabel ArtifactName;
	public UISprite ArtifactIcon;
	public UISprite Durability;
	public UIButton RepairGoldButton;
	public UILabel RepairGoldLabel;
	public UIButton RepairRubyButton;
	public UILabel RepairRubyLabel;

	internal Action onRepairSuccess;
	private Artifact artifact;

	internal void SetArtifact(Artifact item)
	{
		artifact = item;
		ArtifactName.text = Localization.Get(item.ArtifactKind.ToString());
		ArtifactIcon.spriteName = item.ArtifactKind.ToString();
		Durability.fillAmount = item.Durability;
		RepairGoldLabel.text = item.GetRepairPriceGold() + " [gold]";
		RepairRubyLabel.text = item.GetRepairPriceRubies() + " [ruby]";
		UIEventListener.Get(RepairGoldButton.gameObject).onClick = delegate(GameObject go) { Repair(false); };
		UIEventListener.Get(RepairRubyButton.gameObject).onClick = delegate(GameObject go) { Repair(true); };
	}

	private void Repair(bool forRubies)
	{
		if (Session.sessionPlayer.RepairArtifact(artifact, forRubies))
		{
			Session.SoftSave();
			if (onRepairSuccess != null)
			{
				onRepairSuccess();
			}
			Close();
		}
		else if (forRubies)
		{
			GuiBase.OpenPaymentWindow(null);
		}
		else
		{
			GuiBase.OpenGoldPaymentWindow(artifact.GetRepairPriceGold(), "YouNeedMoreGoldDescr2", null, () => Repair(false));
		}
	}
}
