/// <summary>
/// Shows a collected Stars bonus.
/// </summary>
public class BonusPopupStars : BonusPopup
{
	internal void SetBonus(BonusResponse bonus)
	{
		SetBonus(bonus, " [star]");
	}
}
