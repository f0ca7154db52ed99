using UnityEngine;

/// <summary>
/// Shows a collected Ruby bonus; the reward itself is applied by IntegrationService.
/// </summary>
public class BonusPopupRuby : IngamePopup
{
	public UILabel HeaderLabel;
	public UILabel RewardLabel;

	private BonusResponse bonus;

	internal void SetBonus(BonusResponse newBonus)
	{
		bonus = newBonus;
		HeaderLabel.text = Localization.Get("Bonus" + bonus.bonusType);
		RewardLabel.text = bonus.amount + " [ruby]";

	}
}
