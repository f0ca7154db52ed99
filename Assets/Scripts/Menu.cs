using System;
using UnityEngine;

/// <summary>
/// Frame of the main menu's IMGUI pages (login, register, quality, admin): a column of the given
/// width and height in lines with the page's caption; Escape runs the page's back action.
/// </summary>
public static class Menu
{
	private const float LineHeight = 30f;

	public static void Begin(string caption, int lines, int width, int top, Action onBack)
	{
		GUILayout.BeginVertical(GUILayout.Width(width), GUILayout.Height(lines * LineHeight));
		GUILayout.Space(top);
		GUILayout.Label(Localization.Get(caption));
		if (onBack != null && Utils.BackButtonWasPressed())
		{
			onBack();
		}
	}

	public static void End()
	{
		GUILayout.EndVertical();
	}
}
