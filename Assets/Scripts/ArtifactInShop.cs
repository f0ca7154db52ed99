/*
 * Prices and describes one artifact offered in the shop, and turns it into an owned artifact when
 * bought. The level is rolled once from the config's min and max for the player's highest unlocked
 * level, then kept in Level, so the price, stats text and bought artifact all use the same number.
 * Buying checks for a free slot first and then takes gold.
 */
using System;
using UnityEngine;

public class ArtifactInShop
{
	public ArtifactKind ArtifactKind;
	public ArtifactsConfig Config;
	public int Level = 0;

	/// <summary>
	/// Level 0 means not rolled yet. A missing min or max config returns 1 without storing it, so
	/// the check runs again on every call.
	/// </summary>
	public int GetArtifactLevel()
	{
		if (Level == 0)
		{
			if (Config.ShopArtifactLevelMax == null || Config.ShopArtifactLevelMin == null)
			{
				Debug.LogWarning("Artifact has no ShopArtifactLevel attr!" + Config);
				return 1;
			}

			int maxLevel = Config.ShopArtifactLevelMax.GetIntValue(GetMaxUnlockedLevelIndex());
			int minLevel = Config.ShopArtifactLevelMin.GetIntValue(GetMaxUnlockedLevelIndex());

			if (maxLevel > minLevel)
			{
				// Range's upper bound is exclusive for ints, so min 2 and max 4 gives Range(2, 5),
				// which returns 2, 3 or 4.
				Level = UnityEngine.Random.Range(minLevel, maxLevel + 1);
				return Level;	
			}
			else if (maxLevel < minLevel)
			{
				Debug.LogError("Wrong min/max level configuration for artifact level in shop:" + ArtifactKind);
			}

			// Reached when min equals max, or when max is below min; in both cases the max value
			// is used.
			Level = maxLevel;
			return Level;
		}

		return Level;
	}

	int GetMaxUnlockedLevelIndex()
	{
		SessionPlayer player = Session.GetPlayer();

		return player.GetMaxUnlockedLevel();
	}

	public string GetDescription()
	{
		return Localization.Get(ArtifactKind + "Descr");
	}
	
	/// <summary>
	/// A level of 0 falls back to the shop's rolled level.
	/// </summary>
	public string GetStatsDescription(SessionPlayer player, int level = 0)
	{
		if (level == 0)
		{
			level = GetArtifactLevel();
		}

		return Config.ArtifactDescription(ArtifactKind, level, player);
	}
	
	public override string ToString()
	{
		return string.Format("ArtifactKind: {0}, config: {1}", ArtifactKind, Config);
	}

	public int GetPrice()
	{
		return Config.GetArtifactBuyPrice(GetArtifactLevel());
	}

	public ArtifactSlot GetWorkingSlot()
	{
		return Config.Slot;
	}

	/// <summary>
	/// The artifact is moved to the requested slot position only when the purchase produced one.
	/// </summary>
	internal Artifact ConvertToArtifact(SessionPlayer currentPlayer, ArtifactSlot desiredSlot, int desiredSlotPos, Action onClose = null, Action onConvert = null)
	{
		Artifact result = ConvertToArtifact(currentPlayer, onClose, onConvert);
		if (result != null)
		{
			currentPlayer.MoveArtifactToSlotPos(result, desiredSlot, desiredSlotPos, false, true);
		}
		
		return result;
	}

	internal Artifact ConvertToArtifact(SessionPlayer currentPlayer, Action onClose = null, Action onConvert = null)
	{
		int price = GetPrice();
		
		bool exchangeableSlot = false;
		bool slotFlag = false;
		// The slot is checked before gold is taken, so a full inventory costs nothing; the
		// slotFlag output is not used.
		if (!currentPlayer.HasEmptySlot(GetWorkingSlot(), exchangeableSlot, ref slotFlag))
		{
			GuiBase.OpenBuySlotPopup();

			return null;
		}
		
		Artifact newArtifact = null;

		if (currentPlayer.ConsumeGold(price))
		{
			newArtifact = currentPlayer.CreateArtifact(ArtifactKind, GetArtifactLevel());
			
			// If collecting fails after gold was taken, it is only logged and the artifact is
			// still returned.
			if (!currentPlayer.CollectArtifact(newArtifact, ArtifactCollectType.Bought, exchangeableSlot))
			{
				Debug.LogWarning("Zabrali goldu, a art ne dali! padli!");	
			}
		}
		else
		{
			GuiBase.OpenGoldPaymentWindow(price, "YouNeedMoreGoldDescr2", onClose, onConvert);
			Debug.Log("no gold for buy" + this);
		}
		
		return newArtifact;
	}

	public void SetLevelLabel(UILabel lvlLabel, GameObject lvlLabelgameObject)
	{
		// Level 1 hides the label; level 3 of 5 shows "3/5", and max level shows the tagged max.
		if (GetArtifactLevel() != 1)
		{
			NGUITools.SetActive(lvlLabelgameObject, true);
			
			if (GetArtifactLevel() != Config.MaxArtifactLevel)
			{
				lvlLabel.text = GetArtifactLevel() + "/" + Config.MaxArtifactLevel;	
			}
			else
			{
				lvlLabel.text = "[level]" + Config.MaxArtifactLevel;	
			}
			
		}
		else
		{
			NGUITools.SetActive(lvlLabelgameObject, false);
		}
		
	}

}
