using UnityEngine;

/// <summary>
/// Shows a collected Artifact bonus; the reward itself is applied by IntegrationService.
/// </summary>
public class BonusPopupArtifact : IngamePopup
{
	public UILabel HeaderLabel;
	public UILabel RewardLabel;
	public UISprite ArtifactIcon;
	private BonusResponse bonus;

	internal void SetBonus(BonusResponse newBonus)
	{
		bonus = newBonus;
		HeaderLabel.text = Localization.Get("Bonus" + bonus.bonusType);
		RewardLabel.text = Localization.Get(bonus.name);
		ArtifactIcon.spriteName = bonus.name;
	}
}
