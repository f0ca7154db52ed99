/// <summary>
/// Shows a collected Ruby bonus.
/// </summary>
public class BonusPopupRuby : BonusPopup
{
	internal void SetBonus(BonusResponse bonus)
	{
		SetBonus(bonus, " [ruby]");
	}
}
