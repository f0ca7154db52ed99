using UnityEngine;

/// <summary>
/// Shows a collected Artifact bonus; the reward itself is applied by IntegrationService.
/// </summary>
public class BonusPopupArtifact : BonusPopup
{
	public UISprite ArtifactIcon;

	internal void SetBonus(BonusResponse bonus)
	{
		SetBonus(bonus, string.Empty);
		RewardLabel.text = Localization.Get(bonus.name);
		ArtifactIcon.spriteName = bonus.name;
	}
}
