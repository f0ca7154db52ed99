using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build menu over a free building spawn in building mode: one button per building role the slot
/// allows (enabled when the local player can build it now) and a destroy button over the player's
/// own building.
/// </summary>
public class SmallBuildPanel : MonoBehaviour
{
	public UIButton buildButtonPrefab;
	public UIButton destroyButton;
	public UIGrid grid;

	private BuildingSpawn buildingSpawn;
	private readonly Dictionary<BuildingRole, UIButton> buttons = new Dictionary<BuildingRole, UIButton>();
	private bool panelEnabled = true;

	internal BuildingSpawn BuildingSpawn
	{
		get { return buildingSpawn; }
	}

	public void SetBuildingSpawn(BuildingSpawn spawn)
	{
		buildingSpawn = spawn;
		NGUITools.SetActive(buildButtonPrefab.gameObject, false);
		UIEventListener.Get(destroyButton.gameObject).onClick = delegate(GameObject go)
		{
			if (buildingSpawn.building != null)
			{
				GuiBase.DestroyConfirmPopup(buildingSpawn.building);
			}
		};
		DrawButtons();
	}

	/// <summary>
	/// Builds the role buttons once, then refreshes which are shown and enabled.
	/// </summary>
	public void DrawButtons()
	{
		PlayerClass local = The.Players.Local;
		foreach (BuildingRole role in System.Enum.GetValues(typeof(BuildingRole)))
		{
			if (role == BuildingRole.None || role == BuildingRole.Main || !buildingSpawn.slot.Allows(role))
			{
				continue;
			}
			BuildingKind kind = BuildingsSetup.GetBuildingKind(local.Race, role);
			if (kind == BuildingKind.None || !local.IsUnlocked(kind))
			{
				continue;
			}
			if (!buttons.ContainsKey(role))
			{
				BuildingRole buildRole = role;
				GameObject button = NGUITools.AddChild(grid.gameObject, buildButtonPrefab.gameObject);
				button.name = role.ToString();
				SdUtils.SetSpriteName(button, SdUtils.GetSpriteName(kind, "icon90"));
				UIEventListener.Get(button).onClick = delegate(GameObject go) { Build(buildRole); };
				buttons.Add(role, button.GetComponent<UIButton>());
			}
		}
		grid.Reposition();
		Refresh();
	}

	private void Build(BuildingRole role)
	{
		if (buildingSpawn.Build(role, The.Players.Local))
		{
			The.ui.uiStatus = UIStatus.Normal;
			The.ui.NotifyBuildingStatusChange();
		}
		Refresh();
	}

	internal UIButton GetSmallBuildButton(BuildingRole role)
	{
		UIButton button;
		return buttons.TryGetValue(role, out button) ? button : destroyButton;
	}

	/// <summary>
	/// Shown in building mode only, and only for spawns the local player may build on.
	/// </summary>
	private void Refresh()
	{
		PlayerClass local = The.Players.Local;
		bool show = panelEnabled && The.ui != null && The.ui.uiStatus == UIStatus.BuildingMode && buildingSpawn.IsAllowedToBuid(local);
		NGUITools.SetActive(grid.gameObject, show && buildingSpawn.building == null);
		NGUITools.SetActive(destroyButton.gameObject, show && buildingSpawn.building != null);
		foreach (KeyValuePair<BuildingRole, UIButton> pair in buttons)
		{
			pair.Value.isEnabled = buildingSpawn.IsAllowedToBuidNow(pair.Key, local);
		}
	}

	public void NotifyBuildingStatusChange(UIStatus status)
	{
		Refresh();
	}

	public void NotifyResourcesGathered()
	{
		Refresh();
	}

	public void EnablePanel()
	{
		panelEnabled = true;
		Refresh();
	}

	public void DisablePanel()
	{
		panelEnabled = false;
		Refresh();
	}

	/// <summary>
	/// The panel follows its spawn; its size follows the interface scale.
	/// </summary>
	public void SetPanelPositionAndSize()
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one * GuiBase.resizeKoef;
	}
}
