using UnityEngine;

/// <summary>
/// Minimap button of one building spawn: the building's icon and level, its health and
/// construction/upgrade progress; a click upgrades the local player's building when it may, else
/// shows the building's info at its level. The bottom panel's tier button is the one of the main
/// building.
/// </summary>
public class SmallUpgradeButton : IBuildingStateListener
{
	private const float ButtonSpacing = 40f;

	public UISprite icon;
	public UISprite cooldown;
	public UISprite health;
	public UILabel levelLabel;
	public UISprite upgradeArrow;

	internal BuildingSpawn buildingSpawn;
	internal Building building;
	internal int buttonIndex;
	private bool unknown;

	private void Awake()
	{
		UIEventListener.Get(gameObject).onClick = delegate(GameObject go) { OnButtonClick(); };
	}

	private void OnDestroy()
	{
		if (The.gameLogic != null && The.gameLogic.gui != null)
		{
			The.gameLogic.gui.smallUpgradeButtons.Remove(this);
		}
	}

	public void SetIcon(string spriteName)
	{
		icon.spriteName = spriteName;
	}

	/// <summary>
	/// An empty slot: no level, no health, nothing to upgrade.
	/// </summary>
	public void SetAsUnknown()
	{
		unknown = true;
		levelLabel.text = string.Empty;
		health.fillAmount = 0f;
		NGUITools.SetActive(upgradeArrow.gameObject, false);
	}

	public void ResetCooldown()
	{
		cooldown.fillAmount = 0f;
	}

	/// <summary>
	/// Joins GameGUI's list of minimap buttons (not the main building's tier button, which stays in
	/// the bottom panel) and starts listening to the building.
	/// </summary>
	public void SetBuildingSpawn(BuildingSpawn spawn, Building newBuilding)
	{
		buildingSpawn = spawn;
		building = newBuilding;
		bool isMain = building != null && building.buildingRole == BuildingRole.Main;
		if (!isMain && !The.gameLogic.gui.smallUpgradeButtons.Contains(this))
		{
			The.gameLogic.gui.smallUpgradeButtons.Add(this);
		}
		if (building != null)
		{
			unknown = false;
			building.listener = this;
			health.fillAmount = building.attackable.HpPercent;
		}
		else
		{
			spawn.slotListener = this;
		}
		UpdateButtonLevel();
	}

	public void SetInitialPosition()
	{
		SetPosition(true);
	}

	/// <summary>
	/// Buttons sit in a row by buttonIndex (left to right along the lane).
	/// </summary>
	public void SetPosition(bool immediate)
	{
		if (building != null && building.buildingRole == BuildingRole.Main)
		{
			return;
		}
		Vector3 position = new Vector3(buttonIndex * ButtonSpacing, 0f, 0f);
		if (immediate)
		{
			transform.localPosition = position;
		}
		else
		{
			TweenPosition.Begin(gameObject, 0.2f, position);
		}
	}

	public void UpdateButtonLevel()
	{
		if (building == null || unknown)
		{
			levelLabel.text = string.Empty;
			NGUITools.SetActive(upgradeArrow.gameObject, false);
			return;
		}
		levelLabel.text = building.level.ToString();
		bool canUpgrade = building.attackable.player == The.Players.Local && building.IsAllowedToUpgrade()
			&& The.Players.Local.Fits(building.GetUpgradeCost());
		NGUITools.SetActive(upgradeArrow.gameObject, canUpgrade);
	}

	public void NotifyResourcesGathered()
	{
		UpdateButtonLevel();
	}

	public void NotifyBuildingStatusChange(UIStatus status)
	{
		UpdateButtonLevel();
	}

	public void Bounce()
	{
		TweenScale tween = TweenScale.Begin(gameObject, 0.3f, Vector3.one);
		tween.from = new Vector3(1.3f, 1.3f, 1f);
		tween.method = UITweener.Method.BounceIn;
	}

	private void OnButtonClick()
	{
		if (building != null && building.attackable.player == The.Players.Local && building.Upgrade())
		{
			Bounce();
		}
		else if (building != null && !building.IsAllowedToUpgrade())
		{
			GuiBase.ShowSmallBuildingInfoPopup(building.buildingKind, The.Players.Local.sessionPlayer, building.level);
		}
		UpdateButtonLevel();
	}

	public override void OnHit(BuildingKind kind, float damage)
	{
	}

	public override void UpdateCooldownPercent(float percent)
	{
		cooldown.fillAmount = percent;
	}

	public override void UpdateHealthPercent(float healthPercent)
	{
		health.fillAmount = healthPercent;
	}

	/// <summary>
	/// The slot stays: its button turns back into an empty slot's.
	/// </summary>
	public override void OnDestroyBuilding(bool sold)
	{
		building = null;
		SetIcon("buildingslot-building-icon16");
		SetAsUnknown();
		ResetCooldown();
	}

	public override void OnUpgradeFinish()
	{
		ResetCooldown();
		UpdateButtonLevel();
		Bounce();
	}

	public override void OnUpgradeStart()
	{
		UpdateButtonLevel();
	}

	public override void OnBuildingReady(bool manually)
	{
		ResetCooldown();
		UpdateButtonLevel();
	}

	public override void OnBuildingStateChanged(Building.State state)
	{
		UpdateButtonLevel();
	}
}
