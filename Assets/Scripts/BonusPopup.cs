/// <summary>
/// Shows a collected bonus and its amount; the reward itself is applied by IntegrationService.
/// </summary>
public abstract class BonusPopup : IngamePopup
{
	public UILabel HeaderLabel;
	public UILabel RewardLabel;

	protected void SetBonus(BonusResponse bonus, string suffix)
	{
		HeaderLabel.text = Localization.Get("Bonus" + bonus.bonusType);
		RewardLabel.text = bonus.amount + suffix;
	}
}
