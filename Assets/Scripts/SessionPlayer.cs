/*
 * Keeps one player's saved progress and applies the game rules that change it: gold, stars,
 * unlocked and completed levels and campaigns per campaign, and, through the SessionProgress entry
 * for CurrentCampaignGroup, hero level, experience, skills, spells, monsters, buildings and
 * artifacts. Most hero-side properties index SessionProgress[CurrentCampaignGroup] and then
 * HeroMonster, so CheckCampaign, CheckHero and Validate must create those entries before other
 * code reads them. Saving builds the text and hash in GetSaveTextAndHash, encrypts it when
 * GlobalSetup.EncryptSave is set, and writes the name, data, hash and format keys to PlayerPrefs,
 * with a bounded run of numbered backups. Loading checks the format version and hash, deserializes
 * twice so the stored Key can seed JsonHelper.SaveRandom, then runs Validate and CheckHero.
 * Artifacts are stored by serial in Artifacts, and their places are serial lists per ArtifactSlot,
 * where ArtifactSlot.None is the backpack and 0 marks an empty position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Boomlagoon.JSON;
using JsonFx.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public class SessionPlayer
{
	/// <summary>
	/// Each completed endless mission is worth this many stars in GetEarnedStars and
	/// GetEarnedStarsForLevel; for example, an endless count of 3 adds 12 stars.
	/// </summary>
	private const int StarsPerEndlessMission = 4;
    
	/// <summary>
	/// PurgeBackups deletes the oldest backups until fewer than this many remain, so with the new
	/// backup written there are at most this many numbered backups.
	/// </summary>
	private const int BackupCountLimit = 10;

	/// <summary>
	/// Validate gives the current hero this backpack size when its SessionProgress has no
	/// BackpackSize entry yet.
	/// </summary>
	private const int DefaultBackpackSize = 3;

	public string Name;

	public DifficultyLevel DifficultyLevel;

	public string Description;

	public string LastSaveTime;

	public string LastSaveDevice;

	/// <summary>
	/// GetSaveTextAndHash sets this to a hash of a first serialize pass and writes it into the
	/// save; LoadDecryptedProgressData reads it back in a first pass and puts it into
	/// JsonHelper.SaveRandom before the checked pass.
	/// </summary>
	public int Key;

	public Campaign CurrentCampaign;

	/// <summary>
	/// Holds the last serial handed out by GenerateArtifactSerial. It is saved with the player, so
	/// new serials keep counting up after a reload and never repeat one already in Artifacts.
	/// </summary>
	public int ArtifactSerialGenerator;

	/// <summary>
	/// Gold per campaign. SetupForCampaign adds a 0 entry for each campaign it sets up; AddGold,
	/// WithdrawGold and CheckGold index the current campaign directly and throw
	/// KeyNotFoundException when that entry is missing, while CurrentGold returns 0 with a warning.
	/// </summary>
	public Dictionary<Campaign, pint> Gold = new Dictionary<Campaign, pint>
	                                         {
	                                         	{Campaign.None, 0}
	                                         };
	/// <summary>
	/// A value of 1 marks a campaign as unlocked. CheckUnlockRaw only ever writes 1, so a campaign
	/// that was unlocked stays unlocked even if its requirements change.
	/// </summary>
	public Dictionary<Campaign, pint> UnlockedCampaigns = new Dictionary<Campaign, pint>();

	/// <summary>
	/// StartCampaign writes 1 here the first time a campaign is started; IsCampaignStarted compares
	/// with 1.
	/// </summary>
	public Dictionary<Campaign, pint> StartedCampaigns = new Dictionary<Campaign, pint>();

	/// <summary>
	/// CompleteCurrentCampaign writes 1 here; CheckUnlockRaw reads these flags as the requirements
	/// for unlocking other campaigns.
	/// </summary>
	public Dictionary<Campaign, pint> CompletedCampaigns = new Dictionary<Campaign, pint>();

	/// <summary>
	/// A value of 1 for the current campaign lifts the level caps in UpgradeSpell and
	/// UpgradeMonster. It is set on campaign completion only when the campaign config enables
	/// endless mode.
	/// </summary>
	public Dictionary<Campaign, pint> EndlessUnlocked = new Dictionary<Campaign, pint>();

	/// <summary>
	/// The highest endless mission index completed per campaign. CompleteLevel keeps the maximum,
	/// so finishing a lower index never lowers it.
	/// </summary>
	public Dictionary<Campaign, pint> CompletedEndlessCount = new Dictionary<Campaign, pint>();

	/// <summary>
	/// A value of 1 for the current campaign makes WasFinalScreenShowed return true.
	/// </summary>
	public Dictionary<Campaign, pint> FinalScreenShowed = new Dictionary<Campaign, pint>();

	/// <summary>
	/// Stars bought but not yet spent on raising completed levels. AssignStars spends them on
	/// levels below Insane, and what is left stays here and counts in GetTotalStarsEarnedAndBought.
	/// </summary>
	public Dictionary<Campaign, pint> StarsBought = new Dictionary<Campaign, pint>();

	/// <summary>
	/// Rubies spent per campaign, added by OnRubiesConsumed. GetMaxPossibleGold converts them into
	/// gold, and GetMonsterAddLevel turns them into extra monster levels.
	/// </summary>
	public Dictionary<Campaign, pint> ConsumedRubies = new Dictionary<Campaign, pint>();

	/// <summary>
	/// The best difficulty reached per level name. An entry of DifficultyLevel.None counts as not
	/// completed in IsLevelCompleted.
	/// </summary>
	public Dictionary<string, DifficultyLevel> CompletedLevels = new Dictionary<string, DifficultyLevel>();

	/// <summary>
	/// Win count per difficulty per level name. UpdateLevelStars adds one per win; GetWinCount sums
	/// the counts and GetMaxPossibleGold multiplies gold amounts by them.
	/// </summary>
	public Dictionary<string, Dictionary<DifficultyLevel, pint>> CompletedLevelsByDifficulty =
		new Dictionary<string, Dictionary<DifficultyLevel, pint>>();

	/// <summary>
	/// A value of 1 marks a level as unlocked; IsLevelUnlocked compares with 1.
	/// </summary>
	public Dictionary<string, pint> UnlockedLevels = new Dictionary<string, pint>();

	/// <summary>
	/// Running total of first-win gold paid per level, added by AddWinGoldOnce.
	/// </summary>
	public Dictionary<string, pint> WinGoldByLevel = new Dictionary<string, pint>();

	public Dictionary<string, pint> WinExpByLevel = new Dictionary<string, pint>();

	/// <summary>
	/// One progress record per CampaignGroup, so every campaign in a group shares hero levels,
	/// skills, upgrades and artifacts. The hero-side properties below read the entry for
	/// CurrentCampaignGroup.
	/// </summary>
	public Dictionary<CampaignGroup, SessionProgress> SessionProgress = new Dictionary<CampaignGroup, SessionProgress>();

	/// <summary>
	/// Gold earned before a campaign is selected. AddBonusGold stores it here, and ApplyGoldBonus
	/// later moves it into the current campaign and resets this to 0.
	/// </summary>
	public pint BonusGold = 0;

	/// <summary>
	/// Per offer event, a list of int masks with one bit per offer id. CheckOffer pads the list so
	/// the word that holds a given id always exists.
	/// </summary>
	public Dictionary<OfferEvent, List<int>> ShowedOffers = new Dictionary<OfferEvent, List<int>>();

	/// <summary>
	/// Per-game statistics. WinLevel, AddExpUsingWisdom and CheckBrokenArtifacts use it without a
	/// null check, so it must be set before they run; DestroyArtifact and CollectArtifactRaw skip
	/// it when it is null.
	/// </summary>
	internal GameInfo gameInfo;

	/// <summary>
	/// Set by ChangeCampaign. AddBonusGold adds gold straight to the campaign once this is true and
	/// keeps it in BonusGold before that.
	/// </summary>
	internal bool CampaignSelected;

	/// <summary>
	/// The race used to map building roles to kinds, and to filter which kinds AutoUpgrade may
	/// raise.
	/// </summary>
	internal Race Race;

	/// <summary>
	/// The key for nearly every per-hero dictionary, including levels, skills, experience, backpack
	/// size and equipped artifacts. Changing it without running CheckHero or Validate leaves those
	/// lookups without entries.
	/// </summary>
	internal MonsterKind HeroMonster;

	/// <summary>
	/// Set by CheckCampaign from the campaign config. It chooses which SessionProgress entry the
	/// hero-side properties use.
	/// </summary>
	internal CampaignGroup CurrentCampaignGroup;

	/// <summary>
	/// Cache of final skill values, hero values plus working artifacts, filled by
	/// RecalculateSkills. GetSkillValue and GetHeroConfigRaw read it without a null check, so
	/// ApplySkills must run first; Validate does this.
	/// </summary>
	private Dictionary<SkillKind, float> actualSkillValues;

	/// <summary>
	/// When set, UpdateExpirience sends the current experience, level bounds, hero level and skill
	/// points to it.
	/// </summary>
	internal ExpProgressListener expListener;

	/// <summary>
	/// When set, ApplySkills and OnHeroLevelUp push changes into it, and AutoUpgradeBuildings
	/// writes the newly raised kinds into its gameInfo.
	/// </summary>
	internal PlayerClass player;

	/// <summary>
	/// The highest level index known to be unlocked or completed. Validate recomputes it from the
	/// saved level records and UnlockLevel raises it, so it is rebuilt rather than saved.
	/// </summary>
	private int maxUnlockedLevelIndex;

	/// <summary>
	/// Buildings that CheckAutoUnlock raised to level 1 for free, each mapped to that level.
	/// </summary>
	internal Dictionary<BuildingKind, int> autoUpgradedBuildingList = new Dictionary<BuildingKind, int>();

    /// <summary>
    /// All of these properties index SessionProgress by CurrentCampaignGroup, so each one throws
    /// KeyNotFoundException until CheckCampaign has added that group's entry. They return the live
    /// dictionaries, so writes through them change the saved progress.
    /// </summary>
    internal Dictionary<MonsterKind, pint> HeroLevel
    {
        get { return SessionProgress[CurrentCampaignGroup].HeroLevel; }
    }
    
    internal Dictionary<MonsterKind, pint> SkillPoints
    {
        get { return SessionProgress[CurrentCampaignGroup].SkillPoints; }
    }
    
    internal Dictionary<MonsterKind, pint> Experience
    {
        get { return SessionProgress[CurrentCampaignGroup].Experience; }
    }
    
    internal Dictionary<MonsterKind, pint> MonsterLevel
    {
        get { return SessionProgress[CurrentCampaignGroup].MonsterLevel; }
    }
    
    internal Dictionary<BuildingKind, pint> BuildingLevel
    {
        get { return SessionProgress[CurrentCampaignGroup].BuildingLevel; }
    }

    internal Dictionary<SpellKind, pint> HeroSpellLevel
    {
        get { return SessionProgress[CurrentCampaignGroup].HeroSpellLevel; }
    }

    internal Dictionary<MonsterKind, Dictionary<SkillKind, pint>> HeroSkillLevel
    {
        get { return SessionProgress[CurrentCampaignGroup].HeroSkillLevel; }
    }

    /// <summary>
    /// Needs a SkillsForUpgrade entry for HeroMonster; GetSkillsForUpgrade rolls one first when it
    /// is missing.
    /// </summary>
    internal List<int> CurrentSkillsForUpgrade
    {
        get { return SessionProgress[CurrentCampaignGroup].SkillsForUpgrade[HeroMonster]; }
    }
    
    /// <summary>
    /// Needs a BackpackSize entry for HeroMonster, which Validate adds with DefaultBackpackSize
    /// when it is missing.
    /// </summary>
    internal int BackpackSize
    {
        get { return (int) SessionProgress[CurrentCampaignGroup].BackpackSize[HeroMonster]; }
    }
    
    internal Dictionary<int, Artifact> Artifacts
    {
        get { return SessionProgress[CurrentCampaignGroup].Artifacts; }
    }
    
    internal Dictionary<ArtifactKind, int> ArtifactCount
    {
        get { return SessionProgress[CurrentCampaignGroup].ArtifactCount; }
    }
    
    internal Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>> EquippedArtifacts
    {
        get { return SessionProgress[CurrentCampaignGroup].EquippedArtifacts; }
    }

	/// <summary>
	/// Parses the text with the Boomlagoon JSON parser and maps it into a player through
	/// DeserializeJson.
	/// </summary>
	public static SessionPlayer Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	/// <summary>
	/// A null source gives null. Each dictionary present in the JSON replaces the default, so a
	/// missing section keeps the field initializer value, including Gold's None entry.
	/// </summary>
	public static SessionPlayer DeserializeJson (JsonObject source)
	{
		if (source==null) {return null;}
		SessionPlayer result = new SessionPlayer ();
		result.Name =  source.GetString("Name");
		// Enum fields are stored by name. The name is decoded with
		// Utils.DecodeEncodedNonAsciiCharacters to match EncodeNonAsciiCharacters on write, and
		// Enum.Parse throws on a name the enum does not have, so renaming an enum member breaks
		// loading of saves that use the old name.
		result.DifficultyLevel = (global::DifficultyLevel)(int)Enum.Parse(typeof(global::DifficultyLevel), Utils.DecodeEncodedNonAsciiCharacters(source.GetString("DifficultyLevel")));
		result.Description =  source.GetString("Description");
		result.LastSaveTime =  source.GetString("LastSaveTime");
		result.LastSaveDevice =  source.GetString("LastSaveDevice");
		// Numbers come back from the JSON as long values and are cast down to int.
		result.Key = (int)source.GetLong("Key");
		result.CurrentCampaign = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(source.GetString("CurrentCampaign")));
		result.ArtifactSerialGenerator = (int)source.GetLong("ArtifactSerialGenerator");
		JsonObject goldJson = source.GetObject("Gold");
		if(goldJson!=null){
			result.Gold = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in goldJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				// Each pint is parsed between PushMemberName and PopMemberName of its key, which
				// keeps JsonHelper's member-name stack in step with the nesting of the JSON.
				JsonHelper.PushMemberName(dictKey.ToString());
				// A pint value is read from a JSON object (entry.Value.Obj), not from a plain
				// number, which matches the value that GetForSave produces on write.
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				// Dictionary.Add throws ArgumentException if two JSON keys parse to the same enum
				// value, so a section with duplicate campaign keys stops the whole load.
				result.Gold.Add(dictKey, dictValue);
			}
		}
		JsonObject unlockedCampaignsJson = source.GetObject("UnlockedCampaigns");
		if(unlockedCampaignsJson!=null){
			result.UnlockedCampaigns = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in unlockedCampaignsJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.UnlockedCampaigns.Add(dictKey, dictValue);
			}
		}
		JsonObject startedCampaignsJson = source.GetObject("StartedCampaigns");
		if(startedCampaignsJson!=null){
			result.StartedCampaigns = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in startedCampaignsJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.StartedCampaigns.Add(dictKey, dictValue);
			}
		}
		JsonObject completedCampaignsJson = source.GetObject("CompletedCampaigns");
		if(completedCampaignsJson!=null){
			result.CompletedCampaigns = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in completedCampaignsJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.CompletedCampaigns.Add(dictKey, dictValue);
			}
		}
		JsonObject endlessUnlockedJson = source.GetObject("EndlessUnlocked");
		if(endlessUnlockedJson!=null){
			result.EndlessUnlocked = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in endlessUnlockedJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.EndlessUnlocked.Add(dictKey, dictValue);
			}
		}
		JsonObject completedEndlessCountJson = source.GetObject("CompletedEndlessCount");
		if(completedEndlessCountJson!=null){
			result.CompletedEndlessCount = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in completedEndlessCountJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.CompletedEndlessCount.Add(dictKey, dictValue);
			}
		}
		JsonObject finalScreenShowedJson = source.GetObject("FinalScreenShowed");
		if(finalScreenShowedJson!=null){
			result.FinalScreenShowed = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in finalScreenShowedJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.FinalScreenShowed.Add(dictKey, dictValue);
			}
		}
		JsonObject starsBoughtJson = source.GetObject("StarsBought");
		if(starsBoughtJson!=null){
			result.StarsBought = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in starsBoughtJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.StarsBought.Add(dictKey, dictValue);
			}
		}
		JsonObject consumedRubiesJson = source.GetObject("ConsumedRubies");
		if(consumedRubiesJson!=null){
			result.ConsumedRubies = new Dictionary<global::Campaign, pint>();
			foreach (KeyValuePair<string, JSONValue> entry in consumedRubiesJson)
			{
				Campaign dictKey = (global::Campaign)(int)Enum.Parse(typeof(global::Campaign), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.ConsumedRubies.Add(dictKey, dictValue);
			}
		}
		JsonObject completedLevelsJson = source.GetObject("CompletedLevels");
		if(completedLevelsJson!=null){
			result.CompletedLevels = new Dictionary<string, global::DifficultyLevel>();
			foreach (KeyValuePair<string, JSONValue> entry in completedLevelsJson)
			{
				// Level-keyed sections use the raw JSON key as the level name, without the
				// non-ASCII decoding used for enum keys.
				String dictKey = entry.Key;
				JsonHelper.PushMemberName(dictKey.ToString());
				// The difficulty is stored as an enum name string, so this reads entry.Value.Str
				// instead of an object.
				global::DifficultyLevel dictValue = (global::DifficultyLevel)(int)Enum.Parse(typeof(global::DifficultyLevel), Utils.DecodeEncodedNonAsciiCharacters(entry.Value.Str));
				JsonHelper.PopMemberName();
				result.CompletedLevels.Add(dictKey, dictValue);
			}
		}
		JsonObject completedLevelsByDifficultyJson = source.GetObject("CompletedLevelsByDifficulty");
		if(completedLevelsByDifficultyJson!=null){
			result.CompletedLevelsByDifficulty = new Dictionary<string, Dictionary<global::DifficultyLevel, pint>>();
			foreach (KeyValuePair<string, JSONValue> entry in completedLevelsByDifficultyJson)
			{
				String dictKey = entry.Key;
				JsonHelper.PushMemberName(dictKey.ToString());
				Dictionary<global::DifficultyLevel, pint> dictValue = (new Dictionary<global::DifficultyLevel, pint>());
				// The inner object maps difficulty names to win counts for this one level.
				foreach (KeyValuePair<string, JSONValue> subEntry in entry.Value.Obj)
				{
					DifficultyLevel subDictKey = (global::DifficultyLevel)(int)Enum.Parse(typeof(global::DifficultyLevel), Utils.DecodeEncodedNonAsciiCharacters(subEntry.Key));
					JsonHelper.PushMemberName(subDictKey.ToString());
					pint subDictValue = (pint.Parse(subEntry.Value.Obj));
					JsonHelper.PopMemberName();
					dictValue.Add(subDictKey, subDictValue);
				}
				// The outer level name is popped only after all of its inner entries, so it stays
				// below them on the member-name stack while they are parsed.
				JsonHelper.PopMemberName();
				result.CompletedLevelsByDifficulty.Add(dictKey, dictValue);
			}
		}
		JsonObject unlockedLevelsJson = source.GetObject("UnlockedLevels");
		if(unlockedLevelsJson!=null){
			result.UnlockedLevels = new Dictionary<string, global::pint>();
			foreach (KeyValuePair<string, JSONValue> entry in unlockedLevelsJson)
			{
				String dictKey = entry.Key;
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.UnlockedLevels.Add(dictKey, dictValue);
			}
		}
		JsonObject winGoldByLevelJson = source.GetObject("WinGoldByLevel");
		if(winGoldByLevelJson!=null){
			result.WinGoldByLevel = new Dictionary<string, global::pint>();
			foreach (KeyValuePair<string, JSONValue> entry in winGoldByLevelJson)
			{
				String dictKey = entry.Key;
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.WinGoldByLevel.Add(dictKey, dictValue);
			}
		}
		JsonObject winExpByLevelJson = source.GetObject("WinExpByLevel");
		if(winExpByLevelJson!=null){
			result.WinExpByLevel = new Dictionary<string, global::pint>();
			foreach (KeyValuePair<string, JSONValue> entry in winExpByLevelJson)
			{
				String dictKey = entry.Key;
				JsonHelper.PushMemberName(dictKey.ToString());
				pint dictValue = (pint.Parse(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.WinExpByLevel.Add(dictKey, dictValue);
			}
		}
		JsonObject sessionProgressJson = source.GetObject("SessionProgress");
		if(sessionProgressJson!=null){
			result.SessionProgress = new Dictionary<global::CampaignGroup, global::SessionProgress>();
			foreach (KeyValuePair<string, JSONValue> entry in sessionProgressJson)
			{
				CampaignGroup dictKey = (global::CampaignGroup)(int)Enum.Parse(typeof(global::CampaignGroup), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				// Each campaign group's progress is read by SessionProgress.DeserializeJson under
				// its group name.
				SessionProgress dictValue = (global::SessionProgress.DeserializeJson(entry.Value.Obj));
				JsonHelper.PopMemberName();
				result.SessionProgress.Add(dictKey, dictValue);
			}
		}
		result.BonusGold = (pint.Parse(source.GetObject("BonusGold")));
		JsonObject showedOffersJson = source.GetObject("ShowedOffers");
		if(showedOffersJson!=null){
			result.ShowedOffers = new Dictionary<global::OfferEvent, System.Collections.Generic.List<int>>();
			foreach (KeyValuePair<string, JSONValue> entry in showedOffersJson)
			{
				OfferEvent dictKey = (global::OfferEvent)(int)Enum.Parse(typeof(global::OfferEvent), Utils.DecodeEncodedNonAsciiCharacters(entry.Key));
				JsonHelper.PushMemberName(dictKey.ToString());
				List<int> dictValue = (new List<int>());
				// The offer masks are a JSON array; each element is read as a long and cast to
				// int, so a mask written from an int with its top bit set comes back with the same
				// bits.
				foreach (JSONValue subEntry in entry.Value.Array)
				{
					// The event name is pushed again for each array element, so it is on the stack
					// twice while an element is read.
					JsonHelper.PushMemberName(dictKey.ToString());
					int subDictValue = (int)subEntry.Long;
					JsonHelper.PopMemberName();
					dictValue.Add(subDictValue);
				}
				JsonHelper.PopMemberName();
				result.ShowedOffers.Add(dictKey, dictValue);
			}
		}

		return result;
	}

	public string Serialize()
	{
		return "/*json*/"+SerializeJson();
	}

	/// <summary>
	/// Writes the same sections that DeserializeJson reads. A dictionary that is null is left out,
	/// and loading then keeps that field's initializer value.
	/// </summary>
	public JsonObject SerializeJson ()
	{
		JsonObject json = new JsonObject();
		json.Add("Name", Name);
		json.Add("DifficultyLevel", Utils.EncodeNonAsciiCharacters(this.DifficultyLevel.ToString()));
		json.Add("Description",Description);
		json.Add("LastSaveTime",LastSaveTime);
		json.Add("LastSaveDevice",LastSaveDevice);
		json.Add("Key",Key);
		json.Add("CurrentCampaign", Utils.EncodeNonAsciiCharacters(CurrentCampaign.ToString()));
		json.Add("ArtifactSerialGenerator",ArtifactSerialGenerator);
		// Each campaign key is written with ToString and each pint value through GetForSave, the
		// form DeserializeJson expects to read back with pint.Parse.
		if(Gold!=null){
			JsonObject goldJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in Gold)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				goldJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("Gold", goldJson);
		}
		if(UnlockedCampaigns!=null){
			JsonObject unlockedCampaignsJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in UnlockedCampaigns)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				unlockedCampaignsJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("UnlockedCampaigns", unlockedCampaignsJson);
		}
		if(StartedCampaigns!=null){
			JsonObject startedCampaignsJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in StartedCampaigns)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				startedCampaignsJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("StartedCampaigns", startedCampaignsJson);
		}
		if(CompletedCampaigns!=null){
			JsonObject completedCampaignsJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in CompletedCampaigns)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				completedCampaignsJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("CompletedCampaigns", completedCampaignsJson);
		}
		if(EndlessUnlocked!=null){
			JsonObject endlessUnlockedJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in EndlessUnlocked)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				endlessUnlockedJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("EndlessUnlocked", endlessUnlockedJson);
		}
		if(CompletedEndlessCount!=null){
			JsonObject completedEndlessCountJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in CompletedEndlessCount)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				completedEndlessCountJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("CompletedEndlessCount", completedEndlessCountJson);
		}
		if(FinalScreenShowed!=null){
			JsonObject finalScreenShowedJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in FinalScreenShowed)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				finalScreenShowedJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("FinalScreenShowed", finalScreenShowedJson);
		}
		if(StarsBought!=null){
			JsonObject starsBoughtJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in StarsBought)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				starsBoughtJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("StarsBought", starsBoughtJson);
		}
		if(ConsumedRubies!=null){
			JsonObject consumedRubiesJson = new JsonObject();
			foreach (KeyValuePair<Campaign, pint> entry in ConsumedRubies)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				consumedRubiesJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("ConsumedRubies", consumedRubiesJson);
		}
		if(CompletedLevels!=null){
			JsonObject completedLevelsJson = new JsonObject();
			foreach (KeyValuePair<String, DifficultyLevel> entry in CompletedLevels)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				// The difficulty is written as its enum name, which DeserializeJson reads back
				// from a string.
				completedLevelsJson.Add(entry.Key.ToString(), entry.Value.ToString());
				JsonHelper.PopMemberName();
			}
			json.Add("CompletedLevels", completedLevelsJson);
		}
		if(CompletedLevelsByDifficulty!=null){
			JsonObject completedLevelsByDifficultyJson = new JsonObject();
			foreach (KeyValuePair<String, Dictionary<DifficultyLevel, pint>> entry in 
			         CompletedLevelsByDifficulty)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				JsonObject byDifficultyJson = new JsonObject();
				foreach (KeyValuePair<DifficultyLevel, pint> sub_entry in entry.Value)
				{
					JsonHelper.PushMemberName(sub_entry.Key.ToString());
					byDifficultyJson.Add(sub_entry.Key.ToString(), sub_entry.Value.GetForSave());
					JsonHelper.PopMemberName();
				}
				completedLevelsByDifficultyJson.Add(entry.Key.ToString(), byDifficultyJson);
				JsonHelper.PopMemberName();
			}
			json.Add("CompletedLevelsByDifficulty", completedLevelsByDifficultyJson);
		}
		if(UnlockedLevels!=null){
			JsonObject unlockedLevelsJson = new JsonObject();
			foreach (KeyValuePair<String, pint> entry in UnlockedLevels)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				unlockedLevelsJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("UnlockedLevels", unlockedLevelsJson);
		}
		if(WinGoldByLevel!=null){
			JsonObject winGoldByLevelJson = new JsonObject();
			foreach (KeyValuePair<String, pint> entry in WinGoldByLevel)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				winGoldByLevelJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("WinGoldByLevel", winGoldByLevelJson);
		}
		if(WinExpByLevel!=null){
			JsonObject winExpByLevelJson = new JsonObject();
			foreach (KeyValuePair<String, pint> entry in WinExpByLevel)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				winExpByLevelJson.Add(entry.Key.ToString(), entry.Value.GetForSave());
				JsonHelper.PopMemberName();
			}
			json.Add("WinExpByLevel", winExpByLevelJson);
		}
		if(this.SessionProgress!=null){
			JsonObject sessionProgressJson = new JsonObject();
			foreach (KeyValuePair<CampaignGroup, SessionProgress> entry in this.SessionProgress)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				// Each group's progress is serialized by SessionProgress.SerializeJson and nested
				// under the group name.
				sessionProgressJson.Add(entry.Key.ToString(), entry.Value.SerializeJson());
				JsonHelper.PopMemberName();
			}
			json.Add("SessionProgress", sessionProgressJson);
		}
		// BonusGold is written even when it is 0, since DeserializeJson reads it without checking
		// for presence.
		json.Add("BonusGold",BonusGold.GetForSave());
		if(ShowedOffers!=null){
			JsonObject showedOffersJson = new JsonObject();
			foreach (KeyValuePair<OfferEvent, List<int>> entry in ShowedOffers)
			{
				JsonHelper.PushMemberName(entry.Key.ToString());
				// Offer masks are written as a plain JSON array of ints, one element per 32-bit
				// word.
				JSONArray offerMasksJson = new JSONArray();
				foreach (int sub_entry in entry.Value)
				{
					offerMasksJson.Add(sub_entry);
				}
				showedOffersJson.Add(entry.Key.ToString(), offerMasksJson);
				JsonHelper.PopMemberName();
			}
			json.Add("ShowedOffers", showedOffersJson);
		}

		return json;
	}

	/// <summary>
	/// Both checks run before GenerateArtifactSerial, so a rejected call does not use up a serial.
	/// A new artifact starts at full durability.
	/// </summary>
	public Artifact CreateArtifact(ArtifactKind artifactKind, int level, DateTime? expireDate = null)
	{
		if (level <= 0)
		{
			throw new Exception("Artifact level is " + level);
		}
		if (!ArtifactsSetup.Artifacts.ContainsKey(artifactKind))
		{
			throw new Exception("No artifact setup for " + artifactKind);
		}
		Artifact artifact = new Artifact(artifactKind, level, GenerateArtifactSerial())
		                    {
		                    	Durability = 1f,
		                    	expireDate = expireDate
		                    };
		
		// An explicit expireDate takes priority; otherwise the expiry comes from the setup's
		// ExpireSeconds counted from now.
		if (!artifact.expireDate.HasValue &&
		    ArtifactsSetup.Artifacts[artifactKind].ExpireSeconds.HasValue)
		{
			// The expiry is counted from local time; for example, an ExpireSeconds of 3600 expires
			// the artifact one hour after it is created.
			artifact.expireDate = DateTime.Now.AddSeconds(ArtifactsSetup.Artifacts[artifactKind].ExpireSeconds.Value);
		}
		return artifact;
	}

	/// <summary>
	/// Returns 0 when no hero is chosen or the hero has no level entry, so IsCampaignAvailable
	/// treats both cases like a new hero.
	/// </summary>
	internal int CurrentHeroLevel
	{
		get
		{
			if (HeroMonster == MonsterKind.None)
			{
				return 0;
			}
			if (!HeroLevel.ContainsKey(HeroMonster))
			{
				return 0;
			}
			return HeroLevel[HeroMonster];
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException when HeroMonster has no skill dictionary; CheckHero and Validate
	/// create one.
	/// </summary>
	internal Dictionary<SkillKind, pint> CurrentHeroSkillLevel
	{
		get
		{
			return HeroSkillLevel[HeroMonster];
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException if CurrentCampaign has no entry in CampaignSetup.Campaigns.
	/// </summary>
	internal CampaignConfig CurrentCampaignConfig
	{
		get
		{
			return CampaignSetup.Campaigns[CurrentCampaign];
		}
	}

	internal int CurrentSkillPoints
	{
		get
		{
			return SkillPoints[HeroMonster];
		}
	}

	/// <summary>
	/// A missing entry gives 0 and a warning instead of an exception, so experience-bar code keeps
	/// working for a hero that has not been set up yet.
	/// </summary>
	internal int CurrentExperience
	{
		get
		{
			if (!Experience.ContainsKey(HeroMonster))
			{
				Debug.LogWarning("Experience doesnt contains " + HeroMonster);
				return 0;
			}
			return Experience[HeroMonster];
		}
	}

	/// <summary>
	/// A missing entry gives 0 and a warning, so EnoughGold returns false for any positive amount
	/// in a campaign that has no gold entry.
	/// </summary>
	internal int CurrentGold
	{
		get
		{
			if (Gold.ContainsKey(CurrentCampaign))
			{
				return Gold[CurrentCampaign];
			}
			Debug.LogWarning("Gold not contains: " + CurrentCampaign);
			return 0;
		}
	}

	/// <summary>
	/// Indexes directly, so it throws until CheckCampaign has added a ConsumedRubies entry for the
	/// current campaign.
	/// </summary>
	public int CurrentConsumedRubies
	{
		get
		{
			return ConsumedRubies[CurrentCampaign];
		}
	}

	/// <summary>
	/// Makes a copy through Cloner.Clone.
	/// </summary>
	public SessionPlayer Clone()
	{
		return Cloner.Clone(this);
	}

	/// <summary>
	/// Tells ChooseExistingKey whether an older PlayerPrefs key may be read (Read) or should be
	/// removed and replaced by the new key (Write, Delete).
	/// </summary>
	public enum RWMode
	{
		Read,
		Write,
		Delete
	}

	/// <summary>
	/// Resolves which of two PlayerPrefs keys to use: a is the new key that includes the client id,
	/// b is the older key without it. When both exist, b is deleted and a wins.
	/// </summary>
	private static string ChooseExistingKey(string a, string b, RWMode mode)
	{
		if (PlayerPrefs.HasKey(a) && PlayerPrefs.HasKey(b))
		{
			PlayerPrefs.DeleteKey(b);
			return a;
		}
		// Only a read falls back to the older key b; a write or delete removes b and goes to a, so
		// data moves to the new key on the first save.
		if (PlayerPrefs.HasKey(b) && mode == RWMode.Read)
		{
			return b;
		}
		if (PlayerPrefs.HasKey(b))
		{
			PlayerPrefs.DeleteKey(b);
		}
		return a;
	}

	private static string SaveKey(string prefix, string type, RWMode mode)
	{
		// Key format is "Save{uid}_{prefix}{type}", with "dev" in place of uid when there is no
		// integration service. For example, prefix "0003" and type "Data" give "Savedev_0003Data";
		// the older fallback key is "Save0003Data".
		return ChooseExistingKey(string.Format("Save{0}_{1}{2}", !Session.IntegrationServiceExists() ? "dev":Session.IntegrationService.GetClientUid(),prefix, type), string.Format("Save{0}{1}", prefix, type), mode);
	}

	/// <summary>
	/// The "Name" key stores the packed save description passed to SaveToPrefsRaw, not the Name
	/// field.
	/// </summary>
	public static string SaveFileName(string prefix, RWMode mode)
	{
		return SaveKey(prefix, "Name", mode);
	}

	/// <summary>
	/// The "Data" key stores the save text, encrypted when GlobalSetup.EncryptSave is set.
	/// </summary>
	public static string SaveFileData(string prefix, RWMode mode)
	{
		return SaveKey(prefix, "Data", mode);
	}

	/// <summary>
	/// The "Hash" key stores the hash that LoadDecryptedProgressData compares with the loaded text.
	/// </summary>
	public static string SaveFileHash(string prefix, RWMode mode)
	{
		return SaveKey(prefix, "Hash", mode);
	}

	/// <summary>
	/// The "Format" key stores GlobalSetup.CurrentSaveFormatVersion as an int; IsValidSaveVersion
	/// checks it on load.
	/// </summary>
	public static string SaveFileFormat(string prefix, RWMode mode)
	{
		return SaveKey(prefix, "Format", mode);
	}

	/// <summary>
	/// The uid is appended with no separator; without an integration service the key is
	/// "BackupLastIndexdev", and the older fallback key is "BackupLastIndex".
	/// </summary>
	private static string BackupLastIndex(RWMode mode)
	{
		return ChooseExistingKey(string.Format("BackupLastIndex{0}", !Session.IntegrationServiceExists() ? "dev":Session.IntegrationService.GetClientUid()), "BackupLastIndex", mode);
	}

	private static string BackupFirstIndex(RWMode mode)
	{
		return ChooseExistingKey(string.Format("BackupFirstIndex{0}", !Session.IntegrationServiceExists() ? "dev":Session.IntegrationService.GetClientUid()), "BackupFirstIndex", mode);
	}

	private static string GetSaveSuffix(int index)
	{
		// Backup suffixes are four digits with zero padding; index 7 becomes "0007".
		return string.Format("{0:0000}", index);
	}

	/// <summary>
	/// The check is inclusive, so an amount equal to the current gold is enough; for example, 50
	/// gold covers a cost of 50.
	/// </summary>
	public bool EnoughGold(int amount)
	{
		return CurrentGold >= amount;
	}

	/// <summary>
	/// Gold is withdrawn only after the check passes; on false nothing changes and no listeners are
	/// notified.
	/// </summary>
	public bool ConsumeGold(int amount)
	{
		if (EnoughGold(amount))
		{
			WithdrawGold(amount);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unequips first so skills are recalculated. Then the serial is removed, the kind count is
	/// lowered, any remaining slot position is cleared, and the backpack is compacted.
	/// </summary>
	public void DestroyArtifact(Artifact artifact)
	{
		// An artifact that is not owned is ignored, so a second call for the same artifact does
		// nothing.
		if (!OwnsArtifact(artifact))
		{
			return;
		}
		UnequipArtifact(artifact, false);
		// Clears the drag state when the destroyed artifact is the one being dragged, so the UI
		// does not keep holding it.
		if (ArtifactItemSlots.draggedArtifact != null && ArtifactItemSlots.draggedArtifact.Serial == artifact.Serial)
		{
			ArtifactItemSlot.SetDraggedArtifact(null);
		}
		if (artifact.IsOwnedBy(this))
		{
			Artifacts.Remove(artifact.Serial);
		}
		if (ArtifactCount.ContainsKey(artifact.ArtifactKind))
		{
			Dictionary<ArtifactKind, int> artifactCount = ArtifactCount;
			// The count can go down to 0, and CanDropArtifact then allows this kind to drop again.
			artifactCount[artifact.ArtifactKind]--;
		}
		// Removes the artifact's item from the slot UI.
		ArtifactItemSlots.DestroyArtifact(artifact);
		if (gameInfo != null)
		{
			// The artifact is removed from this game's broken and collected lists so end-of-game
			// reports do not show it.
			gameInfo.BrokenArtifacts.Remove(artifact);
			gameInfo.CollectedArtifacts.Remove(artifact);
		}
		// Clears whatever position the artifact still holds after unequipping, writing 0 there so
		// no slot points at the removed serial.
		ClearPositionForArtifact(artifact, true);
		// Removes empty overflow positions that forced moves added to the backpack.
		PackBackpack();
	}

	/// <summary>
	/// On failure, during a game and not from the equip screen, it runs the broken-artifact check
	/// and opens the equipment screen with the artifact; otherwise it logs an error and offers to
	/// buy a backpack slot.
	/// </summary>
	public bool CollectArtifact(Artifact artifact, ArtifactCollectType collectType, bool forced = false)
	{
		if (CollectArtifactRaw(artifact, forced))
		{
			GuiBase.ShowCollectArtifactPopup(artifact, collectType);
			return true;
		}
		// The.gameLogic being set is taken as a game being in progress.
		if ((The.gameLogic != null) && (collectType != ArtifactCollectType.CollectedFromEquipScreen))
		{
			CheckBrokenArtifacts();
			BottomPanel.GetInstance().ShowEquipmentScreen(artifact);
		}
		else
		{
			Debug.LogError("Cannot collect artifact " + artifact + " - no space in Backpack");
			GuiBase.OpenBuySlotPopup(artifact);
		}
		return false;
	}

	/// <summary>
	/// Duplicate serials are refused. The artifact is added to Artifacts and ArtifactCount before
	/// it is placed, so the move below can find it through OwnsArtifact.
	/// </summary>
	public bool CollectArtifactRaw(Artifact artifact, bool forced)
	{
		if (OwnsArtifact(artifact))
		{
			Debug.LogError("Try to collect duplicate artifact " + artifact + " with serial " + artifact.Serial);
			return false;
		}
		bool equipAfterCollect = false;
		// equipAfterCollect comes back true only when the backpack is full and the artifact's own
		// gear slot has room.
		if (!HasEmptySlot(artifact.GetWorkingSlot(), forced, ref equipAfterCollect))
		{
			return false;
		}
		Artifacts.Add(artifact.Serial, artifact);
		if (!ArtifactCount.ContainsKey(artifact.ArtifactKind))
		{
			ArtifactCount.Add(artifact.ArtifactKind, 1);
		}
		else
		{
			ArtifactCount[artifact.ArtifactKind]++;
		}
		if (gameInfo != null)
		{
			gameInfo.CollectedArtifacts.Add(artifact);
		}
		bool collected = false;
		// When equipping directly the artifact goes to its working slot; otherwise it goes to the
		// first free backpack position.
		if (equipAfterCollect)
		{
			collected = MoveArtifactToSlot(artifact, artifact.GetWorkingSlot(), forced);
		}
		else
		{
			collected = MoveArtifactToBackpack(artifact, forced);
		}
		// The config's collect callback runs whether or not the artifact could be placed.
		if (artifact.Config.OnCollectCallback != null)
		{
			artifact.Config.OnCollectCallback(artifact);
		}
		// If placing fails after registration, the artifact stays owned but has no slot; the
		// failure is only logged.
		if (!collected)
		{
			Debug.LogError("Cannot collect artifact " + artifact + " " + forced + " " + BackpackSize +
			               " " + EquippedArtifacts[HeroMonster][ArtifactSlot.None].Count);
		}
		return collected;
	}

	/// <summary>
	/// Returns true when the backpack has a free slot, or when the artifact's own gear slot has
	/// one; in that second case equipAfterCollect is set. forced always returns true.
	/// </summary>
	internal bool HasEmptySlot(ArtifactSlot artifactSlot, bool forced, ref bool equipAfterCollect)
	{
		bool empty = false;
		if (!forced)
		{
			// Only the first BackpackSize positions count here, not overflow positions added by
			// forced moves; a position holding serial 0 is free.
			for (int n = 0; n < BackpackSize; n++)
			{
				int artifactSerialAtSlot = GetArtifactSerialAtSlot(ArtifactSlot.None, n);
				if (artifactSerialAtSlot != 0)
				{
					continue;
				}
				empty = true;
				break;
			}
			// The gear slot is tried only when the backpack is full.
			if (!empty && CanEquipArtifactToSlot(artifactSlot, false))
			{
				empty = true;
				equipAfterCollect = true;
			}
		}
		else
		{
			empty = true;
		}
		return empty;
	}

	/// <summary>
	/// Checks whether the artifact's working slot has a free position.
	/// </summary>
	private bool CanEquipArtifact(Artifact artifact, bool forced = false)
	{
		ArtifactSlot workingSlot = artifact.GetWorkingSlot();
		return CanEquipArtifactToSlot(workingSlot, forced);
	}

	/// <summary>
	/// A position counts as free when GetArtifactInSlot returns null; for the backpack, forced adds
	/// one position past the usual count.
	/// </summary>
	private bool CanEquipArtifactToSlot(ArtifactSlot artifactSlot, bool forced)
	{
		int maxSlotCount = GetMaxSlotCount(artifactSlot, forced);
		for (int i = 0; i < maxSlotCount; i++)
		{
			if (GetArtifactInSlot(artifactSlot, i) == null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes the first free backpack position, trying positions in order through
	/// MoveArtifactToSlot.
	/// </summary>
	private bool MoveArtifactToBackpack(Artifact artifact, bool forced)
	{
		Debug.Log("Moving artifact " + artifact.ArtifactKind + " to backpack.");
		bool reuslt = MoveArtifactToSlot(artifact, ArtifactSlot.None, forced);
		return reuslt;
	}

	/// <summary>
	/// The position is checked as free before it is clamped, then clamped again. When the artifact
	/// is in the last position, ApplySkills and OnEquip run only when the equipped state changes.
	/// </summary>
	public bool MoveArtifactToSlotPos(Artifact artifact, ArtifactSlot artifactSlot, int artifactSlotPos, bool forced, bool save = true)
	{
		if (artifactSlotPos < 0)
		{
			Debug.LogWarning("Trying to move art to unavailable pos: " +artifactSlot+"#"+ artifactSlotPos+" "+artifact);
			return false;
		}
		if (!OwnsArtifact(artifact))
		{
			Debug.LogWarning("Not owning artifact for moving!!");
			return false;
		}
		// SlotAvailable clamps the position the same way, so asking for position 5 in a 3-slot
		// gear list checks position 2.
		if (!SlotAvailable(artifactSlot, artifactSlotPos, forced))
		{
			return false;
		}
		if(artifactSlot!= ArtifactSlot.None)
		{
			// Moves into a gear slot also need the artifact's own CanBeEquipped check; moves into
			// the backpack skip it.
			if (!artifact.CanBeEquipped(this))
			{
				Debug.LogWarning("Artifact cannot be equipped");
				return false;
			}
		}
		int slotCount = GetMaxSlotCount(artifactSlot, forced);
		// Clamps the position; for example, position 5 in a 3-slot list becomes 2.
		artifactSlotPos = Mathf.Clamp(artifactSlotPos, 0, slotCount - 1);
		// The equipped state and old position are read before the move, so the change can be
		// detected and the old UI position refreshed afterwards.
		bool wasEquipped = IsEquipped(artifact);
		ArtifactSlot oldSlot = GetArtifactCurrentSlot(artifact);
		int oldPos = GetArtifactCurrentSlotPos(artifact);
		// The result of SetArtifactAtSlot is only logged; the rest of the method runs either way.
		if (!SetArtifactAtSlot(artifactSlot, artifactSlotPos, artifact))
		{
			Debug.LogWarning("Ne poluchilosj MoveArtifactToSlotPos");
		}
		bool isEquipped = IsEquipped(artifact);
		// Skills are recalculated whenever the equipped state flips in either direction;
		// PackBackpack runs only on equipping, because that leaves an empty backpack position.
		if (isEquipped != wasEquipped)
		{
			ApplySkills();
			if (isEquipped)
			{
				artifact.OnEquip();
				PackBackpack();
			}
		}
		// With save false the slot UI is not refreshed and nothing is saved; SwitchArtifactSlots
		// relies on this for the first move of a swap.
		if (save)
		{
			ArtifactItemSlots.UpdateArtifactSlotPos(oldSlot, oldPos);
			ArtifactItemSlots.UpdateArtifactSlotPos(artifactSlot, artifactSlotPos);
			Session.SoftSave();
		}
		return true;
	}

	/// <summary>
	/// The position is clamped into range before the lookup, so any non-negative position maps to a
	/// real index.
	/// </summary>
	private bool SlotAvailable(ArtifactSlot artifactSlot, int artifactSlotPos, bool forced)
	{
		if (artifactSlotPos < 0)
		{
			Debug.LogWarning("Pitajemsja proveritj slot pos: "+artifactSlot+"#"+ artifactSlotPos);
			return false;
		}
		int slotCount = GetMaxSlotCount(artifactSlot, forced);
		int artifactSlotPosition = Mathf.Clamp(artifactSlotPos, 0, slotCount - 1);
		// GetArtifactInSlot also returns null for a serial that is missing from Artifacts, so such
		// a position counts as free here.
		Artifact artifact = GetArtifactInSlot(artifactSlot, artifactSlotPosition);
		bool available = artifact == null;
		return available;
	}

	/// <summary>
	/// Tries each position in order and stops at the first move that succeeds.
	/// </summary>
	internal bool MoveArtifactToSlot(Artifact artifact, ArtifactSlot artifactSlot, bool forced)
	{
		// With forced set on the backpack, the extra position from GetMaxSlotCount is tried too,
		// so a forced move into a full backpack still finds a position.
		int maxSlotCount = GetMaxSlotCount(artifactSlot, forced);
		for (int i = 0; i < maxSlotCount; i++)
		{
			if (MoveArtifactToSlotPos(artifact, artifactSlot, i, forced))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns -1 when the serial is not found. An unequipped artifact's current slot is
	/// ArtifactSlot.None, so the search runs over the backpack.
	/// </summary>
	internal int GetArtifactCurrentSlotPos(Artifact artifact)
	{
		ArtifactSlot currentSlot = GetArtifactCurrentSlot(artifact);
		int maxSlotCount = GetMaxSlotCount(currentSlot, false);
		for (int i = 0; i < maxSlotCount; i++)
		{
			int artifactSerialAtSlot = GetArtifactSerialAtSlot(currentSlot, i);
			if (artifactSerialAtSlot == artifact.Serial)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Counts positions holding a serial above 0, using the unforced slot count; for the backpack
	/// this includes overflow positions that are still in the list.
	/// </summary>
	public int GetArtifactCountInSlot(ArtifactSlot artifactSlot)
	{
		int result = 0;
		for (int i = 0; i < GetMaxSlotCount(artifactSlot); i++)
		{
			if (GetArtifactSerialAtSlot(artifactSlot, i) > 0)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Fixed gear slots use ArtifactsSetup.SlotCount. The backpack uses the larger of its list
	/// length and BackpackSize, plus one when forced, so a forced move can always reach a free
	/// index.
	/// </summary>
	public int GetMaxSlotCount(ArtifactSlot artifactSlot, bool forced = false)
	{
		int result = ArtifactsSetup.SlotCount[artifactSlot];
		if (artifactSlot == ArtifactSlot.None)
		{
			// For example, a backpack list of length 5 with BackpackSize 3 gives 5, and 6 when
			// forced.
			result = Math.Max(EquippedArtifacts[HeroMonster][artifactSlot].Count, BackpackSize);
			if (forced)
			{
				result++;
			}
		}
		return result;
	}

	/// <summary>
	/// An artifact counts as being in its working slot only when its serial is found there; any
	/// other artifact, placed or not, reports ArtifactSlot.None.
	/// </summary>
	internal ArtifactSlot GetArtifactCurrentSlot(Artifact artifact)
	{
		if (IsEquipped(artifact))
		{
			return artifact.GetWorkingSlot();
		}
		return ArtifactSlot.None;
	}

	/// <summary>
	/// An artifact whose working slot is ArtifactSlot.None can never count as equipped; otherwise
	/// its serial must appear in that slot's list.
	/// </summary>
	internal bool IsEquipped(Artifact artifact)
	{
		ArtifactSlot workingSlot = artifact.GetWorkingSlot();
		if (workingSlot == ArtifactSlot.None)
		{
			return false;
		}
		int maxSlotCount = GetMaxSlotCount(workingSlot);
		for (int i = 0; i < maxSlotCount; i++)
		{
			int artifactSerialAtSlot = GetArtifactSerialAtSlot(workingSlot, i);
			if (artifactSerialAtSlot == artifact.Serial)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Writes a serial, or 0 when artifact is null, at the position. The artifact's old position is
	/// cleared first, so an artifact never sits in two places.
	/// </summary>
	internal bool SetArtifactAtSlot(ArtifactSlot slot, int artifactSlotPosition, Artifact artifact)
	{
		if (artifact == null)
		{
			Debug.Log("Removing art from slot:" + slot + "#" + artifactSlotPosition);
		}
		else
		{
			Debug.Log("Set artifact at slot " + slot + "#" + artifactSlotPosition + " " + artifact);
		}
		if (artifact != null)
		{
			// ClearPositionForArtifact reads the old slot and positionInSlot, so it must run
			// before those fields are overwritten with the new place.
			ClearPositionForArtifact(artifact, true);
			artifact.slot = slot;
			artifact.positionInSlot = artifactSlotPosition;
		}
		if (EquippedArtifacts != null)
		{
			Dictionary<ArtifactSlot, List<int>> heroSlots;
			if (EquippedArtifacts.TryGetValue(HeroMonster, out heroSlots))
			{
				List<int> list;
				if (heroSlots.TryGetValue(slot, out list))
				{
					if (artifactSlotPosition >= 0)
					{
						// Only the backpack list grows to reach the position; a gear slot past its
						// size is refused.
						if (artifactSlotPosition >= list.Count)
						{
							// Only the backpack list is grown; a gear slot keeps its configured
							// size.
							if (slot == ArtifactSlot.None)
							{
								Debug.LogWarning("Resizing " + HeroMonster + " at slot " + slot + " " + list.Count + " -> " +
								                 (artifactSlotPosition + 1));
								// For example, a backpack list of length 3 and position 5 gets
								// three zeros added, giving length 6.
								while (list.Count < artifactSlotPosition + 1)
								{
									list.Add(0);
								}
								heroSlots[slot] = list;
								// The slot UI is told about the new backpack length so it can show
								// the added positions.
								ArtifactItemSlots.SetBackpackSize(list.Count);
							}
							else
							{
								Debug.LogWarning("Cannot resize slot for " + HeroMonster + " at slot " + slot + "#" +
								                 artifactSlotPosition + " serial " + artifact +
								                 ": - slot is not Backpack!");
								return false;
							}
						}
						// A null artifact writes 0, which every reader treats as an empty
						// position.
						list[artifactSlotPosition] = ((artifact == null) ? 0 : artifact.Serial);
						ArtifactItemSlots.UpdateArtifactSlotPos(slot, artifactSlotPosition);
						return true;
					}
					// Reached when the position is negative; the method then falls through to
					// return false.
					Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact +
					                 ": - slot POS not found!");
				}
				else
				{
					Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact +
					                 ": - slot not found!");
				}
			}
			else
			{
				Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot "  + slot + "#" + artifactSlotPosition + " serial " + artifact +
				                 ": - monster kind not found!");
			}
		}
		else
		{
			Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact + ": - no equipped artifacts found");
		}
		return false;
	}

	/// <summary>
	/// A negative positionInSlot means the artifact is already unplaced. The optimizePositions
	/// argument is not read.
	/// </summary>
	internal void ClearPositionForArtifact(Artifact artifact, bool optimizePositions)
	{
		if (artifact.positionInSlot < 0)
		{
			Debug.Log("Position already cleared for art " + artifact.slot + "#" + artifact.positionInSlot + " " + artifact);
			return;
		}
		Debug.Log("ClearPositionForArtifact " + artifact.slot + "#" + artifact.positionInSlot + " " + artifact);
		// Writes 0 at the stored position through SetArtifactAtSlot.
		if (!SetArtifactAtSlot(artifact.slot, artifact.positionInSlot, null))
		{
			Debug.LogWarning("Ne poluchilosj ClearPositionForArtifact: "+artifact);
		}
		// The position is reset to -1 so that a second call returns early at the check above.
		artifact.positionInSlot = -1;
		artifact.slot = ArtifactSlot.None;
	}

	/// <summary>
	/// Moves the first item found in the overflow part of the backpack (indexes BackpackSize and
	/// above) into the freed position.
	/// </summary>
	private void OptimizeArtifactPosition(ArtifactSlot slot, int positionInSlot)
	{
		if (slot == ArtifactSlot.None)
		{
			if (positionInSlot < 0)
			{
				Debug.Log("Dont optimize for slotPos:" + slot + "#" + positionInSlot);
				return;
			}
			int maxSlotCount = GetMaxSlotCount(ArtifactSlot.None);
			if (maxSlotCount > BackpackSize)
			{
				Debug.Log("Start optimization:" + maxSlotCount + "/" + BackpackSize);
			}
			// Only positions at BackpackSize and above, the overflow left by forced moves, are
			// searched for an artifact to move.
			for (int i = BackpackSize; i < maxSlotCount; i++)
			{
				Artifact artifact = GetArtifactInSlot(ArtifactSlot.None, i);
				// The move is not forced and saves; the first successful move ends the search.
				if (artifact != null && MoveArtifactToSlotPos(artifact, slot, positionInSlot, false, true))
				{
					Debug.Log("Artifact optimized - moved to slot:" + positionInSlot);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns null both for an empty position and for a serial that is missing from Artifacts; the
	/// second case also logs a warning.
	/// </summary>
	internal Artifact GetArtifactInSlot(ArtifactSlot slot, int slotPos)
	{
		int artifactSerialAtSlot = GetArtifactSerialAtSlot(slot, slotPos);
		if (artifactSerialAtSlot == 0)
		{
			return null;
		}
		Artifact artifact = GetArtifact(artifactSerialAtSlot);
		if (artifact == null)
		{
			Debug.LogWarning("Slot: " + slot+" slot position "+slotPos + " Artifact serial " + artifactSerialAtSlot + " found in Equipped Artifact, but not found in artifacts!");
		}
		return artifact;
	}

	/// <summary>
	/// Serials of 0 or less return null with no warning, since 0 means an empty position.
	/// </summary>
	internal Artifact GetArtifact(int serial)
	{
		if (serial > 0)
		{
			if (Artifacts.ContainsKey(serial))
			{
				return Artifacts[serial];
			}
			Debug.LogWarning("Artifact serial " + serial + " not found in artifacts!");
		}
		return null;
	}

	/// <summary>
	/// The price is looked up for the current size before it grows; for example, at size 3 it
	/// charges GetSlotPrice(3) and the new size is 4.
	/// </summary>
	public bool BuyArtifactSlot()
	{
		int newSizeBackpack = BackpackSize + 1;
		// A failed ruby payment leaves the size unchanged and opens the payment window below.
		int price = RubySetup.GetSlotPrice(BackpackSize);
		if (Session.IntegrationService.Consume(WealthType.RUBIES, price, TransactionType.ConvertRubies))
		{
			SetBackpackSize(newSizeBackpack);
			Session.SoftSave();
			GuiBase.ShowSmallItemPopup("slot-icon", Localization.Get("BackpackWasIncreased"));
			return true;
		}
		GuiBase.OpenPaymentWindow();
		return false;
	}

	/// <summary>
	/// Returns 0 for a negative position, a missing hero or slot, or a position past the end of the
	/// list; only the missing hero and missing slot cases log a warning.
	/// </summary>
	private int GetArtifactSerialAtSlot(ArtifactSlot slot, int slotPos)
	{
		if (slotPos < 0)
		{
			return 0;
		}
		if (EquippedArtifacts.Count > 0)
		{
			Dictionary<ArtifactSlot, List<int>> heroSlots;
			if (EquippedArtifacts.TryGetValue(HeroMonster, out heroSlots))
			{
				List<int> list;
				if (heroSlots.TryGetValue(slot, out list))
				{
					// A position past the end of the list is treated as empty with no warning,
					// which lets callers loop up to a count longer than the list.
					if (list.Count > slotPos)
					{
						return list[slotPos];
					}
				}
				else
				{
					Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + " - slot not found!");
				}
			}
			else
			{
				Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + " - monster kind not found!");
			}
		}
		else
		{
			Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + " - no equipped artifacts found");
		}
		return 0;
	}

	/// <summary>
	/// Lazy iterator over gear slots only, skipping the backpack and serials that are 0 or not in
	/// Artifacts. Callers that change the slots while looping must copy it first, as
	/// CheckBrokenArtifacts does.
	/// </summary>
	internal IEnumerable<Artifact> GetEquippedArtifacts()
	{
		foreach (KeyValuePair<ArtifactSlot, List<int>> slotToArtifactList in EquippedArtifacts[HeroMonster])
		{
			ArtifactSlot artifactSlot = slotToArtifactList.Key;
			if (artifactSlot != ArtifactSlot.None)
			{
				List<int> artifactSerials = slotToArtifactList.Value;
				foreach (int serial in artifactSerials)
				{
					Artifact artifact;
					if (serial != 0 && Artifacts.TryGetValue(serial, out artifact))
					{
						yield return artifact;
					}
				}
			}
		}
	}

	/// <summary>
	/// Like GetEquippedArtifacts, but keeps only artifacts whose IsWorking check passes, so broken
	/// or expired ones add no skills.
	/// </summary>
	internal IEnumerable<Artifact> GetWorkingArtifacts()
	{
		foreach (KeyValuePair<ArtifactSlot, List<int>> slotToArtifactList in EquippedArtifacts[HeroMonster])
		{
			ArtifactSlot artifactSlot = slotToArtifactList.Key;
			if (artifactSlot != ArtifactSlot.None)
			{
				List<int> artifactSerials = slotToArtifactList.Value;
				foreach (int serial in artifactSerials)
				{
					Artifact artifact;
					if (serial != 0 && Artifacts.TryGetValue(serial, out artifact) && artifact.IsWorking(this))
					{
						yield return artifact;
					}
				}
			}
		}
	}

	/// <summary>
	/// A monster counts as unlocked only at level 1 or more; an entry at 0 does not count.
	/// </summary>
	public bool IsUnlocked(MonsterKind monster)
	{
		return MonsterLevel.ContainsKey(monster) && MonsterLevel[monster] > 0;
	}

	public bool IsUnlocked(BuildingKind buildingKind)
	{
		return BuildingLevel.ContainsKey(buildingKind) && BuildingLevel[buildingKind] > 0;
	}

	/// <summary>
	/// A spell counts as unlocked as soon as it has an entry, even at level 0.
	/// </summary>
	public bool IsUnlocked(SpellKind spell)
	{
		return HeroSpellLevel.ContainsKey(spell);
	}

	/// <summary>
	/// Returns 0 for a building with no entry.
	/// </summary>
	public int GetBuildingUnlockedLevel(BuildingKind buildingKind)
	{
		return BuildingLevel.ContainsKey(buildingKind) ? BuildingLevel[buildingKind].GetValue() : 0;
	}

	/// <summary>
	/// For example, a building at level 2 gives 3, and one with no entry gives 1.
	/// </summary>
	public int GetNextUpgradeLevel(BuildingKind buildingKind)
	{
		if (BuildingLevel.ContainsKey(buildingKind))
		{
			return BuildingLevel[buildingKind] + 1;
		}
		return 1;
	}

	public int GetNextUpgradeLevel(SpellKind spell)
	{
		if (HeroSpellLevel.ContainsKey(spell))
		{
			return HeroSpellLevel[spell] + 1;
		}
		return 1;
	}

	public int GetNextUpgradeLevel(MonsterKind monster)
	{
		if (MonsterLevel.ContainsKey(monster))
		{
			return MonsterLevel[monster] + 1;
		}
		return 1;
	}

	/// <summary>
	/// True only for a spell that is not yet unlocked and whose requirements are met.
	/// </summary>
	public bool CanUnlockSpell(SpellKind spellKind)
	{
		SpellConfig spellConfig = SpellsSetup.GetSpellConfig(spellKind);
		return !IsUnlocked(spellKind) && spellConfig.Reqs.Fits(this);
	}

	public bool UpgradeSpell(SpellKind spellKind, int buyForRubies = 0)
	{
		int maxLevel = SpellsSetup.GetMaxLevel(spellKind);
		int nextLevel = GetNextUpgradeLevel(spellKind);
		// An unlocked endless mode removes the spell level cap.
		if (IsEndlessUnlocked())
		{
			maxLevel = int.MaxValue;
		}
		// For example, with a cap of 5 and the spell at level 5, the next level 6 is above the cap
		// and the upgrade is refused.
		if (maxLevel < nextLevel)
		{
			Debug.Log("spell " + spellKind + " already max level:" + maxLevel);
			return false;
		}
		SpellConfig spellConfig = SpellsSetup.GetSpellConfig(spellKind);
		if (!spellConfig.Reqs.Fits(this))
		{
			Debug.Log("spell " + spellKind + " dont fits reqs" + spellConfig.Reqs.Lacking(this));
			return false;
		}
		// The ruby path charges buyForRubies and writes the next level directly, while the gold
		// path charges the configured cost and goes through UpgradeSpellRaw; both then run
		// CheckAutoUnlock.
		if (buyForRubies > 0)
		{
			if (Session.IntegrationService.Consume(WealthType.RUBIES, buyForRubies, TransactionType.UpgradeSpell))
			{
				// The next level is read again after the payment, so it is based on the level at
				// the moment of the write.
				int spentLevel = GetNextUpgradeLevel(spellKind);
				HeroSpellLevel[spellKind] = spentLevel;
				StatisticCollector.SpellUpgraded(spellKind, spentLevel);
				CheckAutoUnlock();
				return true;
			}
			Debug.Log("no rubies (from " + buyForRubies + ") for unlock " + spellKind);
		}
		else
		{
			// The gold cost depends on the hero monster and the current hero level, through
			// GetNextSpellUpgradeCost.
			int upgradeCost = GetNextSpellUpgradeCost(spellKind);
			if (ConsumeGold(upgradeCost))
			{
				int newLevel = GetNextUpgradeLevel(spellKind);
				UpgradeSpellRaw(spellKind, newLevel);
				StatisticCollector.SpellUpgraded(spellKind, newLevel);
				CheckAutoUnlock();
				return true;
			}
			Debug.Log("no gold for unlock " + spellKind);
		}
		return false;
	}

	private void UpgradeSpellRaw(SpellKind spellKind, int newSpellLevel)
	{
		// The Raw upgrades keep the higher of the new and the current level, so they never lower
		// progress.
		HeroSpellLevel[spellKind] = Mathf.Max(newSpellLevel, (!HeroSpellLevel.ContainsKey(spellKind)) ? 0 : HeroSpellLevel[spellKind].GetValue());
	}

	public bool CanUnlockBuilding(BuildingKind buildingKind)
	{
		BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
		return !IsUnlocked(buildingKind) && buildingConfig.Reqs.Fits(this);
	}

	/// <summary>
	/// The role is mapped to a building kind for the current Race. Unlike spells and monsters,
	/// buildings keep their cap even when endless is unlocked.
	/// </summary>
	public bool UpgradeBuilding(BuildingRole buildingRole, int buyForRubies = 0)
	{
		// The building kind for this role comes from BuildingsSetup with the current Race.
		BuildingKind buildingKind = BuildingsSetup.GetBuildingKind(Race, buildingRole);
		int maxLevel = BuildingsSetup.GetMaxLevel(buildingKind);
		int nextLevel = GetNextUpgradeLevel(buildingKind);
		if (maxLevel < nextLevel)
		{
			Debug.Log("Building " + buildingKind + " already max level:" + maxLevel);
			return false;
		}
		BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
		if (!buildingConfig.Reqs.Fits(this))
		{
			Debug.Log("Building " + buildingKind + " dont fits reqs" + buildingConfig.Reqs.Lacking(this));
			return false;
		}
		// The ruby path runs CheckAutoUnlock, while the gold path refreshes the in-game build
		// panels instead.
		if (buyForRubies > 0)
		{
			if (Session.IntegrationService.Consume(WealthType.RUBIES, buyForRubies, TransactionType.UpgradeBuilding))
			{
				int spentLevel = GetNextUpgradeLevel(buildingKind);
				BuildingLevel[buildingKind] = spentLevel;
				StatisticCollector.BuildingUpgraded(buildingKind, spentLevel);
				CheckAutoUnlock();
				return true;
			}
			Debug.Log("no rubies (from " + buyForRubies + ") for unlock " + buildingKind);
		}
		else
		{
			int nextBuildingUpgradeCost = GetNextBuildingUpgradeCost(buildingKind);
			if (ConsumeGold(nextBuildingUpgradeCost))
			{
				int newLevel = GetNextUpgradeLevel(buildingKind);
				BuildingLevel[buildingKind] = newLevel;
				StatisticCollector.BuildingUpgraded(buildingKind, newLevel);
				// The build panels are refreshed only during a game, when The.gameLogic is set.
				if (The.gameLogic != null)
				{
					The.gameLogic.gui.UpdateSmallBuildPanels();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Never lowers a building; for example, asking for level 2 when it is at 3 keeps 3.
	/// </summary>
	internal void UpgradeBuildingRaw(BuildingKind buildingKind, int level)
	{
		BuildingLevel[buildingKind] = Mathf.Max(level, BuildingLevel.ContainsKey(buildingKind) ? BuildingLevel[buildingKind].GetValue() : 0);
	}

	public bool CanUnlockMonster(MonsterKind monsterKind)
	{
		MonsterConfig monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind);
		return !IsUnlocked(monsterKind) && monsterConfig.Reqs.Fits(this);
	}

	/// <summary>
	/// The cap comes from the campaign's per-monster table, otherwise from its default, and is
	/// lifted when endless is unlocked; the ruby and gold paths then work as in UpgradeSpell.
	/// </summary>
	public bool UpgradeMonster(MonsterKind monsterKind, int buyForRubies = 0)
	{
		int maxLevel;
		// The cap is read from Session.CurrentCampaignConfig, not from this player's
		// CurrentCampaignConfig.
		if (Session.CurrentCampaignConfig.MaxHumanMonsterLevel.ContainsKey(monsterKind))
		{
			maxLevel = Session.CurrentCampaignConfig.MaxHumanMonsterLevel[monsterKind];
		}
		else
		{
			maxLevel = Session.CurrentCampaignConfig.MaxDefaultHumanMonsterLevel;
		}
		if (IsEndlessUnlocked())
		{
			maxLevel = int.MaxValue;
		}
		int nextLevel = GetNextUpgradeLevel(monsterKind);
		if (maxLevel < nextLevel)
		{
			Debug.Log("monsterKind " + monsterKind + " already max level:" + maxLevel);
			return false;
		}
		MonsterConfig monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind);
		if (!monsterConfig.Reqs.Fits(this))
		{
			Debug.Log("monsterKind " + monsterKind + " dont fits reqs" + monsterConfig.Reqs.Lacking(this));
			return false;
		}
		// The cost is computed before the payment choice; the ruby path charges buyForRubies
		// instead.
		int upgradeCost = GetNextMonsterUpgradeCost(monsterKind, nextLevel);
		if (buyForRubies > 0)
		{
			if (Session.IntegrationService.Consume(WealthType.RUBIES, buyForRubies, TransactionType.UpgradeUnit))
			{
				int newLevel = GetNextUpgradeLevel(monsterKind);
				MonsterLevel[monsterKind] = newLevel;
				StatisticCollector.MonsterUpgraded(monsterKind, newLevel);
				CheckAutoUnlock();
				return true;
			}
			Debug.Log("no rubies (from " + buyForRubies + ") for unloc for unlock " + monsterKind);
		}
		else
		{
			if (ConsumeGold(upgradeCost))
			{
				int monsterLevel = GetNextUpgradeLevel(monsterKind);
				StatisticCollector.MonsterUpgraded(monsterKind, monsterLevel);
				UpgradeMonsterRaw(monsterKind, monsterLevel);
				CheckAutoUnlock();
				return true;
			}
			Debug.Log("no gold for unlock " + monsterKind);
		}
		return false;
	}

	private void UpgradeMonsterRaw(MonsterKind monsterKind, int newMonsterLevel)
	{
		MonsterLevel[monsterKind] = Mathf.Max(newMonsterLevel, (!MonsterLevel.ContainsKey(monsterKind)) ? 0 : MonsterLevel[monsterKind].GetValue());
	}

	/// <summary>
	/// Buildings whose requirements are met and whose first level costs 0 are unlocked for free.
	/// Dictionary.Add throws if the same kind is already in autoUpgradedBuildingList.
	/// </summary>
	private void CheckAutoUnlock()
	{
		foreach (BuildingRole buildingRole in Enum.GetValues(typeof(BuildingRole)))
		{
			// The None and Main roles are skipped, so the main building is never unlocked here.
			if (buildingRole != BuildingRole.None && buildingRole != BuildingRole.Main)
			{
				BuildingKind buildingKind = BuildingsSetup.GetBuildingKind(Race, buildingRole);
				if (buildingKind != BuildingKind.None)
				{
					// Only buildings with no entry or level 0 are considered.
					if (!BuildingLevel.ContainsKey(buildingKind) || BuildingLevel[buildingKind] <= 0)
					{
						BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
						BuildingLevelConfig buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, 1);
						if (buildingConfig.Reqs.Fits(this) && buildingLevelConfig.ResearchUnlockCost == 0 &&
						    GetBuildingUnlockedLevel(buildingKind) < 1)
						{
							autoUpgradedBuildingList.Add(buildingKind, 1);
							UpgradeBuildingRaw(buildingKind, 1);
							// Updates unlock buttons that depend on this building now being at
							// level 1.
							DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(buildingKind), 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A level of 0 means the next level after the current one.
	/// </summary>
	public int GetNextMonsterUpgradeCost(MonsterKind monsterKind, int level = 0)
	{
		if (level == 0)
		{
			level = GetNextUpgradeLevel(monsterKind);
		}
		return MonstersSetup.GetMonsterUpgradeCost(monsterKind, level);
	}

	/// <summary>
	/// The cost is ResearchUnlockCost of the next level's config, the same field CheckAutoUnlock
	/// tests for 0.
	/// </summary>
	public int GetNextBuildingUpgradeCost(BuildingKind buildingKind)
	{
		BuildingLevelConfig buildingLevelConfig =
			BuildingsSetup.GetBuildingLevelConfig(buildingKind, GetNextUpgradeLevel(buildingKind));
		return buildingLevelConfig.ResearchUnlockCost;
	}

	/// <summary>
	/// A level of 0 means the next level. The cost also depends on the hero monster and the current
	/// hero level.
	/// </summary>
	public int GetNextSpellUpgradeCost(SpellKind spellKind, int level = 0)
	{
		if (level == 0)
		{
			level = GetNextUpgradeLevel(spellKind);
		}
		SpellLevelConfig spellLevelConfig =
			SpellsSetup.GetSpellLevelConfig(spellKind, HeroMonster, level, CurrentHeroLevel);
		return spellLevelConfig.UpgradeCost;
	}

	/// <summary>
	/// Never lowers the monster's level; for example, asking for 1 when it is at 4 keeps 4.
	/// </summary>
	internal void UnlockMonsterRaw(MonsterKind monster, int level)
	{
		MonsterLevel[monster] = Mathf.Max(level, (!MonsterLevel.ContainsKey(monster)) ? 0 : MonsterLevel[monster].GetValue());
	}

	public void UnlockMonstersRaw(IEnumerable<KeyValuePair<MonsterKind, int>> monsters)
	{
		foreach (KeyValuePair<MonsterKind, int> monster in monsters)
		{
			UnlockMonsterRaw(monster.Key, monster.Value);
		}
	}

	/// <summary>
	/// Writes level 1 whatever the current level is.
	/// </summary>
	public void UnlockSpellRaw(SpellKind spellKind)
	{
		HeroSpellLevel[spellKind] = 1;
	}

	/// <summary>
	/// Writes level 1 whatever the current level is.
	/// </summary>
	public void UnlockMonsterRaw(MonsterKind monsterKind)
	{
		MonsterLevel[monsterKind] = 1;
	}

	public void UnlockSpellRaw(SpellKind spellKind, int level)
	{
		HeroSpellLevel[spellKind] = Mathf.Max(level, (!HeroSpellLevel.ContainsKey(spellKind)) ? 0 : HeroSpellLevel[spellKind].GetValue());
	}

	public void UnlockBuildingRaw(BuildingKind buildingKind, int level)
	{
		BuildingLevel[buildingKind] = Mathf.Max(level, (!BuildingLevel.ContainsKey(buildingKind)) ? 0 : BuildingLevel[buildingKind].GetValue());
	}

	public void UnlockSpellsRaw(IEnumerable<KeyValuePair<SpellKind, int>> spells)
	{
		foreach (KeyValuePair<SpellKind, int> spell in spells)
		{
			UnlockSpellRaw(spell.Key, spell.Value);
		}
	}

	/// <summary>
	/// Applies UnlockBuildingRaw to each pair, so buildings only ever go up.
	/// </summary>
	public void UnlockBuildingsRaw(IEnumerable<KeyValuePair<BuildingKind, int>> spells)
	{
		foreach (KeyValuePair<BuildingKind, int> spell in spells)
		{
			UnlockBuildingRaw(spell.Key, spell.Value);
		}
	}

	/// <summary>
	/// Returns 0 for a monster with no entry.
	/// </summary>
	public int GetMonsterLevel(MonsterKind monsterKind)
	{
		return MonsterLevel.ContainsKey(monsterKind) ? MonsterLevel[monsterKind].GetValue() : 0;
	}

	public int GetSpellLevel(SpellKind spellKind)
	{
		return HeroSpellLevel.ContainsKey(spellKind) ? HeroSpellLevel[spellKind].GetValue() : 0;
	}

	/// <summary>
	/// Repairs a loaded or rebuilt save so that later code can index the hero's dictionaries
	/// directly. ArtifactCount is rebuilt from Artifacts, slot lists are fixed, unknown serials are
	/// dropped, and skills are recalculated.
	/// </summary>
	private void Validate()
	{
		foreach (SessionProgress progress in SessionProgress.Values)
		{
			// Counts are rebuilt for every campaign group, not only the current one, so stale
			// counts in any group are corrected.
			progress.ArtifactCount = new Dictionary<ArtifactKind, int>();
			foreach (KeyValuePair<int, Artifact> keyValuePair in progress.Artifacts)
			{
				if (!progress.ArtifactCount.ContainsKey(keyValuePair.Value.ArtifactKind))
				{
					progress.ArtifactCount.Add(keyValuePair.Value.ArtifactKind, 1);
				}
				else
				{
					progress.ArtifactCount[keyValuePair.Value.ArtifactKind]++;
				}
			}
		}
		// Throws KeyNotFoundException when CurrentCampaign has no config, before anything is
		// repaired.
		CampaignConfig campaignConfig = CampaignSetup.Campaigns[CurrentCampaign];
		// CheckCampaign must come before CheckGold, because GetMaxPossibleGold reads the
		// ConsumedRubies entry that CheckCampaign adds.
		CheckCampaign(CurrentCampaign);
		CheckGold();
		// When the campaign has an initial human player, its race and hero monster replace the
		// current ones before the hero data below is checked.
		if (campaignConfig.InitialHumanPlayer != null)
		{
			Race = campaignConfig.InitialHumanPlayer.Race;
			HeroMonster = campaignConfig.InitialHumanPlayer.HeroMonster;
			// The index starts at 0 and takes the largest of the last completed level, the next
			// unlocked level and every level flagged in UnlockedLevels; for example, completed 4
			// and next unlocked 5 give 5.
			maxUnlockedLevelIndex = 0;
			LevelConfig lastCompletedLevel = DetectLastCompletedLevel();
			if (lastCompletedLevel != null)
			{
				maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, lastCompletedLevel.Index);
			}
			LevelConfig nextUnlockedLevel = DetectNextUnlockedLevel();
			if (nextUnlockedLevel != null)
			{
				maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, nextUnlockedLevel.Index);
			}
			foreach (var unlocked in UnlockedLevels)
			{
				if (unlocked.Value == 1)
				{
					LevelConfig byName = campaignConfig.GetLevelByName(unlocked.Key);
					if (byName != null)
					{
						maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, byName.Index);
					}
				}
			}
			// Adds a 0 endless count so later reads of the current campaign do not throw.
			if (!CompletedEndlessCount.ContainsKey(CurrentCampaign))
			{
				CompletedEndlessCount.Add(CurrentCampaign, 0);
			}
			CheckCampaignsForUnlock();
		}
		// The hero must have a skill dictionary before skills are filled in and ported below.
		if (!HeroSkillLevel.ContainsKey(HeroMonster))
		{
			HeroSkillLevel.Add(HeroMonster, new Dictionary<SkillKind, pint>());
		}
		// CheckSlots creates the hero's slot lists that the backpack code below reads.
		CheckSlots();
		if (!SessionProgress[CurrentCampaignGroup].BackpackSize.ContainsKey(HeroMonster))
		{
			SessionProgress[CurrentCampaignGroup].BackpackSize.Add(HeroMonster, DefaultBackpackSize);
		}
		// The backpack never has fewer than 3 slots, the same value as DefaultBackpackSize.
		if (BackpackSize < 3)
		{
			SetBackpackSize(3);
		}
		// Collects serials found in any slot so that owned artifacts with no position can be found
		// afterwards.
		HashSet<int> placedSerials = new HashSet<int>();
		// The slot map is copied so that UnequipArtifact and the list assignments below can change
		// the hero's map while it is being iterated.
		Dictionary<ArtifactSlot, List<int>> slotMap =
			new Dictionary<ArtifactSlot, List<int>>(EquippedArtifacts[HeroMonster]);
		foreach (KeyValuePair<ArtifactSlot, List<int>> slotEntry in slotMap)
		{
			for (int i = 0; i < slotEntry.Value.Count; i++)
			{
				int serial = slotEntry.Value[i];
				if (serial > 0)
				{
					Artifact artifact;
					if (Artifacts.TryGetValue(serial, out artifact))
					{
						placedSerials.Add(serial);
						artifact.slot = slotEntry.Key;
						artifact.positionInSlot = i;
						// An artifact found in a gear slot that is not its configured slot is
						// moved to the backpack with a forced move.
						if (slotEntry.Key != ArtifactSlot.None && slotEntry.Key != artifact.Config.Slot)
						{
							Debug.Log(">>>>>>>>>>>>>> UNEQUIP WRONG SLOT " + artifact);
							UnequipArtifact(artifact, true);
						}
					}
					else
					{
						Debug.LogError("Removing missing artifact " + serial);
						// A serial with no matching artifact is set to 0, which marks the slot as
						// empty.
						slotEntry.Value[i] = 0;
					}
				}
			}
			// A gear slot list is cut or padded to ArtifactsSetup.SlotCount. Artifacts past that
			// count are first moved to the backpack so they are not lost.
			if (slotEntry.Key != ArtifactSlot.None &&
			    slotEntry.Value.Count != ArtifactsSetup.SlotCount[slotEntry.Key])
			{
				for (int j = ArtifactsSetup.SlotCount[slotEntry.Key]; j < slotEntry.Value.Count; j++)
				{
					int extraSerial = slotEntry.Value[j];
					Artifact extraArtifact;
					if (Artifacts.TryGetValue(extraSerial, out extraArtifact))
					{
						Debug.Log(">>>>>>>>>>>>>> UNEQUIP RESIZE " + extraArtifact);
						UnequipArtifact(extraArtifact, true);
					}
				}
				Debug.Log(string.Concat(new object[]
				                        {
				                        	">>>>>>>>>>>>>> RESIZE ", slotEntry.Key, " from ", slotEntry.Value.Count,
				                        	" to ", ArtifactsSetup.SlotCount[slotEntry.Key]
				                        }));
				List<int> list = slotEntry.Value;
				int slotCount = ArtifactsSetup.SlotCount[slotEntry.Key];
				while (list.Count < slotCount)
				{
					list.Add(0);
				}
				while (list.Count > slotCount)
				{
					list.RemoveAt(list.Count - 1);
				}
				EquippedArtifacts[HeroMonster][slotEntry.Key] = list;
			}
		}
		// Owned artifacts that are in no slot and fit the race are placed in the backpack. The
		// move is forced, so the backpack may grow past BackpackSize.
		foreach (KeyValuePair<int, Artifact> ownedEntry in Artifacts)
		{
			// Artifacts for another race that are in no slot are left without a position.
			if (!placedSerials.Contains(ownedEntry.Key) && IsArtifactsFitsRace(ownedEntry.Value))
			{
				MoveArtifactToBackpack(ownedEntry.Value, true);
			}
		}
		if (!SkillPoints.ContainsKey(HeroMonster))
		{
			SkillPoints.Add(HeroMonster, 0);
		}
		if (!Experience.ContainsKey(HeroMonster))
		{
			Experience.Add(HeroMonster, 0);
		}
		// Adds every SkillKind at level 0 for every hero in the map, not only the current one.
		foreach (SkillKind skillKind in Enum.GetValues(typeof(SkillKind)))
		{
			foreach (KeyValuePair<MonsterKind, Dictionary<SkillKind, pint>> monsterDict in HeroSkillLevel)
			{
				if (!monsterDict.Value.ContainsKey(skillKind))
				{
					monsterDict.Value.Add(skillKind, 0);
				}
			}
		}
		// Old skill levels are ported before ApplySkills so the recalculated values already use
		// the new skill kinds.
		PortSkills();
		ApplySkills();
		// Spends stored bought stars on any levels that can now take them.
		AssignBoughtStars();
	}

	/// <summary>
	/// Upper bound used to flag tampered gold. It counts converted rubies, Hard-difficulty
	/// first-win gold for each completed level, and per difficulty the every-win gold plus three
	/// times the drop limit multiplied by the win count. The total is then doubled and 90000 is
	/// added. For example, a base of 1000 gives 2000 + 90000 = 92000.
	/// </summary>
	public int GetMaxPossibleGold(Campaign campaign)
	{
		int total = 0;
		// Indexes ConsumedRubies directly, so the campaign must already have an entry.
		total += ConsumedRubies[campaign] * RubySetup.RubiesToGoldRatio;
		CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
		foreach (LevelConfig lv in campaignConfig.Levels)
		{
			if (IsLevelCompleted(lv.Name))
			{
				total += lv.GetWinGoldOnce(DifficultyLevel.Hard);
				// Indexing by level name throws when CompletedLevels holds a level that has no
				// CompletedLevelsByDifficulty entry.
				foreach (KeyValuePair<DifficultyLevel, pint> vp in CompletedLevelsByDifficulty[lv.Name])
				{
					// For example, 2 wins on a difficulty with 100 every-win gold and a drop limit
					// of 50 add 200 + 300 = 500.
					total += lv.GetWinGoldEveryWin(vp.Key) * vp.Value;
					total += lv.GetGoldDropLimit(vp.Key) * vp.Value * 3;
				}	
			}
		}
		total *= 2;
		total += 90000;
		return total;
	}

	public void CheckGold()
	{
		// Gold[CurrentCampaign] must already exist; CheckGold only logs and reports the excess and
		// does not change the amount.
		int maxPossibleGold = GetMaxPossibleGold(CurrentCampaign);
		// Throws KeyNotFoundException when the current campaign has no gold entry.
		int currentGold = Gold[CurrentCampaign];
		if (currentGold > maxPossibleGold)
		{
			string message = string.Format("Gold {2} {0}>{1}",
			                               currentGold,
			                               maxPossibleGold,
			                               CurrentCampaign);
			Debug.LogError(message);
			StatisticCollector.HackingAttempt(message);
		}
	}

	/// <summary>
	/// Makes sure the hero has a list for every slot in ArtifactsSetup.SlotCount; lists that
	/// already exist are left at their length, and Validate resizes them.
	/// </summary>
	private void CheckSlots()
	{
		if (!EquippedArtifacts.ContainsKey(HeroMonster))
		{
			EquippedArtifacts.Add(HeroMonster, new Dictionary<ArtifactSlot, List<int>>());
		}
		Dictionary<ArtifactSlot, List<int>> heroSlots = EquippedArtifacts[HeroMonster];
		// Each missing slot gets a list of zeros as long as the configured count; for example, a
		// count of 2 gives [0, 0].
		foreach (KeyValuePair<ArtifactSlot, int> keyValuePair in ArtifactsSetup.SlotCount)
		{
			if (!heroSlots.ContainsKey(keyValuePair.Key))
			{
				List<int> list = new List<int>(keyValuePair.Value);
				while (list.Count < keyValuePair.Value)
				{
					list.Add(0);
				}
				heroSlots.Add(keyValuePair.Key, list);
			}
		}
	}

	/// <summary>
	/// Returns true only on the first call for a campaign, so callers can act once when a campaign
	/// begins.
	/// </summary>
	public bool StartCampaign()
	{
		if (!IsCampaignStarted(CurrentCampaign))
		{
			StartedCampaigns[CurrentCampaign] = 1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Bought stars are spent again on levels that can now take them, and only the leftover is
	/// stored; for example, 5 stored stars and one Easy level use 3 and leave 2.
	/// </summary>
	private void AssignBoughtStars()
	{
		StarsBought[CurrentCampaign] = AssignStars(StarsBought[CurrentCampaign]);
	}

	/// <summary>
	/// Writes the new size to the hero's progress and tells the slot UI, so both stay in step.
	/// </summary>
	private void SetBackpackSize(int newSize)
	{
		SessionProgress[CurrentCampaignGroup].BackpackSize[HeroMonster] = newSize;
		ArtifactItemSlots.SetBackpackSize(newSize);
	}

	/// <summary>
	/// Moves old SteamHero skill levels onto the skill kinds that replace them.
	/// </summary>
	private void PortSkills()
	{
		PortSkill(MonsterKind.SteamHero, SkillKind.EnergyRegenSpeed, SkillKind.ReloadSpeed);
		PortSkill(MonsterKind.SteamHero, SkillKind.MaxEnergy, SkillKind.MaxBullets);
	}

	/// <summary>
	/// Copies an old skill level onto its new kind when the new kind is missing, or when it is 0
	/// and the old one is above 0; the old level is then set to 0. Running it twice changes nothing
	/// more.
	/// </summary>
	private void PortSkill(MonsterKind monsterKind, SkillKind oldSKill, SkillKind newSKill)
	{
		Dictionary<SkillKind, pint> heroSkills;
		if (HeroSkillLevel.TryGetValue(monsterKind, out heroSkills) && 
		    heroSkills.ContainsKey(oldSKill))
		{
			if (!heroSkills.ContainsKey(newSKill) ||
			    heroSkills[newSKill] == 0 && heroSkills[oldSKill] > 0)
			{
				Debug.Log("Migrated SkillKind." + oldSKill + " (" + heroSkills[oldSKill] + ") to " + newSKill + " for " + monsterKind);
				heroSkills[newSKill] = heroSkills[oldSKill];
				heroSkills[oldSKill] = 0;
			}
		}
	}

	public void SaveProgress(bool postOnServer = false, bool overwrite = false, bool saveLocal = true, bool saveOnlyBackup = false, bool allowBackups = true)
	{
		if (postOnServer)
		{
			Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! "+"SaveProgress postOnServer=" + postOnServer + " overwrite=" + overwrite + " " + GetDescription());
		}
		// Nothing is written once GameLogic.WasHacked is set, neither locally nor to the server.
		if (GameLogic.WasHacked)
		{
			Debug.LogError("SAVE: Hacking Attempt");
			return;
		}
		try
		{
			string hash;
			// The text is produced with DifficultyLevel forced to None, and the hash is taken over
			// that final text.
			string result = GetSaveTextAndHash(out hash);
			// The description includes the current local time and device name and is stored under
			// the Name key.
			string packedNiceDescription = GetPackedNiceDescription();
			string saveData;
			if (GlobalSetup.EncryptSave)
			{
				saveData = Encryption.Encrypt(result);
			}
			else
			{
				saveData = result;
			}
			// saveOnlyBackup skips the main slot, so only the backup branch below writes anything.
			if (saveLocal && !saveOnlyBackup)
			{
				// The main save uses an empty suffix; its keys carry no backup number.
				SaveToPrefs(packedNiceDescription, saveData, hash);
				Debug.LogWarning("SAVE: Progress saved");
				if (Session.IntegrationServiceExists())
				{
					// The hash is passed to the integration service after the local write.
					Session.IntegrationService.SaveCurrentState(hash);
				}
				else
				{
					Debug.LogWarning("SAVE: Integration Service is null");
				}
			}
			if (allowBackups)
			{
				// A backup is written only when posting to the server or when only a backup is
				// asked for; a plain local save makes none.
				if (postOnServer || saveOnlyBackup)
				{
					SaveBackupToPrefs(packedNiceDescription, saveData, hash);
				}
			}
			if (postOnServer && Session.IntegrationServiceExists() && (!saveOnlyBackup))
			{
				// The server receives the unencrypted text even when the local copy is encrypted.
				Session.IntegrationService.SaveProgress(result, packedNiceDescription, hash, overwrite, GlobalSetup.CurrentSaveFormatVersion);
				// Clears the integration service's pending online-save flag after the progress is
				// handed to it.
				Session.IntegrationService.EnqueOnlineSave = false;
			}
		}
		catch (Exception ex)
		{
			// Any exception during saving is logged and not rethrown, so callers get no failure
			// signal.
			Debug.Log(ex.ToString());
		}
		if (postOnServer)
		{
			Debug.Log("............................ Finished SaveProgress postOnServer=" + postOnServer + " overwrite=" + overwrite + " " + GetDescription());
		}
	}

	public string GetSaveTextAndHash(out string hash)
	{
		// DifficultyLevel is forced to None while the text is produced and restored afterwards, so
		// the chosen difficulty is never written into the saved text or the hash.
		DifficultyLevel temp = this.DifficultyLevel;
		this.DifficultyLevel = DifficultyLevel.None;
		// PrepareForSaving clears Name, LastSaveTime and LastSaveDevice on this object, and unlike
		// DifficultyLevel they are not put back afterwards.
		PrepareForSaving();
		// Key is zeroed before the first serialize so the hash is taken over a text whose Key
		// field does not depend on any earlier value; that hash then becomes Key and seeds
		// JsonHelper.SaveRandom for the real serialize.
		JsonHelper.SaveRandom = Key = 0;
		var ff = Encryption.Serialize(this);
		JsonHelper.SaveRandom = Key = Encryption.HashInt(ff);
		string text = Encryption.Serialize(this);
		// Key and SaveRandom go back to zero after serializing, so the in-memory player never
		// keeps the per-save key and the next save starts from the same state.
		JsonHelper.SaveRandom = Key = 0;
		this.DifficultyLevel = temp;
		// The returned hash is taken over the final text, which is the text stored and later
		// compared on load by LoadDecryptedProgressData.
		hash = Encryption.HashString(text);
		return text;
	}

	/// <summary>
	/// A single serialize pass with JsonHelper.EncryptPint turned off, no hash and Key left at 0;
	/// the flag is turned back on before returning.
	/// </summary>
	public string GetPlainSaceText()
	{
		JsonHelper.EncryptPint = false;
		DifficultyLevel temp = this.DifficultyLevel;
		this.DifficultyLevel = DifficultyLevel.None;
		PrepareForSaving();
		JsonHelper.SaveRandom = Key = 0;
		string text = Encryption.Serialize(this);
		JsonHelper.SaveRandom = Key = 0;
		this.DifficultyLevel = temp;
		JsonHelper.EncryptPint = true;
		return text;
	}

	/// <summary>
	/// Blanks these three fields so they do not vary the text being saved.
	/// </summary>
	private void PrepareForSaving()
	{
		LastSaveTime = string.Empty;
		LastSaveDevice = string.Empty;
		Name = string.Empty;
	}

	/// <summary>
	/// Delete mode makes ChooseExistingKey remove the older keys too, so both the new and the older
	/// key names end up gone.
	/// </summary>
	private static void DeletePrefsRaw(string suffix)
	{
		PlayerPrefs.DeleteKey(SaveFileHash(suffix, RWMode.Delete));
		PlayerPrefs.DeleteKey(SaveFileData(suffix, RWMode.Delete));
		PlayerPrefs.DeleteKey(SaveFileFormat(suffix, RWMode.Delete));
		PlayerPrefs.DeleteKey(SaveFileName(suffix, RWMode.Delete));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Write mode makes ChooseExistingKey remove any older keys for this suffix, so data is written
	/// only under the new uid-based names.
	/// </summary>
	private static void SaveToPrefsRaw(string profileDescription, string saveText, string hash, string suffix)
	{
		PlayerPrefs.SetString(SaveFileHash(suffix, RWMode.Write), hash);
		PlayerPrefs.SetString(SaveFileData(suffix, RWMode.Write), saveText);
		PlayerPrefs.SetInt(SaveFileFormat(suffix, RWMode.Write), GlobalSetup.CurrentSaveFormatVersion);
		PlayerPrefs.SetString(SaveFileName(suffix, RWMode.Write), profileDescription);
		PlayerPrefs.Save();
	}

	private static void SaveToPrefs(string profileName, string saveText, string hash)
	{
		bool dangerToOverLoadPlayerPrefs = false;
		// When PlayerPrefs throws, the oldest backup is deleted and the write is tried again; the
		// loop stops once there are no backups left to delete.
		do
		{
			try
			{
				SaveToPrefsRaw(profileName, saveText, hash, string.Empty);
				break;
			}
			catch (PlayerPrefsException ex)
			{
				Session.LogError(ex.ToString());
				dangerToOverLoadPlayerPrefs = PurgeOneBackup();
			}
		} while (dangerToOverLoadPlayerPrefs);
	}

	private static void SaveBackupToPrefs(string profileName, string saveText, string hash)
	{
		// The next backup index is the last one plus one; with no key stored the default of -1
		// makes the first backup index 0.
		int backupIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1) + 1;
		bool dangerToOverLoadPlayerPrefs = false;
		// Old backups are trimmed before the new one is written, leaving room for it within the
		// limit.
		PurgeBackups();
		do
		{
			try
			{
				string suffix = GetSaveSuffix(backupIndex);
				SaveToPrefsRaw(profileName, saveText, hash, suffix);
				// The last index is written only after the data has been stored, so a failed write
				// never points the range at a slot that is missing.
				PlayerPrefs.SetInt(BackupLastIndex(RWMode.Write), backupIndex);
				PlayerPrefs.Save();
				break;
			}
			catch (PlayerPrefsException ex)
			{
				Session.LogWarning(ex.ToString());
				dangerToOverLoadPlayerPrefs = PurgeOneBackup();
			}
		} while (dangerToOverLoadPlayerPrefs);
	}

	private static bool PurgeOneBackup()
	{
		int firstIndex = PlayerPrefs.GetInt(BackupFirstIndex(RWMode.Read), 0);
		int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1);
		// Returns false when the range is empty (first > last), which ends the retry loops in
		// SaveToPrefs and SaveBackupToPrefs.
		if (firstIndex <= lastIndex)
		{
			// For example, first 2 and last 5 delete backup "0002" and move first to 3.
			string suffix = GetSaveSuffix(firstIndex);
			DeletePrefsRaw(suffix);
			PlayerPrefs.SetInt(BackupFirstIndex(RWMode.Write), firstIndex + 1);
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	private static void PurgeBackups()
	{
		int firstIndex = PlayerPrefs.GetInt(BackupFirstIndex(RWMode.Read), 0);
		int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1);
		// Keeps the range first..last to at most BackupCountLimit - 1 entries, so with the new one
		// there are at most BackupCountLimit; for example, first 0 and last 15 delete 0 to 6.
		while (lastIndex - firstIndex + 1 >= BackupCountLimit)
		{
			string suffix = GetSaveSuffix(firstIndex);
			DeletePrefsRaw(suffix);
			firstIndex++;
		}
		PlayerPrefs.SetInt(BackupFirstIndex(RWMode.Write), firstIndex);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Lists backup suffixes from first to last; for example, first 3 and last 5 give "0003",
	/// "0004" and "0005", and an empty range gives an empty list.
	/// </summary>
	public static List<string> GetSaveBackups()
	{
		List<string> list = new List<string>();
		int firstIndex = PlayerPrefs.GetInt(BackupFirstIndex(RWMode.Read), 0);
		int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1);
		// Suffixes are produced from the stored indexes without checking that the keys still
		// exist.
		for (int i = firstIndex; i <= lastIndex; i++)
		{
			list.Add(GetSaveSuffix(i));
		}
		return list;
	}

	public static void RestoreBackup(string saveSuffix)
	{
		// The current save is stored as a backup only before the selected backup replaces it, so
		// the restore can be undone.
		SessionPlayer save = Session.LoadSave();
		if (save != null)
		{
			// The arguments are postOnServer false, overwrite true, saveLocal true, saveOnlyBackup
			// true and allowBackups true. With these, only a backup slot is written.
			save.SaveProgress(false, true, true, true, true);
		}
		// The chosen backup is read with its suffix; a version or hash failure throws
		// InvalidSaveException instead of returning null.
		SessionPlayer sessionPlayer = LoadProgressRaw(saveSuffix);
		if (sessionPlayer != null)
		{
			// The restored player replaces the active save and is then pushed to the server.
			Session.Save = sessionPlayer;
			Session.SaveToServer(true, true);
			string description = LoadDescription(saveSuffix);
			string logEvent = "RestoreBackup " + saveSuffix + " " + sessionPlayer.GetNiceDescription(GetDescriptionFromText(description));
			StatisticCollector.GenericEvent(logEvent);
			Debug.Log(logEvent);
		}
		else
		{
			// Reached when the backup has an unusable format version or no data.
			Session.ShowMessageBox("Cann't load backup " + saveSuffix);
		}
	}

	/// <summary>
	/// Checks only the main slot, not the numbered backups.
	/// </summary>
	public static bool HasSave()
	{
		return HasSaveRaw(string.Empty);
	}

	/// <summary>
	/// A save exists when the data string for this prefix is non-empty.
	/// </summary>
	public static bool HasSaveRaw(string prefix)
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(SaveFileData(prefix, RWMode.Read)));
	}

	public static SessionPlayer LoadProgress()
	{
		return LoadProgressRaw(string.Empty);
	}

	public static string LoadDescription(string prefix = "")
	{
		return PlayerPrefs.GetString(SaveFileName(prefix, RWMode.Read));
	}

	public static SessionPlayer LoadProgressRaw(string prefix)
	{
		try
		{
			// A missing format key reads as 0, which IsValidSaveVersion rejects.
			int saveVersion = PlayerPrefs.GetInt(SaveFileFormat(prefix, RWMode.Read), 0);
			string error;
			if ((!IsValidSaveVersion(saveVersion, out error)))
			{
				Debug.LogError("CorruptedSaveFile " + error);
				return null;
			}
			// Logs the resolved data key name, which shows whether the new or the older key is
			// used.
			Debug.Log("Prefix = "+ SaveFileData(prefix, RWMode.Read));
			string saveData = PlayerPrefs.GetString(SaveFileData(prefix, RWMode.Read));
			string needHash = PlayerPrefs.GetString(SaveFileHash(prefix, RWMode.Read));
			return LoadProgressFromData(needHash, saveData);
		}
		catch (InvalidSaveException)
		{
			// InvalidSaveException is passed through unchanged; any other exception is logged and
			// wrapped as a CorruptedSaveFile InvalidSaveException.
			throw;
		}
		catch (Exception ex)
		{
			Session.LogError(ex.ToString());
			throw new InvalidSaveException("CorruptedSaveFile", "Inner exception: " + ex);
		}
	}

	/// <summary>
	/// Accepts the current format version, or any older version from 6 up. A value of 0 means the
	/// format key was never written.
	/// </summary>
	public static bool IsValidSaveVersion(int version, out string errorDescription)
	{
		if (version != GlobalSetup.CurrentSaveFormatVersion)
		{
			if (version == 0)
			{
				errorDescription = "version == 0";
				return false;	
			}			
			// A version newer than the build shows a localized message with both version numbers.
			if (version > GlobalSetup.CurrentSaveFormatVersion)
			{
				Session.ShowMessageBox(String.Format(Localization.Get("SaveFormatTooNew"),version, GlobalSetup.CurrentSaveFormatVersion));
				errorDescription = "version > GlobalSetup.CurrentSaveFormatVersion";
				return false;
			}
			// For example, with a current version of 9, a version of 7 is accepted and 5 is
			// refused with a message.
			if (version < 6)
			{
				Session.ShowMessageBox(String.Format(Localization.Get("NotSupportedSaveFormat"),version));
				errorDescription = "NotSupportedSaveFormat";
				return false;
			}
			errorDescription = "version >= 6";
			return true;
		}
		errorDescription = "ok";
		return true;
	}

	/// <summary>
	/// Decrypts bytes with Encryption.AutoDecryptJson; a null result means no usable data and
	/// returns null.
	/// </summary>
	public static SessionPlayer LoadProgressFromBytes(string needHash, byte[] data)
	{
		string decryptedData = Encryption.AutoDecryptJson(data);
		if (decryptedData==null)
		{
			return null;
		}
		return LoadDecryptedProgressData(needHash, decryptedData);
	}

	/// <summary>
	/// Same as LoadProgressFromBytes but for a string from PlayerPrefs.
	/// </summary>
	public static SessionPlayer LoadProgressFromData(string needHash, string data)
	{
		string decryptedData = Encryption.AutoDecryptJson(data);
		if (decryptedData==null)
		{
			return null;
		}
		return LoadDecryptedProgressData(needHash, decryptedData);
	}

	public static SessionPlayer LoadDecryptedProgressData(string needHash, string decryptedSaveData)
	{
		// The hash is computed before the empty check; an empty or null input still returns null
		// below, before the hash is compared.
		string text = Encryption.HashString(decryptedSaveData);
		if (string.IsNullOrEmpty(decryptedSaveData))
		{
			Session.LogError("No save file");
			Debug.Log("No save file");
			return null;
		}
		// Text that does not pass Encryption.IsDecrypted throws instead of returning null.
		if (!Encryption.IsDecrypted(decryptedSaveData))
		{
			Debug.LogError("Wrong encoding");
			throw new InvalidSaveException("WrongSaveEncoding", "!Encryption.IsDecrypted(decryptedSaveData)");
		}
		// The hash is compared only when GlobalSetup.CheckHash is set; a mismatch throws
		// InvalidSaveException instead of returning null.
		if (GlobalSetup.CheckHash && needHash != text)
		{
			Debug.LogError("Corrupt data");
			throw new InvalidSaveException("CorruptedSaveFile", "GlobalSetup.CheckHash && needHash != realHash");
		}
		// The first pass runs with CheckSave off only to read Key; that Key must be in
		// JsonHelper.SaveRandom before the second, checked pass can read the values the same way
		// they were written.
		JsonHelper.CheckSave = false;
		SessionPlayer temp = JsonReader.Deserialize<SessionPlayer>(decryptedSaveData);
		JsonHelper.SaveRandom = temp.Key;
		JsonHelper.CheckSave = true;
		// The second pass produces the object actually used; the first instance is thrown away
		// after its Key is read.
		SessionPlayer sessionPlayer = JsonReader.Deserialize<SessionPlayer>(decryptedSaveData);
		// If GameLogic.WasHacked is set once the checked pass is done, the save is refused.
		if (GameLogic.WasHacked)
		{
			Debug.LogError("Hacking attempt");
			throw new InvalidSaveException("CorruptedSaveFile", "GameLogic.WasHacked");
		}
		// Validate must run before CheckHero because it rebuilds artifact counts and slot lists
		// for the hero that CheckHero relies on.
		sessionPlayer.Validate();
		sessionPlayer.CheckHero();
		return sessionPlayer;
	}

	/// <summary>
	/// Removes only the main slot's keys; numbered backups stay.
	/// </summary>
	public static void DeleteLocalProgress()
	{
		PlayerPrefs.DeleteKey(SaveFileData(string.Empty, RWMode.Delete));
		PlayerPrefs.DeleteKey(SaveFileName(string.Empty, RWMode.Delete));
		PlayerPrefs.DeleteKey(SaveFileFormat(string.Empty, RWMode.Delete));
		PlayerPrefs.DeleteKey(SaveFileHash(string.Empty, RWMode.Delete));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// True only for an entry whose difficulty is not None.
	/// </summary>
	public bool IsLevelCompleted(string name)
	{
		return CompletedLevels.ContainsKey(name) && CompletedLevels[name] != DifficultyLevel.None;
	}

	/// <summary>
	/// True only for a flag of exactly 1.
	/// </summary>
	public bool IsLevelUnlocked(string name)
	{
		return UnlockedLevels.ContainsKey(name) && UnlockedLevels[name] == 1;
	}

	/// <summary>
	/// Campaign levels record the difficulty and win; endless levels only raise the endless count.
	/// Bought stars are applied again afterwards in both cases.
	/// </summary>
	public void CompleteLevel(LevelConfig level)
	{
		Debug.Log("Complete level " + level.GetLevelName());
		switch (level.LevelKind)
		{
		// The server's last-level record is updated before the campaign-completion check.
		case LevelKind.Campaign:
			UpdateLevelStars(level.GetLevelName(), DifficultyLevel);
			if (Session.IntegrationServiceExists())
			{
				Session.IntegrationService.UpdateLastLevel(level.Index, CurrentCampaign, true);
			}
			if (AllLevelsCompleted())
			{
				CompleteCurrentCampaign();
			}
			break;
		// For example, a stored count of 3 stays 3 after finishing endless index 2, and becomes 4
		// after index 4.
		case LevelKind.Endless:
			CompletedEndlessCount[CurrentCampaign] = Mathf.Max(CompletedEndlessCount[CurrentCampaign], level.EndlessIndex);
			break;
		}
		AssignBoughtStars();
	}

	/// <summary>
	/// The best difficulty only goes up. The win count at the given difficulty is raised by one
	/// each time.
	/// </summary>
	private void UpdateLevelStars(string levelName, DifficultyLevel newDifficultyLevel)
	{
		DifficultyLevel difficultyLevel = DifficultyLevel.None;
		if (CompletedLevels.ContainsKey(levelName))
		{
			difficultyLevel = CompletedLevels[levelName];
		}
		if (difficultyLevel < newDifficultyLevel)
		{
			CompletedLevels[levelName] = newDifficultyLevel;
		}
		if (!CompletedLevelsByDifficulty.ContainsKey(levelName))
		{
			// A new level starts at 0 wins at this difficulty, then the line below raises it to 1.
			CompletedLevelsByDifficulty.Add(levelName, new Dictionary<DifficultyLevel, pint> {{newDifficultyLevel, 0}});
		}
		if (!CompletedLevelsByDifficulty[levelName].ContainsKey(newDifficultyLevel))
		{
			CompletedLevelsByDifficulty[levelName][newDifficultyLevel] = 0;
		}
		// For example, a first win on Normal leaves CompletedLevels at Normal and the counts at
		// {Normal: 1}.
		CompletedLevelsByDifficulty[levelName][newDifficultyLevel] =
			CompletedLevelsByDifficulty[levelName][newDifficultyLevel] + 1;
	}

	/// <summary>
	/// Brings each kind that fits the race and requirements up to the campaign minimum for this
	/// level index. Levels are never lowered, and info lists what was raised.
	/// </summary>
	private void AutoUpgrade<T>(LevelConfig unlockedLevel, Dictionary<T, lfloat> minLevel, Dictionary<T, int> info)
	{
		if (info != null)
		{
			// info is cleared on each call, so it lists only the kinds raised by this call.
			info.Clear();
		}
		foreach (KeyValuePair<T, lfloat> a in minLevel)
		{
			T key = a.Key;
			if (FitsRace(key, Race) && FitsReq(key))
			{
				int currentLevel = GetUnlockedLevel(key);
				// The minimum is read from the lfloat at this level's index; for example, a
				// minimum of 2 at index 5 raises a level-1 kind to 2.
				int minLevelValue = a.Value.GetIntValue(unlockedLevel.Index);
				if (currentLevel < minLevelValue)
				{
					UpgradeRaw(key, minLevelValue);
					Debug.Log("Auto upgrading:" + key + " " + minLevelValue);
					if (info != null)
					{
						info.Add(key, minLevelValue);
					}
				}
			}
		}
	}

	/// <summary>
	/// Dispatches on T; a type other than BuildingKind, MonsterKind or SpellKind throws
	/// NotImplementedException.
	/// </summary>
	private bool FitsReq<T>(T kind)
	{
		if (typeof(T) == typeof(BuildingKind))
		{
			return BuildingsSetup.GetBuildingConfig((BuildingKind)((object)kind)).Reqs.Fits(this);
		}
		if (typeof(T) == typeof(MonsterKind))
		{
			return MonstersSetup.GetMonsterConfig((MonsterKind)((object)kind)).Reqs.Fits(this);
		}
		if (typeof(T) == typeof(SpellKind))
		{
			return SpellsSetup.GetSpellConfig((SpellKind)((object)kind)).Reqs.Fits(this);
		}
		throw new NotImplementedException();
	}

	private bool FitsRace<T>(T kind, Race race)
	{
		return GetRace(kind) == race;
	}

	/// <summary>
	/// Buildings and monsters take their race from UnitConfig, spells from their own config.
	/// </summary>
	private Race GetRace<T>(T kind)
	{
		if (typeof(T) == typeof(BuildingKind))
		{
			return BuildingsSetup.GetBuildingConfig((BuildingKind)((object)kind)).UnitConfig.Race;
		}
		if (typeof(T) == typeof(MonsterKind))
		{
			return MonstersSetup.GetMonsterConfig((MonsterKind)((object)kind)).UnitConfig.Race;
		}
		if (typeof(T) == typeof(SpellKind))
		{
			return SpellsSetup.GetSpellConfig((SpellKind)((object)kind)).Race;
		}
		throw new NotImplementedException();
	}

	/// <summary>
	/// Each kind's current level, with 0 when it has no entry.
	/// </summary>
	private int GetUnlockedLevel<T>(T kind)
	{
		if (typeof(T) == typeof(BuildingKind))
		{
			return GetBuildingUnlockedLevel((BuildingKind)((object)kind));
		}
		if (typeof(T) == typeof(MonsterKind))
		{
			return GetMonsterLevel((MonsterKind)((object)kind));
		}
		if (typeof(T) == typeof(SpellKind))
		{
			return GetSpellLevel((SpellKind)((object)kind));
		}
		throw new NotImplementedException();
	}

	/// <summary>
	/// Each branch uses a raise-only Raw upgrade, so AutoUpgrade never lowers a level.
	/// </summary>
	private void UpgradeRaw<T>(T kind, int level)
	{
		if (typeof(T) == typeof(BuildingKind))
		{
			UpgradeBuildingRaw((BuildingKind)((object)kind), level);
		}
		else if (typeof(T) == typeof(MonsterKind))
		{
			UpgradeMonsterRaw((MonsterKind)((object)kind), level);
		}
		else
		{
			if (!(typeof(T) == typeof(SpellKind)))
			{
				throw new NotImplementedException();
			}
			UpgradeSpellRaw((SpellKind)((object)kind), level);
		}
	}

	/// <summary>
	/// Raises buildings, monsters and spells in that order, reporting each to the player's gameInfo
	/// lists when present.
	/// </summary>
	public void AutoUpgradeBuildings(LevelConfig unlockedLevel)
	{
		CampaignConfig currentCampaignConfig = Session.CurrentCampaignConfig;
		if (currentCampaignConfig != null)
		{
			AutoUpgrade(unlockedLevel, currentCampaignConfig.BuildingsMinLevel,
			            (player != null && player.gameInfo != null) ? player.gameInfo.NewBuildings : null);
			AutoUpgrade(unlockedLevel, currentCampaignConfig.MonsterMinLevel,
			            (player != null && player.gameInfo != null) ? player.gameInfo.NewMonsters : null);
			AutoUpgrade(unlockedLevel, currentCampaignConfig.SpellMinLevel,
			            (player != null && player.gameInfo != null) ? player.gameInfo.NewSpells : null);
		}
	}

	/// <summary>
	/// Marks the level and raises maxUnlockedLevelIndex only the first time.
	/// </summary>
	public void UnlockLevel(LevelConfig level)
	{
		if (!IsLevelUnlocked(level.GetLevelName()))
		{
			UnlockedLevels[level.GetLevelName()] = 1;
			maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, level.Index);
		}
		// Auto upgrades run even when the level was already unlocked.
		AutoUpgradeBuildings(level);
	}

	/// <summary>
	/// Throws KeyNotFoundException when the current campaign has no gold entry; a negative amount
	/// lowers gold.
	/// </summary>
	public void AddGold(int amount)
	{
		Gold[CurrentCampaign] = Gold[CurrentCampaign] + amount;
		NotifyGoldAndRubies();
	}

	/// <summary>
	/// Refreshes resource listeners, and the unlock screen's gold display when that screen exists.
	/// </summary>
	public void NotifyGoldAndRubies()
	{
		GuiBase.UpdateResourceListeners();
		if (UpgradeScreen.GetInstance() != null)
		{
			UpgradeScreen.GetInstance().UnlockScreenNotifyGoldChange();
		}
	}

	/// <summary>
	/// Does not check the balance itself; ConsumeGold checks it before calling this.
	/// </summary>
	public void WithdrawGold(int amount)
	{
		Gold[CurrentCampaign] = Gold[CurrentCampaign] - amount;
		NotifyGoldAndRubies();
	}

	/// <summary>
	/// Guarded by WinLevelCalled so rewards are given once. First-win gold and experience are added
	/// before CompleteLevel, because once the level is marked completed they return 0.
	/// </summary>
	public void WinLevel()
	{
		if (The.gameLogic.WinLevelCalled)
		{
			return;
		}
		The.gameLogic.WinLevelCalled = true;
		// Rewards are taken in this order: first-win gold, every-win gold, then first-win
		// experience.
		gameInfo.lastWinGoldOnce = AddWinGoldOnce();
		gameInfo.lastWinGoldEveryWin = AddWinGoldEveryWin();
		gameInfo.lastWinExpOnce = AddWinExpOnce();
		// Stars are read before CompleteLevel so the difference afterwards gives only the newly
		// earned stars.
		gameInfo.RewardStarsOld = GetEarnedStarsForLevel(Session.CurrentLevel);
		CompleteLevel(Session.CurrentLevel);
		bool previousLevelCompleted = true;
		// Unlocks each level up to the first one that is not completed, including that one.
		foreach (LevelConfig level in Session.CurrentCampaignConfig.Levels)
		{
			if (previousLevelCompleted)
			{
				UnlockLevel(level);
			}
			previousLevelCompleted = IsLevelCompleted(level.GetLevelName());
		}
		// For example, going from Easy (1 star) to Hard (3 stars) gives 2 reward stars.
		gameInfo.RewardStars = GetEarnedStarsForLevel(Session.CurrentLevel) - gameInfo.RewardStarsOld;
	}

	/// <summary>
	/// Endless levels earn a fixed amount once the count reaches their index; campaign levels
	/// convert the best difficulty through Session.ToStars.
	/// </summary>
	private int GetEarnedStarsForLevel(LevelConfig level)
	{
		if (level.IsEndless())
		{
			// For example, a count of 3 gives the full stars for endless index 2 and none for
			// index 4.
			return CompletedEndlessCount[level.Campaign] >= level.EndlessIndex ? StarsPerEndlessMission : 0;
		}
		DifficultyLevel value;
		if (CompletedLevels.TryGetValue(level.GetLevelName(), out value))
		{
			return Session.ToStars(value);
		}
		return 0;
	}

	/// <summary>
	/// Pays the every-win gold for the chosen difficulty, even on repeat wins.
	/// </summary>
	private int AddWinGoldEveryWin()
	{
		int winGoldEveryWin = GetWinGoldEveryWin(DifficultyLevel, Session.CurrentLevel);
		AddGold(winGoldEveryWin);
		return winGoldEveryWin;
	}

	public int GetWinGoldEveryWin(DifficultyLevel dl, LevelConfig level)
	{
		return level.GetWinGoldEveryWin(dl);
	}

	/// <summary>
	/// Pays and records first-win gold only while the level is not yet completed.
	/// </summary>
	private int AddWinGoldOnce()
	{
		int leftWinGoldOnce = GetLeftWinGoldOnce(DifficultyLevel, Session.CurrentLevel);
		if (leftWinGoldOnce > 0)
		{
			AddGold(leftWinGoldOnce);
			// The running total per level is kept for record; it does not limit what is paid.
			if (!WinGoldByLevel.ContainsKey(Session.GetCurrentLevelName()))
			{
				WinGoldByLevel.Add(Session.GetCurrentLevelName(), 0);
			}
			WinGoldByLevel[Session.GetCurrentLevelName()] = WinGoldByLevel[Session.GetCurrentLevelName()] + leftWinGoldOnce;
		}
		return leftWinGoldOnce;
	}

	/// <summary>
	/// First-win experience goes through Wisdom and is not counted as kill experience.
	/// </summary>
	private int AddWinExpOnce()
	{
		int leftWinExpOnce = GetLeftWinExpOnce(DifficultyLevel, Session.CurrentLevel);
		if (leftWinExpOnce > 0)
		{
			AddExpUsingWisdom(leftWinExpOnce, false);
			if (!WinExpByLevel.ContainsKey(Session.GetCurrentLevelName()))
			{
				WinExpByLevel.Add(Session.GetCurrentLevelName(), 0);
			}
			WinExpByLevel[Session.GetCurrentLevelName()] = WinExpByLevel[Session.GetCurrentLevelName()] + leftWinExpOnce;
		}
		return leftWinExpOnce;
	}

	/// <summary>
	/// Returns 0 once the level is completed at any difficulty, so first-win gold is paid at most
	/// once.
	/// </summary>
	public int GetLeftWinGoldOnce(DifficultyLevel dl, LevelConfig level)
	{
		if (IsLevelCompleted(level.GetLevelName()))
		{
			return 0;
		}
		return level.GetWinGoldOnce(dl);
	}

	public int GetLeftWinExpOnce(DifficultyLevel dl, LevelConfig level)
	{
		if (IsLevelCompleted(level.GetLevelName()))
		{
			return 0;
		}
		return level.GetWinExpOnce(dl);
	}

	/// <summary>
	/// Counts levels with a recorded difficulty other than None in the given campaign.
	/// </summary>
	public int GetCompletedLevelsCount(Campaign campaign)
	{
		int completedCount = 0;
		foreach (LevelConfig level in CampaignSetup.Campaigns[campaign].Levels)
		{
			if (IsLevelCompleted(level.GetLevelName()))
			{
				completedCount++;
			}
		}
		return completedCount;
	}

	/// <summary>
	/// Returns false when there is no current campaign config, and true for a campaign with no
	/// levels.
	/// </summary>
	public bool AllLevelsCompleted()
	{
		if (Session.CurrentCampaignConfig == null)
		{
			return false;
		}
		// The first level that is not completed ends the check.
		foreach (LevelConfig level in Session.CurrentCampaignConfig.Levels)
		{
			if (!IsLevelCompleted(level.GetLevelName()))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the index kept by Validate and UnlockLevel.
	/// </summary>
	public int GetMaxUnlockedLevel()
	{
		return maxUnlockedLevelIndex;
	}

	/// <summary>
	/// Order matters: CheckCampaign makes the session progress that Merge writes into, and the
	/// difficulty is set after Validate.
	/// </summary>
	public static SessionPlayer CreateDefaultSave(Campaign campaign)
	{
		CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
		SessionPlayer sessionPlayer = new SessionPlayer();
		sessionPlayer.CheckCampaign(campaign);
		sessionPlayer.Merge(campaignConfig.InitialHumanPlayer);
		sessionPlayer.SetupForCampaign(campaign);
		sessionPlayer.CheckCampaignsForUnlock();
		sessionPlayer.Validate();
		// A new save's difficulty is Insane.
		sessionPlayer.DifficultyLevel = DifficultyLevel.Insane;
		return sessionPlayer;
	}

	/// <summary>
	/// Sets the campaign group and makes sure its progress record and this campaign's StarsBought
	/// and ConsumedRubies entries exist; it adds no gold entry.
	/// </summary>
	private void CheckCampaign(Campaign campaign)
	{
		CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
		CurrentCampaignGroup = campaignConfig.CampaignGroup;
		if (!SessionProgress.ContainsKey(CurrentCampaignGroup))
		{
			SessionProgress.Add(CurrentCampaignGroup, new SessionProgress());
		}
		if (!StarsBought.ContainsKey(campaign))
		{
			StarsBought.Add(campaign, 0);
		}
		if (!ConsumedRubies.ContainsKey(campaign))
		{
			ConsumedRubies.Add(campaign, 0);
		}
	}

	/// <summary>
	/// Recreates any of the three dictionaries that are null, then checks every configured
	/// campaign.
	/// </summary>
	private void CheckCampaignsForUnlock()
	{
		if (UnlockedCampaigns == null)
		{
			UnlockedCampaigns = new Dictionary<Campaign, pint>();
		}
		if (CompletedCampaigns == null)
		{
			CompletedCampaigns = new Dictionary<Campaign, pint>();
		}
		if (StartedCampaigns == null)
		{
			StartedCampaigns = new Dictionary<Campaign, pint>();
		}
		foreach (KeyValuePair<Campaign, CampaignConfig> c in CampaignSetup.Campaigns)
		{
			CheckUnlockRaw(c.Key);
		}
	}

	/// <summary>
	/// A campaign with no requirements is always unlocked; with requirements, every one of them
	/// must be completed.
	/// </summary>
	private void CheckUnlockRaw(Campaign campaign)
	{
		CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
		bool requirementsCompleted = true;
		foreach (Campaign req in campaignConfig.Requirements)
		{
			requirementsCompleted = (requirementsCompleted && IsCampaignCompleted(req));
		}
		// Only sets 1, so a campaign is never locked again here.
		if (requirementsCompleted)
		{
			UnlockedCampaigns[campaign] = 1;
		}
	}

	/// <summary>
	/// A None hero or race in the config keeps the current one.
	/// </summary>
	public void Merge(InitialProgress config)
	{
		if (config.HeroMonster != MonsterKind.None)
		{
			HeroMonster = config.HeroMonster;
		}
		if (config.Race != Race.None)
		{
			Race = config.Race;
		}
		Merge(config.SessionProgress);
	}

	/// <summary>
	/// Spells, monsters and buildings are only raised, never lowered, then CheckHero fills in hero
	/// entries.
	/// </summary>
	public void Merge(SessionProgress config)
	{
		foreach (KeyValuePair<SpellKind, pint> spell in config.HeroSpellLevel)
		{
			UnlockSpellRaw(spell.Key, spell.Value);
		}
		foreach (KeyValuePair<MonsterKind, pint> monster in config.MonsterLevel)
		{
			UnlockMonsterRaw(monster.Key, monster.Value);
		}
		foreach (KeyValuePair<BuildingKind, pint> building in config.BuildingLevel)
		{
			UpgradeBuildingRaw(building.Key, building.Value);
		}
		CheckHero();
	}

	/// <summary>
	/// Makes the campaign current, sets up its group, unlocks its default levels and adds a 0 gold
	/// entry.
	/// </summary>
	public void SetupForCampaign(Campaign campaign)
	{
		CurrentCampaign = campaign;
		CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
		CheckCampaign(campaign);
		if (!SessionProgress.ContainsKey(CurrentCampaignGroup))
		{
			SessionProgress.Add(CurrentCampaignGroup, new SessionProgress());
		}
		foreach (LevelConfig level in campaignConfig.Levels)
		{
			// UnlockLevel also runs auto upgrades for each default level.
			if (level.UnlockedByDefault)
			{
				UnlockLevel(level);
			}
		}
		// Existing gold is kept; only a missing entry starts at 0.
		if (!Gold.ContainsKey(campaign))
		{
			Gold.Add(campaign, 0);
		}
	}

	/// <summary>
	/// Makes sure the current hero has a level, slot lists, skill entries, experience and skill
	/// points.
	/// </summary>
	public void CheckHero()
	{
		CheckCampaign(CurrentCampaign);
		// A hero with no level entry starts at level 1.
		if (!HeroLevel.ContainsKey(HeroMonster))
		{
			HeroLevel[HeroMonster] = 1;
		}
		CheckSlots();
		// A new hero gets 0 experience, 0 skill points and every skill at
		// ExpSetup.InitialSkillLevel; an existing hero gets its old skills ported and only missing
		// skills added.
		if (!HeroSkillLevel.ContainsKey(HeroMonster))
		{
			HeroSkillLevel.Add(HeroMonster, new Dictionary<SkillKind, pint>());
			Experience[HeroMonster] = 0;
			SkillPoints[HeroMonster] = 0;
			foreach (SkillKind key in Enum.GetValues(typeof(SkillKind)))
			{
				HeroSkillLevel[HeroMonster].Add(key, ExpSetup.InitialSkillLevel);
			}
		}
		else
		{
			// Ports old skill kinds before missing skills are added, so a ported value is not
			// replaced by the initial level.
			PortSkills();
			Dictionary<SkillKind, pint> heroSkills = HeroSkillLevel[HeroMonster];
			foreach (SkillKind skillKind in Enum.GetValues(typeof(SkillKind)))
			{
				if (!heroSkills.ContainsKey(skillKind))
				{
					Debug.Log("Add skill " + skillKind + " to " + HeroMonster);
					heroSkills.Add(skillKind, ExpSetup.InitialSkillLevel);
				}
			}
		}
	}

	/// <summary>
	/// Experience gained is exp times the total Wisdom value. The hero's share is exp times (hero
	/// value - 1); the artifact share is what is left after the base and the hero share.
	/// </summary>
	public void AddExpUsingWisdom(int exp, bool forKill)
	{
		float skillValueFromHero = GetSkillValueFromHero(SkillKind.Wisdom, 0);
		float skillModifierFromArtifacts = GetSkillModifierFromArtifacts(SkillKind.Wisdom);
		float skillValue = GetSkillValue(SkillKind.Wisdom);
		// For example, 100 exp at Wisdom 1.3 from a hero at 1.2 gives 130 total, 20 from the hero
		// skill and 10 from artifacts.
		int totalExp = Mathf.RoundToInt((float) exp * skillValue);
		int expByHeroSkill = (skillValueFromHero < 1.0001f) ? 0 : Mathf.RoundToInt((float) exp * (skillValueFromHero - 1f));
		int expByArtifacts = (skillModifierFromArtifacts < 0.0001f) ? 0 : totalExp - expByHeroSkill - exp;
		gameInfo.AddExpByArtifact += expByArtifacts;
		gameInfo.AddExpByHeroSkill += expByHeroSkill;
		gameInfo.TotalAddedExp += totalExp;
		if (forKill)
		{
			gameInfo.ExpForKillsWithoutBonusses += exp;
		}
		// The experience is added even at max level; only the level-up loop below is skipped.
		Experience[HeroMonster] = Experience[HeroMonster] + totalExp;
		if (!IsHeroAtMaxLevel())
		{
			// The floating text shows the base amount, not the Wisdom-boosted total.
			if (The.Players.Local.Hero != null)
			{
				The.ui.AccumulateExperienceText(exp);
			}
			// Levels up repeatedly while experience covers the next threshold, so one large gain
			// can add several levels. Each level-up saves when this is the active save.
			for (;;)
			{
				// For example, at level 3 with 1000 experience and level-4 and level-5 thresholds
				// of 800 and 950, the loop gains two levels.
				int expForNextLevel = GetExpForNextLevel();
				if (Experience[HeroMonster] < expForNextLevel || IsHeroAtMaxLevel())
				{
					break;
				}
				Music.Play(MusicTrackKind.LevelUp);
				The.Players.Local.OnHeroLevelUp();
				OnHeroLevelUp();
				if (this == Session.Save)
				{
					Session.SoftSave();
				}
			}
			// Refreshes the experience bar once after any level-ups.
			UpdateExpirience();
		}
	}

	/// <summary>
	/// Can be negative if experience already passes the next threshold.
	/// </summary>
	public int GetLeftExpTillLevelup()
	{
		return GetExpForNextLevel() - CurrentExperience;
	}

	/// <summary>
	/// Sends experience, the previous and next thresholds, hero level and skill points to the
	/// listener.
	/// </summary>
	internal void UpdateExpirience()
	{
		if (this.expListener != null)
		{
			float expForNextLevel = (float) GetExpForNextLevel();
			float expForPrevLevel = GetExpForPrevLevel();
			this.expListener.UpdateData((float) CurrentExperience, expForPrevLevel, expForNextLevel, CurrentHeroLevel, CurrentSkillPoints);
		}
	}

	/// <summary>
	/// Each level-up adds one level and one skill point, rolls new skill choices and reports the
	/// new level.
	/// </summary>
	private void OnHeroLevelUp()
	{
		HeroLevel[HeroMonster] = HeroLevel[HeroMonster] + 1;
		SkillPoints[HeroMonster] = SkillPoints[HeroMonster] + 1;
		// New choices are rolled after the level rises, so mandatory skills for the new level are
		// included.
		RollSkillsForUpgrade();
		StatisticCollector.HeroLevelReceived((int)HeroLevel[HeroMonster]);
		if (Session.IntegrationServiceExists())
		{
			Session.IntegrationService.OnLevelUp(HeroMonster, (int) HeroLevel[HeroMonster]);
		}

		// The skill pick popup opens only while the game has not ended.
		if (!The.gameLogic.GameEnded)
		{
			GuiBase.OpenSkillPickPopup(true);
		}
		if (player != null)
		{
			player.ApplySpellConfigs();
		}
	}

	/// <summary>
	/// Spends one skill point per upgrade, recalculates skills and rolls new choices.
	/// </summary>
	internal void UpgradeSkill(SkillKind skill)
	{
		if (CanUpgradeSkill(skill))
		{
			CurrentHeroSkillLevel[skill] = (pint)CurrentHeroSkillLevel[skill] + 1;
			SkillPoints[HeroMonster] = SkillPoints[HeroMonster] - 1;
			ApplySkills();
			StatisticCollector.HeroSkillUpgraded(skill, CurrentHeroSkillLevel[skill], CurrentHeroLevel);
			RollSkillsForUpgrade();
		}
		else
		{
			Debug.Log("Cannot upgrade " + skill);
		}
		// Runs whether or not the upgrade succeeded, so the bar always shows the current skill
		// points.
		UpdateExpirience();
	}

	/// <summary>
	/// False when the campaign has no config for the skill, when no skill points are left, or when
	/// the skill is at its maximum.
	/// </summary>
	private bool CanUpgradeSkill(SkillKind skill)
	{
		SkillConfig skillConfig = SkillsSetup.GetSkillConfig(CurrentCampaign, skill);
		if (skillConfig == null)
		{
			return false;
		}
		return CurrentSkillPoints > 0 && CurrentHeroSkillLevel[skill] < skillConfig.MaxLevel;
	}

	/// <summary>
	/// The hero is capped at ExpSetup.MaxHeroLevel.
	/// </summary>
	private bool IsHeroAtMaxLevel()
	{
		return CurrentHeroLevel >= ExpSetup.MaxHeroLevel;
	}

	/// <summary>
	/// For example, at hero level 4 this is the ExpForLevel value for level 5.
	/// </summary>
	internal int GetExpForNextLevel()
	{
		return ExpSetup.ExpForLevel.GetIntValue(CurrentHeroLevel + 1);
	}

	/// <summary>
	/// Walks back up to 10 levels to find a threshold that is not above the current experience, so
	/// the progress bar's lower bound never goes past the amount held.
	/// </summary>
	internal float GetExpForPrevLevel()
	{
		if (CurrentHeroLevel <= 1)
		{
			return 0f;
		}
		// For example, at level 5 with 900 experience and a level-5 value of 1000, the loop steps
		// back to level 4 and returns its value if that is 900 or less.
		float expForLevel = ExpSetup.ExpForLevel.GetValue(CurrentHeroLevel, null);
		int levelsBack = 0;
		// The loop also stops at a value of 0 or after 10 steps back.
		while (expForLevel > this.CurrentExperience && expForLevel > 0f && levelsBack < 10)
		{
			levelsBack++;
			expForLevel = ExpSetup.ExpForLevel.GetValue(CurrentHeroLevel - levelsBack, null);
		}
		return expForLevel;
	}

	/// <summary>
	/// Uses the friendly hero monster for the race.
	/// </summary>
	public void SetRace(Race race)
	{
		Race = race;
		HeroMonster = MultiplayerSetup.HeroMonster[Race];
	}

	/// <summary>
	/// A race of None picks a random one; friendly chooses the hero from HeroMonster, otherwise
	/// from HeroMonsterEnemy.
	/// </summary>
	public void SetSkirmishOrMultiplayerRace(Race newRace, bool friendly)
	{
		if (newRace == Race.None)
		{
			newRace = MultiplayerSetup.GetRandomRace();
		}
		Race = newRace;
		Debug.Log(Race);
		if (friendly)
		{
			HeroMonster = MultiplayerSetup.HeroMonster[Race];
		}
		else
		{
			HeroMonster = MultiplayerSetup.HeroMonsterEnemy[Race];
		}
		// Skirmish and multiplayer start from only the allowed spells and monsters. Hero level is
		// set equal to the hero monster's unit level, which is 1 after UnlockMonsterRaw, unless
		// the allowed list gives it a higher level.
		HeroSpellLevel.Clear();
		UnlockSpellsRaw(MultiplayerSetup.AllowedSpells[Race]);
		MonsterLevel.Clear();
		UnlockMonstersRaw(MultiplayerSetup.AllowedMobs[Race]);
		UnlockMonsterRaw(HeroMonster);
		HeroLevel[HeroMonster] = MonsterLevel[HeroMonster];
		UnlockBuildingsRaw(MultiplayerSetup.AllowedBuildings[newRace]);
		// Validate fills in the hero's slots, backpack, skills and skill values for the new hero.
		Validate();
	}

	/// <summary>
	/// The checks run from cheapest to most demanding: hero progress or a started campaign, then no
	/// VIP need, premium, rubies, and finally friends.
	/// </summary>
	public bool IsCampaignAvailable(Campaign campaign)
	{
		if (campaign == Campaign.None)
		{
			Debug.Log("'None' campaign is available");
			return true;
		}
		// A hero above level 1 makes every campaign available.
		if (CurrentHeroLevel > 1)
		{
			return true;
		}
		if (GetCompletedLevelsCount(campaign) > 0)
		{
			return true;
		}
		if (IsCampaignStarted(campaign))
		{
			return true;
		}
		if (!CampaignSetup.Campaigns[campaign].NeededVip)
		{
			return true;
		}
		if (CampaignSetup.Campaigns[campaign].NeededVip && 
		    Session.IntegrationServiceExists() &&
		    Session.IntegrationService.IsPremiumAccount())
		{
			return true;
		}
		// Each remaining check needs the integration service and returns true on the first that
		// passes.
		if (Session.IntegrationServiceExists() && Session.IntegrationService.Get(WealthType.RUBIES) >= 
		    CampaignSetup.Campaigns[campaign].NeededRuby)
		{
			return true;
		}
		if (Session.IntegrationServiceExists() && (Session.IntegrationService.GetFriends().Count >= 
		    CampaignSetup.Campaigns[campaign].NeededFriends))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only for a flag of exactly 1.
	/// </summary>
	private bool IsCampaignStarted(Campaign campaign)
	{
		return StartedCampaigns.ContainsKey(campaign) && StartedCampaigns[campaign] == 1;
	}

	/// <summary>
	/// Also needs the campaign to be in GlobalSetup.AllowedCampaigns.
	/// </summary>
	public bool IsCampaignUnlocked(Campaign campaign)
	{
		return UnlockedCampaigns.ContainsKey(campaign) && UnlockedCampaigns[campaign] == 1
		       && GlobalSetup.AllowedCampaigns.Contains(campaign);
	}

	/// <summary>
	/// True only for a flag of exactly 1.
	/// </summary>
	public bool IsCampaignCompleted(Campaign campaign)
	{
		return CompletedCampaigns.ContainsKey(campaign) && CompletedCampaigns[campaign] == 1;
	}

	/// <summary>
	/// Switching campaigns sets up and merges initial progress only when the campaign changes.
	/// Pending login bonuses are applied once and then cleared.
	/// </summary>
	public void ChangeCampaign(Campaign newCampaign)
	{
		CampaignSelected = true;
		if (newCampaign != CurrentCampaign)
		{
			SetupForCampaign(newCampaign);
			Merge(CampaignSetup.Campaigns[newCampaign].InitialHumanPlayer);
		}
		if (Session.IntegrationServiceExists())
		{
			// Login bonuses are applied to the new current campaign.
			foreach (BonusResponse bonus in Session.IntegrationService.LoginData.bonuses)
			{
				ApplyBonus(bonus);
			}
			Session.IntegrationService.LoginData.bonuses.Clear();
		}
		// Runs after SetupForCampaign has made sure the gold entry exists.
		ApplyGoldBonus();
		Validate();
	}

	/// <summary>
	/// Serials start at 1 and increase, so 0 can mean an empty slot.
	/// </summary>
	public int GenerateArtifactSerial()
	{
		// For example, a generator at 41 hands out 42 and stores 42.
		int result = ArtifactSerialGenerator + 1;
		ArtifactSerialGenerator = result;
		return result;
	}

	/// <summary>
	/// An unowned artifact is still passed to DestroyArtifact, which then does nothing, and no gold
	/// is paid.
	/// </summary>
	public bool SellArtifact(Artifact artifact)
	{
		// The sell price is read before the artifact is destroyed.
		if (!OwnsArtifact(artifact))
		{
			Debug.Log("Destroyed artifact");
			DestroyArtifact(artifact);
			return false;
		}
		int sellPrice = artifact.GetSellPrice();
		AddGold(sellPrice);
		DestroyArtifact(artifact);
		// Statistics read the artifact's kind and level after it has been destroyed; these fields
		// are still on the object.
		StatisticCollector.ReportArtifactSell(artifact.ArtifactKind, (int) artifact.Level);
		return true;
	}

	/// <summary>
	/// Runs only when the backpack list is longer than BackpackSize. It moves items toward the
	/// front and cuts the list to max(BackpackSize, item count), so extra slots made by forced
	/// moves disappear once they are empty.
	/// </summary>
	private void PackBackpack()
	{
		Debug.Log("PackBackpack");
		if (BackpackSize < Backpack.Count)
		{
			int packedCount = 0;
			for (int i = 0; i < Backpack.Count; i++)
			{
				// For example, BackpackSize 3 and list [0, 7, 0, 9] move 7 to 0 and 9 to 1, then
				// cut the list to [7, 9, 0].
				if (Backpack[i] != 0)
				{
					if (i != packedCount)
					{
						Artifact artifact = GetArtifact(Backpack[i]);
						// A forced move, because the target index may be at the edge of
						// BackpackSize.
						MoveArtifactToSlotPos(artifact, ArtifactSlot.None, packedCount, true);
						Debug.Log("Resizing backpak: moving " + i + " -> " + packedCount);
					}
					packedCount++;
				}
			}
			if (packedCount < Backpack.Count)
			{
				int oldCount = Backpack.Count;
				List<int> list = Backpack;
				// The list never shrinks below BackpackSize, even when fewer items remain.
				int newCount = Mathf.Max(BackpackSize, packedCount);
				while (list.Count < newCount)
				{
					list.Add(0);
				}
				while (list.Count > newCount)
				{
					list.RemoveAt(list.Count - 1);
				}
				// Stores the resized list back as the hero's backpack.
				EquippedArtifacts[HeroMonster][ArtifactSlot.None] = list;
				Debug.Log("Resized backpak " + oldCount + " -> " + newCount);
			}
		}
	}

	/// <summary>
	/// The backpack is the hero's ArtifactSlot.None list.
	/// </summary>
	private List<int> Backpack
	{
		get
		{
			return this.EquippedArtifacts[HeroMonster][ArtifactSlot.None];
		}
	}

	/// <summary>
	/// False for null, a negative serial or no artifacts at all, each with a warning; otherwise
	/// ownership is presence of the serial.
	/// </summary>
	internal bool OwnsArtifact(Artifact artifact)
	{
		if (artifact == null)
		{
			Debug.LogWarning("Owning null is not posibljuuu");
			return false;
		}
		if (artifact.Serial < 0)
		{
			Debug.LogWarning("Artifact with serial <0!");
			return false;
		}
		if (Artifacts == null || Artifacts.Count == 0)
		{
			Debug.LogWarning("No artifacts found for session player!");
			return false;
		}
		return Artifacts.ContainsKey(artifact.Serial);
	}

	/// <summary>
	/// An unforced move to the artifact's working slot at the given position, 0 by default.
	/// </summary>
	public bool EquipArtifact(Artifact artifact, int newArtifactSlotPos = 0)
	{
		return MoveArtifactToSlotPos(artifact, artifact.GetWorkingSlot(), newArtifactSlotPos, false);
	}

	/// <summary>
	/// An artifact that is not equipped counts as already unequipped and returns true.
	/// </summary>
	public bool UnequipArtifact(Artifact artifact, bool forced)
	{
		if (!IsEquipped(artifact))
		{
			return true;
		}
		return MoveArtifactToSlot(artifact, ArtifactSlot.None, forced);
	}

	/// <summary>
	/// Wear is the time since the last check divided by DurabilityLifeTime, clamped to 0..1. For
	/// example, 30 s out of a 300 s life time lowers durability by 0.1.
	/// </summary>
	public void CheckBrokenArtifacts()
	{
		bool anyBroken = false;
		// The equipped artifacts are copied to a list because unequipping changes the slot lists
		// that are being read.
		foreach (Artifact artifact in new List<Artifact>(GetEquippedArtifacts()))
		{
			float durabilityLifeTime = artifact.Config.DurabilityLifeTime;
			// Wear uses game time since the last durability check, not wall time.
			float realtime = Time.time - artifact.LastDurabilityCheck;
			artifact.Durability = Mathf.Clamp01(artifact.Durability - realtime / durabilityLifeTime);
			if (!artifact.IsWorking(this))
			{
				gameInfo.BrokenArtifacts.Add(artifact);
				UnequipArtifact(artifact, true);
				ApplySkills();
				Debug.Log("Artifact is broken:" + artifact);
				anyBroken = true;
			}
			// Resets the check time so the next call counts only new time.
			artifact.DurabilityChecked();
		}
		if (anyBroken)
		{
			// The repair button is shown once if any artifact broke in this pass.
			BottomPanel.GetInstance().ShowRepairButton();
		}
	}

	/// <summary>
	/// Payment happens before the roll. On a failed roll the payment is kept, durability drops to
	/// 0, and the artifact is unequipped.
	/// </summary>
	public bool TryToUpgradeArtifact(Artifact artifact, bool forRubies = false)
	{
		if (!OwnsArtifact(artifact))
		{
			return false;
		}
		int upgradeCost = artifact.GetUpgradeCost();
		if (forRubies)
		{
			// The ruby cost is converted from the gold cost.
			int rubiesCost = IntegrationService.GetGoldCostInRubies(upgradeCost);
			if (!Session.IntegrationService.Consume(WealthType.RUBIES, rubiesCost, TransactionType.UpgradeArtifact))
			{
				return false;
			}
		}
		else if (!ConsumeGold(upgradeCost))
		{
			return false;
		}
		// Probability is the artifact's base chance plus the UpgradeChance skill. For example, 0.5
		// + 0.1 means a roll of Random.value below 0.6 succeeds.
		float upgradeProbability = GetArtifactUpgradeProbability(artifact);
		float roll = Random.value;
		if (roll < upgradeProbability)
		{
			UpgradeArtifactRaw(artifact);
			StatisticCollector.ReportSuccessfulUpgrade(artifact.ArtifactKind, artifact.Level.GetValue());
			return true;
		}
		// A failed upgrade sets durability to 0, refreshes the item, and moves it out with a
		// forced unequip.
		artifact.Durability = 0f;
		ArtifactItemSlots.UpgradeArtifact(artifact);
		UnequipArtifact(artifact, true);
		StatisticCollector.ReportFailedUpgrade(artifact.ArtifactKind, artifact.Level.GetValue());
		return false;
	}

	/// <summary>
	/// Raises the level, refreshes the item and recalculates skills.
	/// </summary>
	private void UpgradeArtifactRaw(Artifact artifact)
	{
		artifact.IncreaseLevel();
		ArtifactItemSlots.UpgradeArtifact(artifact);
		ApplySkills();
	}

	/// <summary>
	/// The base chance plus the UpgradeChance skill; for example, 0.4 and 0.15 give 0.55.
	/// </summary>
	public float GetArtifactUpgradeProbability(Artifact artifact)
	{
		return artifact.GetUpgradeProbability() + GetSkillValue(SkillKind.UpgradeChance);
	}

	/// <summary>
	/// Rubies are the default payment; both paths set durability to full and refresh the item on
	/// success.
	/// </summary>
	public bool RepairArtifact(Artifact artifact, bool repairForRubies = true)
	{
		if (!OwnsArtifact(artifact))
		{
			return false;
		}
		// A durability above 0.9999 counts as full, so no payment is taken.
		if (artifact.Durability > 0.9999f)
		{
			Debug.Log("Already repaired!");
			return false;
		}
		// With rubies a failed payment does not refresh the buttons; with gold they are refreshed
		// on failure too.
		if (repairForRubies)
		{
			int repairPriceRubies = artifact.GetRepairPriceRubies();
			if (Session.IntegrationService.Consume(WealthType.RUBIES, repairPriceRubies, TransactionType.RepairArtifact))
			{
				Debug.Log("Repaired!");
				artifact.Durability = 1f;
				ArtifactItemSlots.RepairArtifact(artifact);
				ArtifactItemSlots.UpdateButtons();
				return true;
			}
			Debug.Log("Dont fits! repaired!");
			return false;
		}
		else
		{
			int repairPriceGold = artifact.GetRepairPriceGold();
			if (ConsumeGold(repairPriceGold))
			{
				Debug.Log("Repaired for gold!");
				artifact.Durability = 1f;
				ArtifactItemSlots.RepairArtifact(artifact);
				ArtifactItemSlots.UpdateButtons();
				return true;
			}
			Debug.Log("Dont fits gold!! Not repaired!");
			ArtifactItemSlots.UpdateButtons();
			return false;
		}
	}

	/// <summary>
	/// Marks the campaign completed, unlocks endless mode when enabled, then runs the finish steps.
	/// </summary>
	public void CompleteCurrentCampaign()
	{
		CompletedCampaigns[CurrentCampaign] = 1;
		// Endless mode is unlocked only for campaigns whose config enables it.
		if (CampaignSetup.Campaigns[CurrentCampaign].IsEndlessEnabled())
		{
			EndlessUnlocked[CurrentCampaign] = 1;
		}
		OnFinishCampaign(CurrentCampaign);
	}

	/// <summary>
	/// Campaigns that needed this one can unlock now; the completion is then reported.
	/// </summary>
	private void OnFinishCampaign(Campaign campaign)
	{
		CheckCampaignsForUnlock();
		if (Session.IntegrationServiceExists())
		{
			Session.IntegrationService.ReportCampaignCompleted(campaign);
		}
	}

	/// <summary>
	/// Indexes directly, so it throws when the current campaign has no endless entry.
	/// </summary>
	public int GetCompletedEndlessCount()
	{
		return CompletedEndlessCount[CurrentCampaign];
	}

	/// <summary>
	/// Returns -1 with a warning when there is no entry; otherwise the index after the highest
	/// completed one.
	/// </summary>
	public int GetNextEndlessLevel()
	{
		if (!CompletedEndlessCount.ContainsKey(CurrentCampaign))
		{
			Debug.LogWarning("CompletedEndlessCount empty for campaign:" + CurrentCampaign);
			return -1;
		}
		return CompletedEndlessCount[CurrentCampaign] + 1;
	}

	public bool WasFinalScreenShowed()
	{
		return FinalScreenShowed.ContainsKey(CurrentCampaign) && FinalScreenShowed[CurrentCampaign] == 1;
	}

	/// <summary>
	/// True only for a flag of exactly 1 for the current campaign.
	/// </summary>
	public bool IsEndlessUnlocked()
	{
		return EndlessUnlocked.ContainsKey(CurrentCampaign) && EndlessUnlocked[CurrentCampaign] == 1;
	}

	/// <summary>
	/// The format slots are filled in this order: stars, completed levels, campaign, gold or "?",
	/// spell and monster level total, skill total or "?", and "+bonus" when bonus gold is above 0.
	/// </summary>
	public string GetDescription()
	{
		int completedLevelsCount = GetCompletedLevelsCount(CurrentCampaign);
		int spellLevelSum = 0;
		foreach (KeyValuePair<SpellKind, pint> keyValuePair in HeroSpellLevel)
		{
			spellLevelSum += keyValuePair.Value;
		}
		int monsterLevelSum = 0;
		foreach (KeyValuePair<MonsterKind, pint> monsterEntry in MonsterLevel)
		{
			monsterLevelSum += monsterEntry.Value;
		}
		int heroSkillLevelSum = 0;
		Dictionary<SkillKind, pint> heroSkills;
		if (HeroSkillLevel.TryGetValue(HeroMonster, out heroSkills))
		{
			foreach (KeyValuePair<SkillKind, pint> heroSkillEntry in heroSkills)
			{
				heroSkillLevelSum += heroSkillEntry.Value;
			}
		}
		// The placeholders are out of order in the format; {0} is stars and {1} the completed
		// level count.
		return string.Format("Completed: {1} ({0}) {2} ${3}{6} Upgrades: {4} Hero: {5} lvl", new object[]
		                                                                                      {
		                                                                                      	GetEarnedStars(
		                                                                                      		CurrentCampaign),
		                                                                                      	completedLevelsCount,
		                                                                                      	CurrentCampaign,
		                                                                                      	(!Gold.ContainsKey(CurrentCampaign))
		                                                                                      		? "?"
		                                                                                      		: Gold[
		                                                                                      			CurrentCampaign].
		                                                                                      			ToString(),
		                                                                                      	spellLevelSum + monsterLevelSum,
		                                                                                      	(!HeroSkillLevel.
		                                                                                      	  	ContainsKey(
		                                                                                      	  		HeroMonster))
		                                                                                      		? "?"
		                                                                                      		: heroSkillLevelSum.ToString(),
		                                                                                      	(BonusGold > 0)
		                                                                                      		? ("+" + BonusGold)
		                                                                                      		: string.Empty
		                                                                                      });
	}

	/// <summary>
	/// Fields are separated by ";" in this order: time, device, gold list, completed levels list,
	/// stars list, spell sum, monster sum, building sum, and unlocked campaigns.
	/// </summary>
	public string GetPackedNiceDescription()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The current local time is written to the minute.
		Utils.AppendSemicolon(stringBuilder, string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
		Utils.AppendSemicolon(stringBuilder, Utils.GetDeviceName());
		// The gold, completed-level and star lists follow PackedUnlockedCampaigns order, so the
		// lists line up by position.
		stringBuilder.Append(string.Join(",", GetGoldByCampaign().ToArray()));
		stringBuilder.Append(";");
		stringBuilder.Append(string.Join(",", GetCompletedLevelsByCampaign().ToArray()));
		stringBuilder.Append(";");
		stringBuilder.Append(string.Join(",", GetStarsByCampaign().ToArray()));
		stringBuilder.Append(";");
		int spellLevelSum = 0;
		foreach (KeyValuePair<SpellKind, pint> keyValuePair in HeroSpellLevel)
		{
			spellLevelSum += keyValuePair.Value;
		}
		Utils.AppendSemicolon(stringBuilder, spellLevelSum.ToString());
		int monsterLevelSum = 0;
		foreach (KeyValuePair<MonsterKind, pint> monsterEntry in MonsterLevel)
		{
			monsterLevelSum += monsterEntry.Value;
		}
		Utils.AppendSemicolon(stringBuilder, monsterLevelSum.ToString());
		int buildingLevelSum = 0;
		foreach (KeyValuePair<BuildingKind, pint> buildingEntry in BuildingLevel)
		{
			buildingLevelSum += buildingEntry.Value;
		}
		Utils.AppendSemicolon(stringBuilder, buildingLevelSum.ToString());
		bool isFirst = true;
		// The campaign names come last, joined with commas.
		foreach (Campaign value in PackedUnlockedCampaigns())
		{
			if (!isFirst)
			{
				stringBuilder.Append(",");
			}
			isFirst = false;
			stringBuilder.Append(value);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// One value per campaign in PackedUnlockedCampaigns order, with "0" when a campaign has no
	/// gold entry.
	/// </summary>
	private List<string> GetGoldByCampaign()
	{
		List<string> list = new List<string>();
		foreach (Campaign campaign in PackedUnlockedCampaigns())
		{
			string item = (!Gold.ContainsKey(campaign)) ? "0" : Gold[campaign].GetValue().ToString();
			list.Add(item);
		}
		return list;
	}

	private List<string> GetStarsByCampaign()
	{
		List<string> list = new List<string>();
		foreach (Campaign key in PackedUnlockedCampaigns())
		{
			list.Add(GetEarnedStars(key).ToString());
		}
		return list;
	}

	private List<string> GetCompletedLevelsByCampaign()
	{
		List<string> list = new List<string>();
		foreach (Campaign campaign in PackedUnlockedCampaigns())
		{
			int completedCount = 0;
			foreach (LevelConfig level in CampaignSetup.Campaigns[campaign].Levels)
			{
				if (IsLevelCompleted(level.GetLevelName()))
				{
					completedCount++;
				}
			}
			list.Add(completedCount.ToString());
		}
		return list;
	}

	/// <summary>
	/// Any key in UnlockedCampaigns counts, whatever its value, except None and DemoCampaign.
	/// </summary>
	private List<Campaign> PackedUnlockedCampaigns()
	{
		List<Campaign> list = new List<Campaign>();
		foreach (KeyValuePair<Campaign, pint> keyValuePair in UnlockedCampaigns)
		{
			if (keyValuePair.Key != Campaign.None && keyValuePair.Key != Campaign.DemoCampaign)
			{
				list.Add(keyValuePair.Key);
			}
		}
		return list;
	}

	/// <summary>
	/// A campaign whose hero has no level entry is skipped, so this list can be shorter than the
	/// campaign name list.
	/// </summary>
	private List<string> GetHeroLevelByCampaign()
	{
		List<string> list = new List<string>();
		foreach (Campaign key in PackedUnlockedCampaigns())
		{
			if (CampaignSetup.Campaigns.ContainsKey(key))
			{
				InitialProgress initialHumanPlayer = CampaignSetup.Campaigns[key].InitialHumanPlayer;
				pint heroLevel;
				// Looks up the hero level of the campaign's initial hero.
				if (initialHumanPlayer != null && HeroLevel.TryGetValue(initialHumanPlayer.HeroMonster, out heroLevel))
				{
					list.Add(heroLevel.ToString());
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Sums spell levels of the campaign's race; campaigns without an initial human player are
	/// skipped.
	/// </summary>
	private List<string> GetSpellsByCampaign()
	{
		List<string> list = new List<string>();
		foreach (Campaign campaign in PackedUnlockedCampaigns())
		{
			int spellLevelSum = 0;
			InitialProgress initialHumanPlayer = CampaignSetup.Campaigns[campaign].InitialHumanPlayer;
			if (initialHumanPlayer != null)
			{
				Race race = initialHumanPlayer.Race;
				foreach (KeyValuePair<SpellKind, pint> keyValuePair in HeroSpellLevel)
				{
					if (race == SpellsSetup.GetSpellConfig(keyValuePair.Key).Race)
					{
						spellLevelSum += keyValuePair.Value;
					}
				}
				list.Add(spellLevelSum.ToString());
			}
		}
		return list;
	}

	/// <summary>
	/// Sums monster levels of the campaign's race; campaigns without an initial human player are
	/// skipped.
	/// </summary>
	private List<string> GetUnitsByCampaign()
	{
		List<string> list = new List<string>();
		foreach (Campaign campaign in PackedUnlockedCampaigns())
		{
			int unitLevelSum = 0;
			InitialProgress initialHumanPlayer = CampaignSetup.Campaigns[campaign].InitialHumanPlayer;
			if (initialHumanPlayer != null)
			{
				Race race = initialHumanPlayer.Race;
				foreach (KeyValuePair<MonsterKind, pint> keyValuePair in MonsterLevel)
				{
					if (race == MonstersSetup.GetMonsterConfig(keyValuePair.Key).UnitConfig.Race)
					{
						unitLevelSum += keyValuePair.Value;
					}
				}
				list.Add(unitLevelSum.ToString());
			}
		}
		return list;
	}

	/// <summary>
	/// Fills the localized "SaveMergeButton" text with date, device, campaign names, stars, gold,
	/// hero levels, spells and units.
	/// </summary>
	public string GetNiceDescription(SaveNiceDescription description)
	{
		List<string> starsByCampaign = GetStarsByCampaign();
		List<string> goldByCampaign = GetGoldByCampaign();
		List<string> heroLevelByCampaign = GetHeroLevelByCampaign();
		List<string> spellsByCampaign = GetSpellsByCampaign();
		List<string> unitsByCampaign = GetUnitsByCampaign();
		List<string> campaignNames = new List<string>();
		foreach (Campaign campaign in PackedUnlockedCampaigns())
		{
			campaignNames.Add(Localization.Get(campaign.ToString()));
		}
		return string.Format(Localization.Get("SaveMergeButton"), description.DateTime, description.Device, string.Join(", ", campaignNames.ToArray()),
		                     string.Join(", ", starsByCampaign.ToArray()), string.Join(", ", goldByCampaign.ToArray()),
		                     string.Join(", ", heroLevelByCampaign.ToArray()),
		                     string.Join(", ", spellsByCampaign.ToArray()), string.Join(", ", unitsByCampaign.ToArray()));
	}

	/// <summary>
	/// True when any win is recorded at that difficulty, whatever the count.
	/// </summary>
	public bool IsLevelCompletedAt(string levelName, DifficultyLevel mode)
	{
		return CompletedLevelsByDifficulty.ContainsKey(levelName) && CompletedLevelsByDifficulty[levelName].ContainsKey(mode);
	}

	/// <summary>
	/// Stars are 1 to 4 per level by best difficulty, plus 4 for each completed endless mission.
	/// For example, one Hard level and 2 endless missions give 3 + 8 = 11.
	/// </summary>
	public int GetEarnedStars(Campaign campaign)
	{
		int stars = 0;
		pint endlessCount;
		// Endless stars are added first; levels without a completed entry add nothing.
		if (CompletedEndlessCount.TryGetValue(campaign, out endlessCount))
		{
			stars += endlessCount * StarsPerEndlessMission;
		}
		foreach (LevelConfig level in CampaignSetup.Campaigns[campaign].Levels)
		{
			if (CompletedLevels.ContainsKey(level.GetLevelName()))
			{
				switch (CompletedLevels[level.GetLevelName()])
				{
				case DifficultyLevel.Easy:
					stars++;
					break;
				case DifficultyLevel.Normal:
					stars += 2;
					break;
				case DifficultyLevel.Hard:
					stars += 3;
					break;
				case DifficultyLevel.Insane:
					stars += 4;
					break;
				}
			}
		}
		return stars;
	}

	/// <summary>
	/// Takes the larger of the player's earned plus bought stars and the campaign total.
	/// </summary>
	public int GetTotalStars(Campaign campaign)
	{
		return Mathf.Max(GetTotalStarsEarnedAndBought(campaign), CampaignSetup.Campaigns[campaign].GetTotalStars());
	}

	/// <summary>
	/// Adds a missing StarsBought entry as 0 as a side effect.
	/// </summary>
	public int GetTotalStarsEarnedAndBought(Campaign campaign)
	{
		if (!StarsBought.ContainsKey(campaign))
		{
			StarsBought.Add(campaign, 0);
		}
		return GetEarnedStars(campaign) + StarsBought[campaign];
	}

	private void IncreaseStarsCount(string levelName, int leftAmount)
	{
		if (CompletedLevels.ContainsKey(levelName))
		{
			switch (CompletedLevels[levelName])
			{
			case DifficultyLevel.None:
				break;
			case DifficultyLevel.Easy:
			case DifficultyLevel.Normal:
			case DifficultyLevel.Hard:
				// Raises the difficulty by leftAmount steps, which counts on the DifficultyLevel
				// values Easy through Insane being consecutive. UpdateLevelStars also adds one win
				// at the new difficulty.
				UpdateLevelStars(levelName, (DifficultyLevel)(CompletedLevels[levelName] + leftAmount));
				break;
			case DifficultyLevel.Insane:
				break;
			}
		}
	}

	/// <summary>
	/// Leftover stars go into StarsBought; the integration service is used without an existence
	/// check, so it must exist.
	/// </summary>
	public void AssignBoughtStars(int amount)
	{
		int leftoverStars = AssignStars(amount);
		StarsBought[CurrentCampaign] += leftoverStars;
		// Tells the integration service so ruby displays refresh.
		Session.IntegrationService.OnRubiesChanged();
	}

	/// <summary>
	/// Bought stars raise levels already completed below Insane. Easy takes up to 3, Normal up to 2
	/// and Hard 1. Stars left over are returned and not less than 0.
	/// </summary>
	private int AssignStars(int amount)
	{
		foreach (LevelConfig level in CampaignSetup.Campaigns[CurrentCampaign].Levels)
		{
			if (amount <= 0 || !CompletedLevels.ContainsKey(level.GetLevelName()))
			{
				continue;
			}
			switch (CompletedLevels[level.GetLevelName()])
			{
			case DifficultyLevel.Easy:
				IncreaseStarsCount(level.GetLevelName(), Math.Min(amount, 3));
				amount -= 3;
				break;
			case DifficultyLevel.Normal:
				IncreaseStarsCount(level.GetLevelName(), Math.Min(amount, 2));
				amount -= 2;
				break;
			case DifficultyLevel.Hard:
				IncreaseStarsCount(level.GetLevelName(), Math.Min(amount, 1));
				amount--;
				break;
			case DifficultyLevel.Insane:
				break;
			}
		}
		return Mathf.Max(0, amount);
	}

	/// <summary>
	/// A level name the campaign does not know is treated as having enough stars.
	/// </summary>
	public bool IsStarsEnoughtForLevel(string levelName, Campaign campaign)
	{
		LevelConfig levelByName = CampaignSetup.Campaigns[campaign].GetLevelByName(levelName);
		return levelByName == null || IsStarsEnoughtForLevel(levelByName.Index, campaign);
	}

	/// <summary>
	/// Compares earned plus bought stars with the campaign's need for this level index.
	/// </summary>
	private bool IsStarsEnoughtForLevel(int levelIndex, Campaign campaign)
	{
		return GetTotalStarsEarnedAndBought(campaign) >= CampaignSetup.Campaigns[campaign].GetNeededStartForLevel(levelIndex);
	}

	/// <summary>
	/// addLevel lets callers preview a level ahead; for example, 1 gives the value after the next
	/// skill upgrade.
	/// </summary>
	public float GetSkillValueFromHero(SkillKind skillKind, int addLevel)
	{
		// Throws KeyNotFoundException when the hero has no entry for this skill.
		int lvl = CurrentHeroSkillLevel[skillKind] + addLevel;
		SkillConfig skillConfig = SkillsSetup.GetSkillConfig(CurrentCampaign, skillKind);
		if (skillConfig == null)
		{
			Debug.LogError("No such skill " + skillKind + " for campaign: " + CurrentCampaign);
			return 0f;
		}
		lfloat valueBySkillLevel = skillConfig.Value;
		DifficultyLevel? skillLevelDifficulty = new DifficultyLevel?(DifficultyLevel.None);
		lfloat valueByHeroLevel = skillConfig.ValueByHeroLevel;
		int heroLevel = CurrentHeroLevel;
		DifficultyLevel? heroLevelDifficulty = new DifficultyLevel?(DifficultyLevel.None);
		// The value is the skill-level term plus the hero-level term, both read with
		// DifficultyLevel.None.
		return valueBySkillLevel.GetValue(lvl, skillLevelDifficulty) + valueByHeroLevel.GetValue(heroLevel, heroLevelDifficulty);
	}

	/// <summary>
	/// UpgradeChance is shown as a percent of the value; Luck and Wisdom as the percent above 1,
	/// for example 1.25 gives "+25%"; others with up to two decimals.
	/// </summary>
	public string GetSkillValueFromHeroVisual(SkillKind skillKind)
	{
		float skillValueFromHero = GetSkillValueFromHero(skillKind, 0);
		switch (skillKind)
		{
		case SkillKind.UpgradeChance:
			return string.Format("+{0:0}%", skillValueFromHero * 100f);
		case SkillKind.Luck:
		case SkillKind.Wisdom:
			return string.Format("+{0:0}%", (skillValueFromHero - 1f) * 100f);
		}
		return string.Format("{0:0.##}", skillValueFromHero);
	}

	/// <summary>
	/// Throws when RecalculateSkills has not run or the skill is not in the current campaign.
	/// </summary>
	public float GetSkillValue(SkillKind skillKind)
	{
		return actualSkillValues[skillKind];
	}

	/// <summary>
	/// Rolls choices first when the hero has none, then yields them as SkillKind values.
	/// </summary>
	public IEnumerable<SkillKind> GetSkillsForUpgrade()
	{
		if (!SessionProgress[CurrentCampaignGroup].SkillsForUpgrade.ContainsKey(HeroMonster))
		{
			RollSkillsForUpgrade();
		}
		foreach (int skill in CurrentSkillsForUpgrade)
		{
			yield return (SkillKind)skill;
		}
	}

	/// <summary>
	/// Mandatory skills for the current level come first. The list is then filled up to 3 with a
	/// weighted random pick, without repeats, among skills that can still be upgraded. It stops
	/// early when no candidates are left.
	/// </summary>
	private void RollSkillsForUpgrade()
	{
		List<SkillKind> skills = new List<SkillKind>();
		foreach (KeyValuePair<SkillKind, nfloat> keyValuePair in ExpSetup.MandatorySkillsForLevelup)
		{
			// A mandatory skill counts when its value has an entry at the current hero level and
			// the skill can still be upgraded.
			int? intValue = keyValuePair.Value.GetIntValue(CurrentHeroLevel);
			if (intValue != null && CanUpgradeSkill(keyValuePair.Key))
			{
				skills.Add(keyValuePair.Key);
			}
		}
		while (skills.Count < 3)
		{
			Dictionary<SkillKind, float> candidateWeights = new Dictionary<SkillKind, float>();
			float totalWeight = 0f;
			foreach (KeyValuePair<SkillKind, lfloat> weightEntry in SkillsSetup.SkillsWeightForLevelup)
			{
				if (SkillsSetup.GetSkillsForCampaign(CurrentCampaign).ContainsKey(weightEntry.Key) &&
				    CanUpgradeSkill(weightEntry.Key) && !skills.Contains(weightEntry.Key))
				{
					// Each candidate's weight depends on the current hero level.
					float weight = weightEntry.Value.GetValue(CurrentHeroLevel);
					totalWeight += weight;
					candidateWeights.Add(weightEntry.Key, weight);
				}
			}
			// Ends early when no skill can be added, so fewer than 3 choices are possible.
			if (candidateWeights.Count == 0)
			{
				break;
			}
			// Weighted pick: a random value in [0, total) is reduced by each weight in turn until
			// it falls inside one. For example, with weights 1 and 3 and a value of 2.5, the
			// second skill is chosen.
			float pick = Random.Range(0f, totalWeight);
			foreach (KeyValuePair<SkillKind, float> candidate in candidateWeights)
			{
				if (pick < candidate.Value)
				{
					skills.Add(candidate.Key);
					break;
				}
				pick -= candidate.Value;
			}
		}
		if (skills.Count > 3)
		{
			// Mandatory skills can exceed 3; the extra ones at the end are dropped.
			skills.RemoveRange(3, skills.Count - 3);
		}
		List<int> skillIds = new List<int>(skills.Count);
		foreach (SkillKind skillKind in skills)
		{
			skillIds.Add((int) skillKind);
		}
		// Stored as ints per hero in the current group's progress.
		SessionProgress[CurrentCampaignGroup].SkillsForUpgrade[HeroMonster] = skillIds;
	}

	/// <summary>
	/// The drop multiplier is the Luck skill value.
	/// </summary>
	public float GetDropMultiplier()
	{
		return GetSkillValue(SkillKind.Luck);
	}

	/// <summary>
	/// Sets the level directly with no checks or rewards.
	/// </summary>
	public void SetCurrentHeroLevel(int heroLevel)
	{
		HeroLevel[HeroMonster] = heroLevel;
	}

	public void SetCurrentHeroSkillLevel(SkillKind skill, int skillLevel)
	{
		HeroSkillLevel[HeroMonster][skill] = skillLevel;
	}

	/// <summary>
	/// An artifact kind can drop only when none of it is owned; a missing count table or a count of
	/// 0 allows it.
	/// </summary>
	public bool CanDropArtifact(ArtifactKind artifact)
	{
		// Returns true when no count table exists, when the kind has no count, or when its count
		// is 0 or less.
		int count;
		return ArtifactCount == null || !ArtifactCount.TryGetValue(artifact, out count) || count <= 0;
	}

	/// <summary>
	/// Rubies are ignored here. ITEM creates an artifact of at least level 1 and collects it with
	/// force; a bad name is only logged.
	/// </summary>
	public void ApplyBonus(BonusResponse bonus)
	{
		switch (bonus.rewardType)
		{
		// Rubies need no change here.
		case RewardType.RUBIES:
			break;
		case RewardType.STARS:
			AssignBoughtStars(bonus.amount);
			Session.SoftSave();
			return;
		case RewardType.GOLD:
			AddGold(bonus.amount);
			Session.SoftSave();
			return;
		case RewardType.ITEM:
			try
			{
				// Enum.Parse throws on an unknown name, which the catch below logs.
				ArtifactKind artifactKind = (ArtifactKind)Enum.Parse(typeof(ArtifactKind), bonus.name);
				Artifact artifact = CreateArtifact(artifactKind, Math.Max(1, bonus.amount));
				CollectArtifact(artifact, ArtifactCollectType.GotAsGift, true);
				Session.SoftSave();
				return;
			}
			catch (Exception exception)
			{
				Debug.LogError("Wrong artifact name in bonus:" + bonus.name + " exception:" + exception);
			}
			break;
		default:
			// An unknown reward type throws ArgumentOutOfRangeException.
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Opens the difficulty selector or loads the next unlocked level found by
	/// DetectNextUnlockedLevel.
	/// </summary>
	public bool LoadUpgradeScreenOrNextLevel()
	{
		return GuiBase.ShowDifficultySelectorOrLoadLevel(DetectNextUnlockedLevel(), true);
	}

	/// <summary>
	/// Only in campaign games, and only when at least one completed or default-unlocked level
	/// allows the upgrade screen.
	/// </summary>
	public bool CanShowUpgradeScreen()
	{
		if (Session.GameType != GameType.Campaign)
		{
			return false;
		}
		foreach (LevelConfig level in CampaignSetup.Campaigns[CurrentCampaign].Levels)
		{
			if ((IsLevelCompleted(level.GetLevelName()) || level.UnlockedByDefault) && !level.DontShowUpgradeScreen)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the last level in campaign order that is unlocked but not completed, not the first
	/// one.
	/// </summary>
	public LevelConfig DetectNextUnlockedLevel()
	{
		LevelConfig levelConfig = null;
		foreach (LevelConfig level in CampaignSetup.Campaigns[CurrentCampaign].Levels)
		{
			if (IsLevelUnlocked(level.GetLevelName()) && !IsLevelCompleted(level.GetLevelName()))
			{
				levelConfig = level;
			}
		}
		return levelConfig;
	}

	/// <summary>
	/// Returns the last completed level in campaign order, or null when none.
	/// </summary>
	public LevelConfig DetectLastCompletedLevel()
	{
		LevelConfig levelConfig = null;
		foreach (LevelConfig level in CampaignSetup.Campaigns[CurrentCampaign].Levels)
		{
			if (IsLevelCompleted(level.GetLevelName()))
			{
				levelConfig = level;
			}
		}
		return levelConfig;
	}

	/// <summary>
	/// Before a campaign is picked, gold is kept in BonusGold; ApplyGoldBonus later moves it into
	/// the current campaign.
	/// </summary>
	public void AddBonusGold(int amount)
	{
		if (CampaignSelected)
		{
			AddGold(amount);
		}
		else
		{
			BonusGold = BonusGold + amount;
		}
	}

	/// <summary>
	/// Needs a gold entry for the current campaign; returns true when bonus gold was moved.
	/// </summary>
	public bool ApplyGoldBonus()
	{
		if (BonusGold > 0)
		{
			Gold[CurrentCampaign] = Gold[CurrentCampaign] + BonusGold;
			Debug.Log(string.Concat(new object[]
			                        {
			                        	"Adding bonus gold ", BonusGold, " to ", CurrentCampaign, " Total = ",
			                        	Gold[CurrentCampaign]
			                        }));
			BonusGold = 0;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Neutral artifacts always fit; others must match the race of the current campaign's initial
	/// human player, not the Race field.
	/// </summary>
	public bool IsArtifactsFitsRace(Artifact art)
	{
		return art.Config.Race == Race.Neutral || art.Config.Race == CampaignSetup.Campaigns[CurrentCampaign].InitialHumanPlayer.Race;
	}

	/// <summary>
	/// Clears level and campaign records, the hero's data, spells and monsters, the race's
	/// artifacts and buildings, then builds the campaign again from its initial setup.
	/// </summary>
	public void ResetCampaign(Campaign campaign)
	{
		// Throws when the campaign has no config.
		CampaignConfig value = CampaignSetup.Campaigns[campaign];
		foreach (LevelConfig level in value.Levels)
		{
			CompletedLevels.Remove(level.GetLevelName());
			CompletedLevelsByDifficulty.Remove(level.GetLevelName());
			UnlockedLevels.Remove(level.GetLevelName());
			WinGoldByLevel.Remove(level.GetLevelName());
		}
		Gold.Remove(campaign);
		CompletedCampaigns.Remove(campaign);
		EndlessUnlocked.Remove(campaign);
		CompletedEndlessCount.Remove(campaign);
		FinalScreenShowed.Remove(campaign);
		StarsBought.Remove(campaign);
		ConsumedRubies.Remove(campaign);
		// Throws when the group has no progress record.
		SessionProgress progress = SessionProgress[value.CampaignGroup];
		progress.HeroLevel.Remove(value.InitialHumanPlayer.HeroMonster);
		progress.SkillPoints.Remove(value.InitialHumanPlayer.HeroMonster);
		progress.Experience.Remove(value.InitialHumanPlayer.HeroMonster);
		progress.HeroSkillLevel.Remove(value.InitialHumanPlayer.HeroMonster);
		progress.EquippedArtifacts.Remove(value.InitialHumanPlayer.HeroMonster);
		progress.SkillsForUpgrade.Remove(value.InitialHumanPlayer.HeroMonster);
		// int.MaxValue as the tier limit takes every tier's spells for the race.
		foreach (SpellKind spell in TiersSetup.GetSpells(value.InitialHumanPlayer.Race, int.MaxValue))
		{
			progress.HeroSpellLevel.Remove(spell);
		}
		foreach (MonsterKind monster in TiersSetup.GetMonsters(value.InitialHumanPlayer.Race, int.MaxValue))
		{
			progress.MonsterLevel.Remove(monster);
		}
		// The entries are copied first so artifacts can be removed during the loop.
		List<KeyValuePair<int, Artifact>> list = new List<KeyValuePair<int, Artifact>>(progress.Artifacts);
		foreach (KeyValuePair<int, Artifact> keyValuePair in list)
		{
			if (keyValuePair.Value.Config.Race == value.InitialHumanPlayer.Race)
			{
				progress.Artifacts.Remove(keyValuePair.Key);
			}
		}
		foreach (BuildingKind key in Enum.GetValues(typeof(BuildingKind)))
		{
			if (key != BuildingKind.None &&
			    BuildingsSetup.GetBuildingConfig(key).UnitConfig.Race == value.InitialHumanPlayer.Race)
			{
				progress.BuildingLevel.Remove(key);
			}
		}
		// Sets the campaign up again, merges its initial progress and repairs the data.
		SetupForCampaign(campaign);
		Merge(CampaignSetup.Campaigns[campaign].InitialHumanPlayer);
		Validate();
		Debug.Log("camoaign Progress Reset: " + campaign);
	}

	/// <summary>
	/// Reads "date;device;..." as written by GetPackedNiceDescription. Split always returns at
	/// least one element, so DateTime is taken from the first field.
	/// </summary>
	public static SaveNiceDescription GetDescriptionFromText(string descr)
	{
		SaveNiceDescription saveNiceDescription = new SaveNiceDescription();
		string[] fields = descr.Split(new[]
		                             {
		                             	';'
		                             });
		if ((fields.Length) > 0)
		{
			saveNiceDescription.DateTime = fields[0];
		}
		else
		{
			saveNiceDescription.DateTime = descr.Substring(0, 17);
		}
		if ((fields.Length) > 1)
		{
			saveNiceDescription.Device = fields[1];
		}
		return saveNiceDescription;
	}

	/// <summary>
	/// True when any owned artifact has this kind, at any level.
	/// </summary>
	public bool HasArtifact(ArtifactKind artifactKind)
	{
		foreach (var pair in Artifacts)
		{
			if (pair.Value.ArtifactKind == artifactKind)
			{
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Luck, Wisdom and UpgradeChance show the absolute difference times 100. Other skills show the
	/// relative change, for example 10 to 12 gives 20.
	/// </summary>
	public int GetSkillVisualUpgradePercent(SkillKind skillKind)
	{
		float skillValueFromHeroCurrent = GetSkillValueFromHero(skillKind, 0);
		float skillValueFromHeroUpgrade = GetSkillValueFromHero(skillKind, 1);
		switch (skillKind)
		{
		case SkillKind.Luck:
		case SkillKind.Wisdom:
		case SkillKind.UpgradeChance:
			return Mathf.RoundToInt((skillValueFromHeroUpgrade - skillValueFromHeroCurrent)*100);
		default:
			return Mathf.RoundToInt((skillValueFromHeroUpgrade - skillValueFromHeroCurrent)*100/skillValueFromHeroCurrent);
		}
	}

	/// <summary>
	/// Indexes directly, so the current campaign needs a ConsumedRubies entry first.
	/// </summary>
	public void OnRubiesConsumed(int value)
	{
		ConsumedRubies[CurrentCampaign] += value;
	}

	/// <summary>
	/// Extra monster levels from rubies spent and from wins on the current level are added
	/// together.
	/// </summary>
	public int GetMonsterAddLevel()
	{
		int fromRubies = DifficultyLevelsSetup.GetAddMonsterLevelBySpentRubies(CurrentConsumedRubies);
		int winCount = GetWinCount(Session.CurrentLevel);
		int fromWins = DifficultyLevelsSetup.GetAddMonsterLevelByEveryWin(winCount);
		return fromRubies + fromWins;
	}

	/// <summary>
	/// Sums wins over all difficulties; for example, {Easy: 2, Hard: 1} gives 3.
	/// </summary>
	private int GetWinCount(LevelConfig level)
	{
		int count = 0;
		Dictionary<DifficultyLevel, pint> winsByDifficulty;
		if (CompletedLevelsByDifficulty.TryGetValue(level.GetLevelName(), out winsByDifficulty))
		{
			foreach (var pair in winsByDifficulty)
			{
				count += pair.Value;
			}
		}
		return count;
	}

	/// <summary>
	/// Sums this skill's bonuses from working artifacts at each artifact's level.
	/// </summary>
	public float GetSkillModifierFromArtifacts(SkillKind skill)
	{
		float modifier = 0f;
		foreach (Artifact artifact in GetWorkingArtifacts())
		{
			Dictionary<SkillKind, lfloat> addSkills = artifact.Config.AddSkills;
			lfloat addSkill;
			if (addSkills != null && addSkills.TryGetValue(skill, out addSkill))
			{
				modifier += addSkill.GetValue((int) artifact.Level, null);
			}
		}
		return modifier;
	}

	/// <summary>
	/// Offer ids from 11 up are refused. The mask list is padded with zeros to
	/// OfferSetup.OfferMaskCount so that index id/32 exists.
	/// </summary>
	private bool CheckOffer(OfferEvent offerEvent, OfferId id)
	{
		if ((int)id >= 11)
		{
			Debug.LogError("Offer id is too big " + id);
			return false;
		}
		if (!ShowedOffers.ContainsKey(offerEvent))
		{
			// The capacity is set to the mask count, then the loop below fills it with zeros.
			ShowedOffers.Add(offerEvent, new List<int>(OfferSetup.OfferMaskCount));
		}
		List<int> list = ShowedOffers[offerEvent];
		while (list.Count < OfferSetup.OfferMaskCount)
		{
			list.Add(0);
		}
		return true;
	}

	public bool ShowedOffer(OfferEvent offerEvent, OfferId id)
	{
		if (!CheckOffer(offerEvent, id))
		{
			return false;
		}
		int offerIndex = (int) id;
		// Each id is one bit: word id/32, bit id%32. For example, id 5 is bit 5 of word 0.
		return (ShowedOffers[offerEvent][offerIndex / 32] & 1 << offerIndex % 32) != 0;
	}

	public void CancelShowOffer(OfferEvent offerEvent, OfferId id)
	{
		if (!CheckOffer(offerEvent, id))
		{
			return;
		}
		int offerIndex = (int) id;
		// Clears the id's bit; for example, id 3 ANDs the mask with the complement of 8.
		ShowedOffers[offerEvent][offerIndex / 32] &= ~(1 << (offerIndex % 32 & 31));
	}

	public void SetOfferShown(OfferEvent offerEvent, OfferId id)
	{
		if (!CheckOffer(offerEvent, id))
		{
			return;
		}
		int offerIndex = (int) id;
		// Sets the id's bit; for example, id 3 ORs the mask with 8.
		ShowedOffers[offerEvent][offerIndex / 32] |= 1 << (offerIndex % 32 & 31);
	}

	/// <summary>
	/// Starts from hero values for the campaign's skills, then adds working artifact bonuses.
	/// </summary>
	public Dictionary<SkillKind, float> GetActualSkillValues()
	{
		Dictionary<SkillKind, float> skillValues = new Dictionary<SkillKind, float>();
		foreach (KeyValuePair<SkillKind, SkillConfig> kv in SkillsSetup.GetSkillsForCampaign(CurrentCampaign))
		{
			skillValues.Add(kv.Key, this.GetSkillValueFromHero(kv.Key, 0));
		}
		foreach (Artifact artifact in GetWorkingArtifacts())
		{
			Dictionary<SkillKind, lfloat> addSkills = artifact.Config.AddSkills;
			if (addSkills != null)
			{
				foreach (KeyValuePair<SkillKind, lfloat> keyValuePair in addSkills)
				{
					// Artifact bonuses for skills the campaign lacks are ignored.
					if (skillValues.ContainsKey(keyValuePair.Key))
					{
						skillValues[keyValuePair.Key] += keyValuePair.Value.GetValue((int) artifact.Level, null);
					}
				}
			}
		}
		return skillValues;
	}

	/// <summary>
	/// The hero's config is rebuilt at level 1 with the current skill values applied.
	/// </summary>
	public MonsterLevelConfig GetHeroConfigRaw()
	{
		// The config is cloned so that changing skill values does not change the shared monster
		// setup.
		MonsterConfig monsterConfig = MonstersSetup.GetMonsterConfig(HeroMonster).Clone();
		foreach (KeyValuePair<SkillKind, float> keyValuePair in actualSkillValues)
		{
			switch (keyValuePair.Key)
			{
			case SkillKind.MaxHp:
				monsterConfig.UnitConfig.MaxHP = keyValuePair.Value;
				break;
			case SkillKind.AutoHealSpeed:
				monsterConfig.UnitConfig.AutoHealSpeed = keyValuePair.Value;
				break;
			case SkillKind.EnergyRegenSpeed:
				monsterConfig.UnitConfig.EnergyRegenSpeed = keyValuePair.Value;
				break;
			case SkillKind.MaxEnergy:
			// Both skills write MaxEnergy, so the one met later in the dictionary sets the final
			// value.
			case SkillKind.MaxBullets:
				monsterConfig.UnitConfig.MaxEnergy = keyValuePair.Value;
				break;
			case SkillKind.Armor:
				monsterConfig.UnitConfig.Armor = keyValuePair.Value;
				break;
			case SkillKind.Speed:
				monsterConfig.UnitConfig.Speed = keyValuePair.Value;
				break;
			case SkillKind.Vision:
				monsterConfig.UnitConfig.VisionRange = keyValuePair.Value;
				break;
			}
		}
		// Returns the level-1 form of the cloned config.
		return monsterConfig.MakeLevel(1);
	}

	/// <summary>
	/// Replaces the cache with freshly computed values.
	/// </summary>
	public void RecalculateSkills()
	{
		actualSkillValues = GetActualSkillValues();
	}

	/// <summary>
	/// Recalculates, then pushes the values to the player object when one is attached.
	/// </summary>
	public void ApplySkills()
	{
		RecalculateSkills();
		if (player != null)
		{
			player.ApplySkillsNoCalculate();
		}
	}

	/// <summary>
	/// A copy of the values is filtered by race; an empty collection gives an empty list and a log
	/// line.
	/// </summary>
	public List<Artifact> GetArtifactList()
	{
		List<Artifact> list = new List<Artifact>();
		if (Artifacts != null && Artifacts.Count > 0)
		{
			foreach (Artifact artifact in new List<Artifact>(Artifacts.Values))
			{
				if (IsArtifactsFitsRace(artifact))
				{
					list.Add(artifact);
				}
			}
		}
		else
		{
			Debug.Log("No artifacts foudn for player!");
		}
		return list;
	}

	/// <summary>
	/// Swaps are allowed only between compatible slots: the same slot type, the backpack and the
	/// artifact's working slot, or a move into an empty slot of one of those.
	/// </summary>
	public bool SwitchArtifactSlots(ArtifactItemSlot firstSlot, ArtifactItemSlot secondSlot)
	{
		ArtifactSlot firstArtifactSlot = firstSlot.artifactSlot;
		int firstSlotPos = firstSlot.artifactSlotPos;
		ArtifactSlot secondArtifactSlot = secondSlot.artifactSlot;
		int secondSlotPos = secondSlot.artifactSlotPos;
		// Both artifacts are read before anything moves, so a failed swap can put them back.
		Artifact artifactInSecondSlot = GetArtifactInSlot(secondArtifactSlot, secondSlotPos);
		Artifact artifactInFirstSlot = GetArtifactInSlot(firstArtifactSlot, firstSlotPos);
		bool swapped = false;
		if (firstArtifactSlot == secondArtifactSlot
		    || artifactInFirstSlot != null && firstArtifactSlot == ArtifactSlot.None && secondArtifactSlot == artifactInFirstSlot.GetWorkingSlot()
		    || artifactInSecondSlot != null && secondArtifactSlot == ArtifactSlot.None && firstArtifactSlot == artifactInSecondSlot.GetWorkingSlot()
		    || artifactInFirstSlot != null && artifactInSecondSlot == null && secondArtifactSlot == ArtifactSlot.None
		    || artifactInSecondSlot != null && artifactInFirstSlot == null && firstArtifactSlot == ArtifactSlot.None
		    || artifactInFirstSlot != null && artifactInSecondSlot == null && secondArtifactSlot == artifactInFirstSlot.GetWorkingSlot()
		    || artifactInSecondSlot != null && artifactInFirstSlot == null && firstArtifactSlot == artifactInSecondSlot.GetWorkingSlot())
		{
			// Both positions are cleared before either move, so neither move finds its target
			// taken by the other artifact.
			if (artifactInSecondSlot != null)
			{
				ClearPositionForArtifact(artifactInSecondSlot, false);
			}
			if (artifactInFirstSlot != null)
			{
				ClearPositionForArtifact(artifactInFirstSlot, false);
			}
			
			// The first move skips the UI refresh and save; the second move does both.
			if (MoveArtifactToSlotPos(artifactInFirstSlot, secondArtifactSlot, secondSlotPos, false, false))
			{
				if (artifactInSecondSlot != null)
				{
					// The second artifact goes to the first artifact's old position.
					if (MoveArtifactToSlotPos(artifactInSecondSlot, firstArtifactSlot, firstSlotPos, false))
					{
						Debug.Log("Exchange was succesfullll!");
						swapped = true;
					}
					else
					{
						Debug.LogWarning("Exchange was unsuccesfullll #1!");
						// If that position fails, any position in the first slot type is tried
						// with force.
						if (MoveArtifactToSlot(artifactInSecondSlot, firstArtifactSlot, true))
						{
							Debug.Log ("Exchange was succesfullll!");
							swapped = true;
						} else {
							Debug.LogWarning("Exchange was unsuccesfullll #2!");
						}
					}
				}
				else
				{
					Debug.Log("Exchange was succesfullll4!");
					swapped = true;
				}
			}
			else
			{
				Debug.LogWarning("Exchange was unsuccesfullll #3");
			}
			
			// If the swap fails, the artifacts are written back directly to their starting
			// positions without further checks.
			if (!swapped)
			{
				SetArtifactAtSlot(firstArtifactSlot, firstSlotPos, artifactInFirstSlot);
				SetArtifactAtSlot(secondArtifactSlot, secondSlotPos, artifactInSecondSlot);
				Debug.LogWarning("Nichego ne poluchilosj, vernuli arti na svoi mesta!");
			}
		}
		else
		{
			Debug.Log("Slots not match:" + firstArtifactSlot + secondArtifactSlot);
		}
		return swapped;
	}

	/// <summary>
	/// Resets each working artifact's durability check time at game start, so time before the game
	/// does not wear them.
	/// </summary>
	public void OnGameStart()
	{
		foreach (Artifact artifact in GetWorkingArtifacts())
		{
			artifact.DurabilityChecked();
		}
	}
}
