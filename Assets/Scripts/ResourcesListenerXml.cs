/*
 * Shows one of the local side's match resources on a label and is listed with the match GUI while
 * enabled: OnEnable registers and then refreshes, OnDisable unregisters. Registration is skipped
 * when there is no game logic or GUI yet, and this class does not try it again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-match counter of one of the local player's resources (wood, crystal, gold) on the bottom
/// panel; GameGUI.DrawResources refreshes it.
/// </summary>
public class ResourcesListenerXml : IResourcesListener
{
	public ResourceType resourceType = ResourceType.Gold;
	public XmlLabel label;

	private void OnEnable()
	{
		AddResourceListener();
		UpdateResources();
	}

	private void OnDisable()
	{
		RemoveResourceListener();
	}

	public override void AddResourceListener()
	{
		if (The.gameLogic == null || The.gameLogic.gui == null)
		{
			return;
		}
		// A resource's list is made the first time one of its counters registers; the Contains
		// check stops a repeated enable from listing the same counter twice.
		Dictionary<ResourceType, List<IResourcesListener>> listeners = The.gameLogic.gui.resourceListeners;
		if (!listeners.ContainsKey(resourceType))
		{
			listeners.Add(resourceType, new List<IResourcesListener>());
		}
		if (!listeners[resourceType].Contains(this))
		{
			listeners[resourceType].Add(this);
		}
	}

	public override void RemoveResourceListener()
	{
		if (The.gameLogic != null && The.gameLogic.gui != null && The.gameLogic.gui.resourceListeners.ContainsKey(resourceType))
		{
			The.gameLogic.gui.resourceListeners[resourceType].Remove(this);
		}
	}

	public override void UpdateResources()
	{
		if (The.Players != null && The.Players.Local != null)
		{
			// Reads through the ProtectedResources indexer, which gets the value from the
			// resource's pint.
			label.text = The.Players.Local.Resources[resourceType].ToString();
		}
	}

	public override void AnimateListener()
	{
		TweenScale tween = TweenScale.Begin(gameObject, 0.3f, Vector3.one);
		tween.from = new Vector3(1.2f, 1.2f, 1f);
	}

	public override GameObject GetGameObject()
	{
		return gameObject;
	}
}
