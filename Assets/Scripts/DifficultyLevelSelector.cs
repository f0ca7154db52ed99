using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks a difficulty with arrows and keeps it under a prefs key, stored as MainMenu stores it: an
/// index into the difficulties without None.
/// </summary>
public class DifficultyLevelSelector : MonoBehaviour
{
	public UIButton prevButton;
	public UIButton nextButton;
	public UILabel label;

	private readonly List<DifficultyLevel> levels = new List<DifficultyLevel>();
	private PrefsInt prefsData;
	private int index;

	private void Awake()
	{
		foreach (DifficultyLevel level in System.Enum.GetValues(typeof(DifficultyLevel)))
		{
			if (level != DifficultyLevel.None)
			{
				levels.Add(level);
			}
		}
		UIEventListener.Get(prevButton.gameObject).onClick = delegate(GameObject go) { SetIndex(index - 1); };
		UIEventListener.Get(nextButton.gameObject).onClick = delegate(GameObject go) { SetIndex(index + 1); };
	}

	internal void SetPrefsKey(string newPrefKey)
	{
		prefsData = new PrefsInt(newPrefKey, levels.IndexOf(DifficultyLevel.Normal));
		SetIndex(prefsData);
	}

	private void SetIndex(int newIndex)
	{
		index = Mathf.Clamp(newIndex, 0, levels.Count - 1);
		if (prefsData != null)
		{
			prefsData.SetValue(index);
		}
		label.text = Localization.Get(levels[index].ToString());
		prevButton.isEnabled = index > 0;
		nextButton.isEnabled = index < levels.Count - 1;
	}

	internal DifficultyLevel GetDifficulty()
	{
		return levels[index];
	}
}
