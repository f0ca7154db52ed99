/// <summary>
/// Shows a collected Life bonus.
/// </summary>
public class BonusPopupLife : BonusPopup
{
	internal void SetBonus(BonusResponse bonus)
	{
		SetBonus(bonus, " [life]");
	}
}
