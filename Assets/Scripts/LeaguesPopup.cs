/*
 * Fills a league panel in two stages: once the player's own info returns it shows their league
 * icon, name and rank, then requests division members and lists up to ten rows. Placeholders and a
 * spinner stay until each stage completes, and icons are found by league through a dictionary
 * built from the inspector list.
 */
using System.Collections.Generic;
using UnityEngine;


public class LeaguesPopup : IngamePopup {

    public LeaguePlayerRow playerRowPrefab;
	public GameObject playerTable;
	public List<LeagueIcon> leagueIcons;
	private Dictionary<League, LeagueIcon> leagueIconsDics;
	public UILabel leagueNameLabel;
	public UITexture leagueTexture;
	public UILabel myRankLabel;
	public UISprite loading;

	protected override void ManualStart()
	{
		StartLoading();
		// Add throws if two icons in leagueIcons share a league.
		leagueIconsDics = new Dictionary<League, LeagueIcon>();
		foreach (var leagueIcon in leagueIcons)
		{
			leagueIconsDics.Add(leagueIcon.league, leagueIcon);
		}
        // Without the service or the player's info, SetData never runs and the placeholders
        // remain.
        if (Session.IntegrationServiceExists() && Session.IntegrationService.GetMyInfo() != null)
        {
                Session.IntegrationService.GetMyInfo().GetAdditionalData(SetData);
        }
        NGUITools.SetActive(playerRowPrefab.gameObject, false);
    }

	private void SetData(FriendInfoResponse MyFriendInfoResponse, FriendInfo MyFriendInfo)
	{
		var rank = Session.IntegrationService.GetMyRank();
		var league = Session.IntegrationService.GetMyLeague();
		// The indexer throws if the current league has no icon in the list.
		leagueIconsDics[league].SetState(WidgetState.Active);
		leagueTexture.mainTexture = leagueIconsDics[league].icon.GetStateTexture(WidgetState.Active);
		leagueTexture.MakePixelPerfect();
		leagueNameLabel.Localize("LeagueName" + league);
		myRankLabel.text = rank.ToString();
		Session.IntegrationService.ListMyDivisonMembers(AddPlayers);
		StopMyLoading();
	}

	private void AddPlayers(MemberListResponse memberListResponse)
	{
		StopListLoading();
		var counter = 0;
		if(memberListResponse != null && memberListResponse.players != null)
		{
			foreach (OpponentInfoResponse info in memberListResponse.players)
			{
				// Rows stop at ten, and later players are iterated but skipped. Each row sits 32
				// units below the last, so the tenth is at y = -288.
				if (counter < 10)
				{
					var playerRow = NGUITools.AddChild(playerTable, playerRowPrefab.gameObject).GetComponent<LeaguePlayerRow>();
					playerRow.SetData(info.GetPlayerLeagueData(counter));
					playerRow.CheckState();
					playerRow.transform.localPosition = new Vector2(0, counter * -32);
					NGUITools.SetActive(playerRow.gameObject, true);
					counter++;
				}
			};
		} else
		{
			// With no member list, only the player's own data is shown, as the single top row.
			var playerRow = NGUITools.AddChild(playerTable, playerRowPrefab.gameObject).GetComponent<LeaguePlayerRow>();
			playerRow.SetData(Session.IntegrationService.GetMyInfo().GetPlayerLeagueData(counter));
			playerRow.CheckState();
			playerRow.transform.localPosition = new Vector2(0, counter * -32);
			NGUITools.SetActive(playerRow.gameObject, true);
			counter++;
		}

	}

	private void StopMyLoading()
	{
		// Fades the league texture, hidden at alpha 0 by StartLoading, back to full alpha over one
		// second.
		TweenAlpha.Begin(leagueTexture.gameObject, 1, 1);
	}

	private void StartLoading()
	{
		NGUITools.SetActive(loading.gameObject, true);
		leagueTexture.alpha = 0;
		leagueNameLabel.text = "...";
		myRankLabel.text = "...";
	}

	private void StopListLoading()
	{
		NGUITools.SetActive(loading.gameObject, false);
	}
}
