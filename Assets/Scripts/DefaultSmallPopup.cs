using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the small unlock/upgrade popups (building, spell, unit): the level fields the
/// subclasses fill, the gold and ruby buttons, and the title/header/columns layout.
/// </summary>
public class DefaultSmallPopup : IngamePopup
{
	public UILabel dialogTitle;
	public UISprite dialogTitleBack;
	public UILabel header;
	public UILabel description;
	public UILabel description1;
	public UILabel description2;
	public UILabel description3;
	public UISprite Icon;
	public GameObject HeaderIconObject;
	public GameObject buttonUpgrade;
	public GameObject buttonUpgradeRuby;
	public ParticleSystem successParticles;

	protected int maxLevel;
	protected int currentLevel;
	protected int currentHeroLevel;
	protected int nextLevel;
	protected int upgradeCost;
	protected string popupDescr = string.Empty;
	protected UnlockButtonState unlockButtonState;
	protected SessionPlayer localPlayer;

	public void SetPlayer(SessionPlayer player)
	{
		localPlayer = player;
	}

	/// <summary>
	/// Title, header with its icon (none when the icon name is empty), the main text and up to
	/// three stat columns; empty columns are dropped and the rest share the width.
	/// </summary>
	internal void SetContents(string newHeader, string headerIconName, string newDialogTitle, string textDescription, params string[] descriptions)
	{
		dialogTitle.text = newDialogTitle;
		dialogTitleBack.width = Math.Max(220, dialogTitle.width + 30 + 65);
		header.text = newHeader;
		bool hasIcon = !string.IsNullOrEmpty(headerIconName);
		if (hasIcon)
		{
			Icon.spriteName = headerIconName;
		}
		NGUITools.SetActive(HeaderIconObject, hasIcon);
		description.text = textDescription;

		List<string> columns = new List<string>();
		if (descriptions != null)
		{
			foreach (string text in descriptions)
			{
				if (!string.IsNullOrEmpty(text))
				{
					columns.Add(text.Trim());
				}
			}
		}
		UILabel[] labels = { description1, description2, description3 };
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i].text = i < columns.Count ? columns[i] : string.Empty;
			if (columns.Count > 0)
			{
				labels[i].width = 630 / Math.Min(columns.Count, labels.Length);
			}
		}
	}

	/// <summary>
	/// Plays the success effect over the button that made the purchase.
	/// </summary>
	protected void RunSuccessParticles(GameObject button)
	{
		if (successParticles != null)
		{
			ParticleSystem particles = NGUITools.AddChild(button, successParticles.gameObject).GetComponent<ParticleSystem>();
			particles.loop = false;
			particles.Play();
		}
	}
}
