/*
 * Base for UI components that subscribe to and display resource values.
 */
using UnityEngine;

public abstract class IResourcesListener : MonoBehaviour
{
	public abstract void RemoveResourceListener();

	public abstract void AddResourceListener();

	public abstract void UpdateResources();

	public abstract void AnimateListener();

	public abstract GameObject GetGameObject();
}
