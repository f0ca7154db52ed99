/*
 * Wires the upgrade screen's top bar to its owning WindowPanelUnlock, which is found by searching
 * for the window whose topMenu points back to this bar. ActivateMenu presses the tab whose index
 * equals the panel's numeric value and remembers that panel for Escape. While enabled, the bar is
 * registered as a resource listener so its gold and ruby labels can be refreshed; it unregisters
 * on disable.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrade screen's top bar: one tab per panel (the current one lit), the gold, rubies and
/// free skill points, a back-to-map button and a menu button; Escape goes back to the map, and
/// from the map to the main menu.
/// </summary>
public class TopMenu : IResourcesListener
{
	public List<UIButton> tabs = new List<UIButton>();
	public UIButton BackToWorldButton;
	public UIButton MenuButton;
	public UILabel freeSkillPoints;
	public UILabel goldLabel;
	public UILabel rubiesLabel;

	/// <summary>
	/// Starts as Units, so Escape before any ActivateMenu call goes to Levels rather than the main
	/// menu.
	/// </summary>
	private WindowPanelUnlock.PanelType activePanel = WindowPanelUnlock.PanelType.Units;
	private WindowPanelUnlock window;

	/// <summary>
	/// The window this bar belongs to (the one whose topMenu it is).
	/// </summary>
	private WindowPanelUnlock windowPanelUnlock
	{
		get
		{
			// The found window is cached. The loop keeps the last match, and if nothing matches,
			// the search runs again on the next access.
			if (window == null)
			{
				foreach (WindowPanelUnlock candidate in FindObjectsOfType(typeof(WindowPanelUnlock)))
				{
					if (candidate.topMenu == this)
					{
						window = candidate;
					}
				}
			}
			return window;
		}
	}

	private void Awake()
	{
		for (int i = 0; i < tabs.Count; i++)
		{
			// The tab index is cast to a panel, so tabs must follow the enum's order. Copying i
			// into a local gives each closure its own value.
			WindowPanelUnlock.PanelType panel = (WindowPanelUnlock.PanelType)i;
			UIEventListener.Get(tabs[i].gameObject).onClick = delegate(GameObject go) { windowPanelUnlock.GoToPanel(panel); };
		}
		UIEventListener.Get(BackToWorldButton.gameObject).onClick = delegate(GameObject go)
		{
			windowPanelUnlock.GoToPanel(WindowPanelUnlock.PanelType.Levels);
		};
		UIEventListener.Get(MenuButton.gameObject).onClick = delegate(GameObject go) { windowPanelUnlock.OpenSettings(); };
	}

	private void OnEnable()
	{
		AddResourceListener();
		UpdateResources();
	}

	private void OnDisable()
	{
		RemoveResourceListener();
	}

	internal void ActivateMenu(WindowPanelUnlock.PanelType panelType)
	{
		activePanel = panelType;
		for (int i = 0; i < tabs.Count; i++)
		{
			tabs[i].SetState(i == (int)panelType ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal, true);
		}
		UpdateResources();
	}

	internal void ShowBackToWorld()
	{
		NGUITools.SetActive(BackToWorldButton.gameObject, true);
	}

	internal void HideBackToWorld()
	{
		NGUITools.SetActive(BackToWorldButton.gameObject, false);
	}

	internal void onEscape()
	{
		if (activePanel != WindowPanelUnlock.PanelType.Levels)
		{
			windowPanelUnlock.GoToPanel(WindowPanelUnlock.PanelType.Levels);
		}
		else
		{
			Session.LoadScene("MainMenu");
		}
	}

	public override void AddResourceListener()
	{
		// The check stops OnEnable from registering the bar twice.
		if (!GuiBase.ResourceListeners.Contains(this))
		{
			GuiBase.AddResourceListener(this);
		}
	}

	public override void RemoveResourceListener()
	{
		GuiBase.RemoveResourceListener(this);
	}

	public override void UpdateResources()
	{
		SessionPlayer player = Session.sessionPlayer;
		if (player != null)
		{
			// With no session player, the gold label keeps its old text. Rubies show blank when no
			// integration service exists.
			goldLabel.text = player.CurrentGold.ToString();
		}
		rubiesLabel.text = Session.IntegrationServiceExists() ? Session.IntegrationService.Get(WealthType.RUBIES).ToString() : string.Empty;
	}

	public override void AnimateListener()
	{
		// The gold label pops from 1.2 scale back to 1 over 0.3 seconds.
		TweenScale tween = TweenScale.Begin(goldLabel.gameObject, 0.3f, Vector3.one);
		tween.from = new Vector3(1.2f, 1.2f, 1f);
	}

	public override GameObject GetGameObject()
	{
		return gameObject;
	}
}
