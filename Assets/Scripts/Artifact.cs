/*
 * Models one artifact (kind, level, serial, durability and an optional expiry date) and converts
 * it to and from a JSON object. Prices, upgrade data and the slot all come from the
 * ArtifactsConfig looked up by kind in ArtifactsSetup.Artifacts and are scaled by Level. The
 * ownership checks ask the player first. When the player does not own the artifact, they call
 * Destroy before returning false, so a plain query can remove the artifact.
 */
using RuntimeExceptions;
using System.Linq;
using System;
using UnityEngine;
using Boomlagoon.JSON;

public class Artifact
{
	public ArtifactKind ArtifactKind { get; private set; }

	public pint Level { get; private set; }

	public int Serial { get; private set; }

	/// <summary>
	/// Durability scales the sell price. The checks below treat 0.0001 or less as broken and 0.9999
	/// or more as needing no repair.
	/// </summary>
	public float Durability = 0.0f;
	public DateTime? expireDate;
	/// <summary>
	/// Starts at -1, and nothing in this class changes it.
	/// </summary>
	internal int positionInSlot = -1;
	internal ArtifactSlot slot;
	/// <summary>
	/// Holds the Time.time of the last stamp, which is set on construction and by OnEquip through
	/// DurabilityChecked.
	/// </summary>
	internal float LastDurabilityCheck;
	private ArtifactItemSlot currentStandartItemSlot;

	/// <summary>
	/// DeserializeJson uses this constructor and fills the properties afterwards. Here only
	/// LastDurabilityCheck is stamped.
	/// </summary>
	public Artifact()
	{
		DurabilityChecked();
	}

	public Artifact(ArtifactKind artifactKind, int level, int serial)
	{
		Level = level;
		Serial = serial;
		ArtifactKind = artifactKind;
		DurabilityChecked();
	}

	public static Artifact Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static Artifact DeserializeJson(JsonObject source)
	{
		// A null object gives a null artifact, so a caller such as SessionProgress.DeserializeJson
		// can store null entries.
		if (source == null)
			return null;

		var result = new Artifact();

		result.Durability = (float)source.GetNumber("Durability");
		// There are three cases: a missing key gives null, an empty string leaves the default
		// null, and any other text goes through DateTime.Parse.
		if (source.ContainsKey("expireDate"))
		{
			if (!string.IsNullOrEmpty(source.GetString("expireDate")))
				result.expireDate = DateTime.Parse(source.GetString("expireDate"));
		}
		else
		{
			result.expireDate = null;
		}
		// Reverses SerializeJson, where the name passed through EncodeNonAsciiCharacters.
		// Enum.Parse throws if no ArtifactKind member matches.
		result.ArtifactKind = (ArtifactKind)Enum.Parse(typeof(ArtifactKind), source.GetString("ArtifactKind").DecodeEncodedNonAsciiCharacters());
		// Level was stored as the object from GetForSave and is rebuilt here with pint.Parse.
		result.Level = pint.Parse(source.GetObject("Level"));
		result.Serial = (int)source.GetLong("Serial");
		return result;
	}

	public string Serialize()
	{
		return "/*json*/" + SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		var result = new JsonObject();
		result.Add("Durability", Durability);
		// Without a date the key is left out, and DeserializeJson reads that back as null.
		if (expireDate != null)
			result.Add("expireDate", expireDate.ToString());
		result.Add("ArtifactKind", ArtifactKind.ToString().EncodeNonAsciiCharacters());
		result.Add("Level", Level.GetForSave());
		result.Add("Serial", Serial);
		return result;
	}

	internal ArtifactItemSlot CurrentStandartItemSlot
	{
		get { return currentStandartItemSlot; }
		set { currentStandartItemSlot = value; }
	}

	/// <summary>
	/// When ArtifactsSetup has no entry for the kind, this logs and returns null. The members below
	/// dereference Config directly, so every kind in use needs an entry.
	/// </summary>
	public ArtifactsConfig Config
	{
		get
		{
			ArtifactsConfig res;
			if (ArtifactsSetup.Artifacts.TryGetValue(ArtifactKind, out res))
				return res;
			Debug.LogError("No config for artifact " + ArtifactKind);
			return null;
		}
	}

	public bool CanExpire()
	{
		return expireDate != null;
	}

	public bool IsExpired()
	{
		// A dated item counts as expired once the local time has passed the date.
		return expireDate != null && expireDate < DateTime.Now;
	}

	public bool IsOwnedBy(SessionPlayer player)
	{
		return player.OwnsArtifact(this);
	}

	internal bool IsWorking(SessionPlayer player)
	{
		if (!IsOwnedBy(player))
		{
			Destroy();
			return false;
		}

		// The artifact works only with durability above the threshold and a configured slot other
		// than None.
		return Durability > 0.0001f && GetWorkingSlot() != ArtifactSlot.None;
	}

	public bool CanBeEquipped(SessionPlayer player)
	{
		if (!IsOwnedBy(player))
		{
			Destroy();
			return false;
		}

		if (GetWorkingSlot() == ArtifactSlot.None)
			return false;

		return Durability > 0.0001f;
	}

