/*
 * Popup for the daily login bonus. SetBonus stores the bonus, shares it automatically when the
 * integration service asks for that, and picks the share or close buttons. It then shows the
 * reward text and icon for the reward type and marks the day strip, with earlier days in normal
 * state and the current day active. Share posts the stored bonus manually and closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusPopup : IngamePopup {
	public List<TextureStates> Days;
	public UILabel HeaderLabel;
	public UILabel RewardLabel;
	public GameObject GoldIcon;
	public GameObject RubyIcon;
	public GameObject ArtIcon;
	public GameObject ShareButtons;
	public GameObject CloseButtons;


	private BonusResponse bonus;

	public void Share() {
		ShareAction (false);
		Close ();
	}

	private void ShareAction( bool automatic) {
		Session.IntegrationService.ShareBonus (bonus, automatic);
	}

	internal void SetBonus(BonusResponse newbonus) {
		bonus = newbonus;
		if ( Session.IntegrationService.AutoShare() ) {
			ShareAction (true);
		}
		if ( Session.IntegrationService.CanShare() ) {
			NGUITools.SetActive(ShareButtons, true);
			NGUITools.SetActive(CloseButtons, false);
		} else {
			NGUITools.SetActive(ShareButtons, false);
			NGUITools.SetActive(CloseButtons, true);
		}

		// Only the matching icon is switched on, and the others keep their current state; a reward
		// type outside these three leaves the label unchanged.
		switch (bonus.rewardType) {
			case RewardType.RUBIES: 
				RewardLabel.text = bonus.amount + " [ruby]";
				NGUITools.SetActive(RubyIcon, true);
				break;
			case RewardType.GOLD: 
				RewardLabel.text = bonus.amount + " [gold]";
				NGUITools.SetActive(GoldIcon, true);	
				break;
			case RewardType.ITEM: 
				RewardLabel.text = Localization.Get( bonus.name );
				NGUITools.SetActive(ArtIcon, true);						
				break;
		}

		// The day wraps around the strip and is written back into the bonus: with 7 entries, day 9
		// becomes 2 and the header shows day 3. An empty Days list makes the modulo throw
		// DivideByZeroException.
		bonus.day = bonus.day % Days.Count;
		HeaderLabel.text = string.Format( Localization.Get("DailyCongratsDescrLong"), bonus.day+1);
		for ( int i = 0; i < bonus.day; i++ ) 
			if (Days.Count > i) 
		    	SetNormalDay(Days[i]);
		
		if (Days.Count > bonus.day)
			SetActiveDay(Days[bonus.day]);
	}


	/// <summary>
	/// Active days get a warm text colour with an orange glow, while SetNormalDay uses a cyan pair;
	/// both skip the colours when no "Label" child exists.
	/// </summary>
	private void SetActiveDay(TextureStates day) {
		Transform t = day.transform;
		day.SetState(WidgetState.Active, true);
		if ( t.FindChild("Label") != null ) { 
			UILabel label = t.FindChild("Label").GetComponent<UILabel>();
			label.color = NGUIText.ParseColor("FFFDC3", 0);
			label.effectColor = new Color(1, (float) 0.64, 0, 0.28f);
		}
	}

	private void SetNormalDay(TextureStates day) {
		Transform t = day.transform;

		day.SetState(WidgetState.Normal, true);
		if ( t.FindChild("Label") != null ) { 
			UILabel label = t.FindChild("Label").GetComponent<UILabel>();
			label.color = NGUIText.ParseColor("C3FFFC", 0);
			label.effectColor = new Color(0, (float) 0.79, 1, 0.28f);
		}
	}
}
