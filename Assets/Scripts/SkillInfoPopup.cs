/*
 * Lists a button for each skill of the player's current campaign that SkillsSetup allows in the
 * UI, and offers level-up sharing when the integration service supports it. SetSessionPlayer must
 * run before ManualStart, because ManualStart reads the stored player.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillInfoPopup : IngamePopup
{
	public SkillSmallButton skillSmallButtonPrefab;
	public GameObject shareButton;
	public UILabel levelLabel;
	private SessionPlayer sessionPlayer;

	protected override void ManualStart()
	{
		// Counts only the skills that are shown, so hidden skills leave no gaps in the button
		// layout.
		int positionIndex = 0;
		foreach (KeyValuePair<SkillKind, SkillConfig> current in SkillsSetup.GetSkillsForCampaign(this.sessionPlayer.CurrentCampaign))
		{
			if (SkillsSetup.ShowInUI(this.sessionPlayer, current.Key))
			{
				SkillKind skill = current.Key;
				SkillSmallButton skillButton = NGUITools.AddChild(base.gameObject, this.skillSmallButtonPrefab.gameObject).GetComponent<SkillSmallButton>();
				skillButton.SetSessionPlayer(this.sessionPlayer);
				skillButton.SetPositionIndex(positionIndex);
				skillButton.SetSkillKind(skill);
				positionIndex++;
			}
		}
		if (this.shareButton != null)
		{
			// A share handler is attached only when a service exists and can share; otherwise the
			// button is disabled.
			if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
			{
				UIEventListener.Get(this.shareButton.gameObject).onClick = delegate(GameObject a)
				{
					this.ShareAction();
				};
			}
			else
			{
				UIUtils.SetEnabled(this.shareButton.transform, false);
			}
		}
	}

	private void ShareAction()
	{
		Session.IntegrationService.ShareLevelUp(this.sessionPlayer.HeroLevel[this.sessionPlayer.HeroMonster].GetValue(), false);
	}

	public void SetSessionPlayer(SessionPlayer player)
	{
		this.sessionPlayer = player;
		// Shows the level of the player's current hero monster.
		this.levelLabel.text = this.sessionPlayer.HeroLevel[this.sessionPlayer.HeroMonster].GetValue().ToString();
	}
}
