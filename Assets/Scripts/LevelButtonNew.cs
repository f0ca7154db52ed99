using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level on the campaign map: locked, open or done (with the stars earned); a click on an open
/// level picks it and starts it through the difficulty selector. Friends' markers sit on the
/// level they reached.
/// </summary>
public class LevelButtonNew : MonoBehaviour
{
	private const float MarkerFadeTime = 1f;
	private const float MarkerSpacing = 30f;

	public int levelIndex;
	public UISprite background;
	public UILabel numberLabel;
	public List<UISprite> stars = new List<UISprite>();

	private static readonly List<KeyValuePair<string, FriendButton>> friendMarkers = new List<KeyValuePair<string, FriendButton>>();
	private int markerCount;

	public static void ClearFriendsOnMap()
	{
		foreach (KeyValuePair<string, FriendButton> marker in friendMarkers)
		{
			if (marker.Value != null)
			{
				NGUITools.Destroy(marker.Value.gameObject);
			}
		}
		friendMarkers.Clear();
	}

	private void Awake()
	{
		UIEventListener.Get(gameObject).onClick = delegate(GameObject go) { StartLevel(); };
	}

	private void OnEnable()
	{
		Sync();
	}

	private LevelConfig GetLevelConfig()
	{
		return Session.CurrentCampaignConfig != null ? Session.CurrentCampaignConfig.GetLevelByIndex(levelIndex) : null;
	}

	/// <summary>
	/// Locked levels are grey; a done level shows one star per difficulty star earned.
	/// </summary>
	internal void Sync()
	{
		LevelConfig level = GetLevelConfig();
		SessionPlayer player = Session.sessionPlayer;
		numberLabel.text = levelIndex.ToString();
		if (level == null || player == null)
		{
			return;
		}
		string name = level.GetLevelName();
		bool unlocked = player.IsLevelUnlocked(name);
		background.color = unlocked ? Color.white : Color.grey;
		int earned = player.IsLevelCompleted(name) ? Session.ToStars(player.CompletedLevels[name]) : 0;
		for (int i = 0; i < stars.Count; i++)
		{
			NGUITools.SetActive(stars[i].gameObject, i < earned);
		}
	}

	/// <summary>
	/// Picks the level for the map's description and play button, and starts it.
	/// </summary>
	internal void StartLevel()
	{
		LevelConfig level = GetLevelConfig();
		if (level == null || !Session.sessionPlayer.IsLevelUnlocked(level.GetLevelName()))
		{
			return;
		}
		Session.CurrentLevel = level;
		if (WorldMapOver.GetInstance() != null)
		{
			WorldMapOver.GetInstance().SetWorldMapDescription(levelIndex);
		}
		GuiBase.ShowDifficultySelectorOrLoadLevel(level);
	}

	/// <summary>
	/// Places a friend's marker on this level. A marker added with show false is the end of a move:
	/// it fades in while the friend's marker on the old level fades out.
	/// </summary>
	public void AddFriend(FriendButton markerPrefab, FriendInfo friendInfo, bool show, bool me)
	{
		FriendButton marker = NGUITools.AddChild(gameObject, markerPrefab.gameObject).GetComponent<FriendButton>();
		marker.SetFriendInfo(friendInfo);
		marker.transform.localPosition = new Vector3(markerCount * MarkerSpacing, me ? MarkerSpacing : 0f, 0f);
		markerCount++;
		if (!show)
		{
			foreach (KeyValuePair<string, FriendButton> old in friendMarkers)
			{
				if (old.Key == friendInfo.uid && old.Value != null)
				{
					GameObject oldMarker = old.Value.gameObject;
					TweenAlpha fadeOut = TweenAlpha.Begin(oldMarker, MarkerFadeTime, 0f);
					EventDelegate.Set(fadeOut.onFinished, () => NGUITools.Destroy(oldMarker), true);
				}
			}
			TweenAlpha fadeIn = TweenAlpha.Begin(marker.gameObject, MarkerFadeTime, 1f);
			fadeIn.from = 0f;
			fadeIn.delay = MarkerFadeTime;
		}
		friendMarkers.Add(new KeyValuePair<string, FriendButton>(friendInfo.uid, marker));
	}
}
