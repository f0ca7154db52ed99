using System;
using UnityEngine;

/// <summary>
/// Shown while the network asset pack loads; runs the waiting action once it is there.
/// </summary>
public class CheckAssetsLoadedPopup : IngamePopup
{
	private Action onComplete;

	internal void SetOnCompleteAction(Action action)
	{
		onComplete = action;
	}

	protected override void ManualUpdate()
	{
		if (AssetBundleLoader.IsPackLoaded(Pack.Network))
		{
			Action action = onComplete;
			onComplete = null;
			Close();
			if (action != null)
			{
				action();
			}
		}
	}
}
