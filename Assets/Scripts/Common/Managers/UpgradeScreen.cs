using UnityEngine;

/// <summary>
/// The scene between campaign levels: the unlock/equipment/shop/skills panels and the campaign
/// map (WindowPanelUnlock). It opens on the campaign map and refreshes the unlock buttons whenever
/// the gold changes.
/// </summary>
public class UpgradeScreen : MonoBehaviour
{
	public WindowPanelUnlock windowPanelUnlock;

	private static UpgradeScreen instance;

	public static UpgradeScreen GetInstance()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
		Session.GameType = GameType.Campaign;
		Session.LoadSave();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Start()
	{
		WorldMap map = WorldMap.GetInstance();
		WorldMapOver over = WorldMapOver.GetInstance();
		if (map != null && over != null)
		{
			map.SetScroll(over.uiScrollBar);
			over.ManualStart();
		}
		windowPanelUnlock.GoToPanel(WindowPanelUnlock.PanelType.Levels);
		GuiBase.UpdateResourceListeners();
	}

	/// <summary>
	/// Gold changed (a purchase, a sale): every unlock button recomputes whether it can be bought.
	/// </summary>
	internal void UnlockScreenNotifyGoldChange()
	{
		windowPanelUnlock.NotifyResources();
		windowPanelUnlock.RefreshSkillPoints();
	}
}

namespace Assets.Scripts.Common.Managers
{
}
