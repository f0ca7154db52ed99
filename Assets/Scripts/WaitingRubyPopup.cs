using UnityEngine;

/// <summary>
/// Waits for a ruby purchase to arrive: closes itself as soon as the balance differs from the one
/// it was opened with.
/// </summary>
public class WaitingRubyPopup : IngamePopup
{
	public UILabel RubiesLabel;

	private int startRubies;

	internal void SetRubies(int rubies)
	{
		startRubies = rubies;
		RubiesLabel.text = rubies + " [ruby]";
	}

	protected override void ManualUpdate()
	{
		if (Session.IntegrationServiceExists() && Session.IntegrationService.Get(WealthType.RUBIES) != startRubies)
		{
			GuiBase.UpdateResourceListeners();
			Close();
		}
	}
}