	public ArtifactSlot GetWorkingSlot()
	{
		return Config.Slot;
	}

	public string GetDescription()
	{
		return Localization.Get(ArtifactKind + "Descr");
	}

	public string GetStatsDescription(SessionPlayer player, int level = 0)
	{
		// A level of 0 stands for the current level, so GetStatsDescription(player) on a level-3
		// artifact describes level 3.
		if (level == 0)
			level = (int)Level;
		return Config.ArtifactDescription(ArtifactKind, level, player);
	}

	public bool CanUpgrade(SessionPlayer player)
	{
		if (!IsOwnedBy(player))
		{
			Destroy();
			return false;
		}

		return Level < Config.MaxArtifactLevel;
	}

	public int GetUpgradeCost()
	{
		// Uses the per-level upgrade cost when one is configured. Otherwise it takes the buy price
		// at the player's highest unlocked level and divides it by 50 in integer math, so 5000
		// becomes 100.
		if (Config.UpgradeCostGold != null)
			return Config.UpgradeCostGold.GetIntValue(Level);
		return Config.BuyPriceGold.GetIntValue(Session.GetPlayer().GetMaxUnlockedLevel()) / 50;
	}

	public float GetUpgradeProbability()
	{
		return Config.UpgradeProbability.GetValue(Level);
	}

	public bool CanSell(SessionPlayer player)
	{
		if (!IsOwnedBy(player))
		{
			Destroy();
			return false;
		}

		return Config.CanSell;
	}

	public int GetSellPrice()
	{
		// With no sell price configured, the base is the buy price divided by 2.5, so 2500 becomes
		// 1000.
		var sellPrice = Config.SellPriceGold != null
			? Config.SellPriceGold.GetValue(Level) : Config.BuyPriceGold.GetValue(Level) / 2.5f;
		// Example: a base of 1000 at Durability 0.5 gives 1000*0.5/10 = 50, which times 10 is 500.
		// A base of 150 gives 7.5, which rounds to 8, giving 80, and the floor lifts that to 100.
		return Mathf.Max(100, Mathf.RoundToInt(sellPrice * Durability / 10) * 10); // кратно 10, минимум 100
	}

	public int GetRepairPriceRubies()
	{
		return Mathf.FloorToInt(Config.RepairCostRubies.GetValue(Level));
	}

	public int GetRepairPriceGold()
	{
		// Uses the same base as GetSellPrice but without durability scaling or rounding to tens.
		var sellPrice = Config.SellPriceGold != null
			? Config.SellPriceGold.GetValue(Level) : Config.BuyPriceGold.GetValue(Level) / 2.5f;
		return Mathf.Max(100, Mathf.RoundToInt(sellPrice));
	}

	public int GetBuyPrice()
	{
		// Example: 12375 / 10 = 1237.5, which floors to 1237, giving 1230.
		return Mathf.FloorToInt(Config.BuyPriceGold.GetValue(Level) / 10) * 10;
	}

	public void IncreaseLevel()
	{
		// Adds 1 with no bound. The MaxArtifactLevel limit is checked only in CanUpgrade.
		Level = Level + 1;
	}

	public int ExpireAfter()
	{
		// Returns the seconds left, truncated toward zero, and negative once the date has passed.
		if (expireDate != null) 
			return (int)(expireDate - DateTime.Now).Value.TotalSeconds;
		return 0;
	}

	public void Destroy()
	{
		// Sets Serial to -1 before handing the object to ArtifactItemSlots.DestroyArtifact.
		Serial = -1;
		ArtifactItemSlots.DestroyArtifact(this);
	}

	public bool CanRepair(SessionPlayer player)
	{
		if (!IsOwnedBy(player))
		{
			Destroy();
			return false;
		}
		return Durability < 0.9999f;
	}

	public override string ToString()
	{
		// Calls GetWorkingSlot, so it needs a config entry for the kind.
		return string.Format("ArtifactKind: {0}, Level: {1}, Serial: {2}, Durability: {3}, ExpireDate: {4}, Slot: {5}", ArtifactKind, Level, Serial, Durability, expireDate, GetWorkingSlot());
	}

	public void DurabilityChecked()
	{
		LastDurabilityCheck = Time.time;
	}

	public void SetLevelLabel(UILabel lvlLabel, GameObject lvlLabelgameObject)
	{
		// Level 1 hides the label. Level 3 of max 5 shows "3/5", and the max level shows "[level]"
		// followed by the max.
		if (Level != 1)
		{
			NGUITools.SetActive(lvlLabelgameObject, true);
			if (Level != Config.MaxArtifactLevel)
				lvlLabel.text = Level + "/" + Config.MaxArtifactLevel;
			else
				lvlLabel.text = "[level]" + Config.MaxArtifactLevel;
		}
		else
			NGUITools.SetActive(lvlLabelgameObject, false);
	}

	public void OnEquip()
	{
		DurabilityChecked();
	}
}
