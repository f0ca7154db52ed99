using System;
using UnityEngine;

/// <summary>
/// One button of the "new items" popup: icon, title and level of a unit, spell, building or
/// artifact; a click opens that item's popup. Artifacts that expire show the time left, and an
/// artifact the player no longer owns is shown greyed and does nothing.
/// </summary>
public class NewItemKind : MonoBehaviour
{
	public UISprite icon;
	public UILabel title;
	public UILabel levelLabel;
	public GameObject timeoutPanel;
	public UILabel timeoutLabel;

	private Action action;
	private Artifact artifact;
	private Artifact timeoutArtifact;

	private void Awake()
	{
		UIEventListener.Get(gameObject).onClick = delegate(GameObject go)
		{
			if (action != null)
			{
				action();
			}
		};
	}

	public void SetLevel(int level)
	{
		levelLabel.text = level.ToString();
		NGUITools.SetActive(levelLabel.gameObject, level > 0);
	}

	public void SetSprite(string spriteName)
	{
		icon.spriteName = spriteName;
	}

	public void SetTitle(string key)
	{
		title.text = Localization.Get(key);
	}

	public void SetAction(Action newAction)
	{
		action = newAction;
	}

	public void SetArtifact(Artifact newArtifact)
	{
		artifact = newArtifact;
	}

	public void DisableTimeoutPanel()
	{
		timeoutArtifact = null;
		NGUITools.SetActive(timeoutPanel, false);
	}

	public void EnableTimeoutPanel(Artifact expiring)
	{
		timeoutArtifact = expiring != null && expiring.CanExpire() ? expiring : null;
		NGUITools.SetActive(timeoutPanel, timeoutArtifact != null);
		UpdateTimeout();
	}

	/// <summary>
	/// An artifact sold, broken or expired since the popup was filled loses its button's action.
	/// </summary>
	public void RecheckArtifact()
	{
		bool owned = artifact != null && Session.GetPlayer() != null && artifact.IsOwnedBy(Session.GetPlayer())
			&& !(artifact.CanExpire() && artifact.IsExpired());
		icon.color = owned ? Color.white : Color.grey;
		if (!owned)
		{
			action = null;
		}
	}

	private void Update()
	{
		UpdateTimeout();
	}

	private void UpdateTimeout()
	{
		if (timeoutArtifact == null)
		{
			return;
		}
		TimeSpan left = TimeSpan.FromSeconds(Mathf.Max(0, timeoutArtifact.ExpireAfter()));
		timeoutLabel.text = string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}
}
