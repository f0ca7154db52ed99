using UnityEngine;

/// <summary>
/// Shown while quick play looks for an opponent; cancel stops the search. The popup closes when
/// quick play stops or times out.
/// </summary>
public class QuickPlayConnectingPopup : IngamePopup
{
	public UILabel PlayerLabel;
	public UIButton CancelButton;

	internal void SetPlayer(string playerName, Race race)
	{
		PlayerLabel.text = playerName;
		UIEventListener.Get(CancelButton.gameObject).onClick = delegate(GameObject go)
		{
			The.Multiplayer.CancelQuickPlayConnecting();
			Close();
		};
		The.Multiplayer.StartQuickPlay(race, playerName, Close, delegate()
		{
			Close();
			GuiBase.ConfirmPopup(Localization.Get("QuickPlayTimeout"), string.Empty, null);
			return true;
		});
	}
}
