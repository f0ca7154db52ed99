using System;
using UnityEngine;

/// <summary>
/// Match statistics at the end (or near the end) of a level, with close, prepare (upgrade screen)
/// and restart buttons; a button whose action is missing is hidden.
/// </summary>
public class StatisticsPopup : IngamePopup
{
	public UILabel Header;
	public UILabel Stats;
	public UIButton PrepareButton;
	public UIButton RestartButton;

	private Action onPrepare;
	private Action onRestart;

	internal void SetFinishState(StatisticsFinishState finishState)
	{
		Header.text = Localization.Get("Statistics" + finishState);
		SessionPlayer player = Session.GetPlayer();
		GameInfo info = player != null ? player.gameInfo : null;
		if (info != null)
		{
			Stats.text = string.Format(Localization.Get("StatisticsDescr"), info.TotalGold, info.TotalAddedExp, info.RewardStars);
		}
		else
		{
			Stats.text = string.Empty;
		}
	}

	internal void SetActions(Action newOnClose, Action newOnPrepare, Action newOnRestart)
	{
		onClose = newOnClose;
		onPrepare = newOnPrepare;
		onRestart = newOnRestart;
		BindButton(PrepareButton, onPrepare);
		BindButton(RestartButton, onRestart);
	}

	private void BindButton(UIButton button, Action action)
	{
		NGUITools.SetActive(button.gameObject, action != null);
		if (action != null)
		{
			UIEventListener.Get(button.gameObject).onClick = delegate(GameObject go)
			{
				onClose = null;
				Close();
				action();
			};
		}
	}
}
