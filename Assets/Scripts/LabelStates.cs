using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets a UILabel's colour by WidgetState, as TextureStates does for a texture (the entries'
/// textures are not used here).
/// </summary>
[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class LabelStates : MonoBehaviour
{
	public List<TextureColorState> statesList = new List<TextureColorState>();
	public WidgetState state;

	private UILabel label;

	internal void SetState(WidgetState newState, bool checkState = true)
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		else if (checkState && state == newState)
		{
			return;
		}
		state = newState;
		foreach (TextureColorState entry in statesList)
		{
			if (entry.state == newState)
			{
				label.color = entry.color;
				return;
			}
		}
		Debug.LogWarning("Trying to set not existing state for " + name + ": " + newState);
	}
}
