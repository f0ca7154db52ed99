/// <summary>
/// Shows a collected Gold bonus.
/// </summary>
public class BonusPopupGold : BonusPopup
{
	internal void SetBonus(BonusResponse bonus)
	{
		SetBonus(bonus, " [gold]");
	}
}
