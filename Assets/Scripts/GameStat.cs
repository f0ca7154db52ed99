/*
 * Defines the analytics events that the collector queues, and the batch it sends them in. Each
 * event derives from GameStat, whose constructors record session context when the object is built:
 * partner, local date, real and scaled clocks, current level and campaign gold. These values
 * therefore describe the moment of the call, not the moment of sending. Subclasses add their own
 * public fields and name the event through evnt, either by using the string base constructor or by
 * assigning evnt after base(0). GameUpdate copies a queued list into an array alongside a client
 * id, and every type here reports GlobalSetup.StatisticsPath as its url.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Event names passed to the base constructor become the evnt field that reporters key on.
/// </summary>
public class GameStart : GameStat
{
	public string deviceId;

	public GameStart() : base("game_loading")
	{
		// The id is read once, when the event is constructed, so changing GlobalSetup.DeviceID
		// later does not alter events that are already queued.
		deviceId = GlobalSetup.DeviceID;
	}
}

public class NetworkEvent : GameStat
{
    public string type;
    public string details;

    /// <summary>
    /// The collector passes its eventType argument in as type, so the category and its details
    /// travel as two separate strings under the single event name "network".
    /// </summary>
    public NetworkEvent(string type, string details) : base("network")
    {
        this.type = type;
        this.details = details;
    }
}

/// <summary>
/// Every argument is stored as given, so large response text or headers go straight into the
/// payload.
/// </summary>
public class SignatureWrong : GameStat
{
	public string outsig;
	public string requestUrl;
	public string text;
	public string byteArrayToHexString;
	public string responseHeader;

	public SignatureWrong(string outsig, string requestUrl, string text,
						  string byteArrayToHexString, string responseHeader) : base("signature_wrong")
	{
		this.outsig = outsig;
		this.requestUrl = requestUrl;
		this.text = text;
		this.byteArrayToHexString = byteArrayToHexString;
		this.responseHeader = responseHeader;
	}
}

public class GameStolen : GameStat
{
  public string domain;
  /// <summary>
  /// The domain is stored unchanged; no checks or trimming are done here.
  /// </summary>
  public GameStolen(string domain) : base("game_stolen")
  {
    this.domain = domain;
  }
}

public class SaveInfo : GameStat
{
	public string localHash;
	public string lastKnownServerHash;
	public string serverHash;
	public string description;
	public string type;

	public SaveInfo(string localHash, string lastKnownServerHash, string serverHash, string description, string type) : base("save_info")
	{
		this.localHash = localHash;
		this.lastKnownServerHash = lastKnownServerHash;
		this.serverHash = serverHash;
		this.description = description;
		this.type = type;
	}

	/// <summary>
	/// base.ToString() is the default object ToString, so the output starts with the type name.
	/// </summary>
	public override string ToString()
	{
		// string.Format writes null arguments as empty text. For example, with localHash "a1" and
		// every other field null, the output begins "SaveInfo, LocalHash: a1, LastKnownServerHash:
		// , ServerHash: ".
		return string.Format("{0}, LocalHash: {1}, LastKnownServerHash: {2}, ServerHash: {3}, Description: {4}, Type: {5}", base.ToString(), localHash, lastKnownServerHash, serverHash, description, type);
	}

}

public class ArtifactSell : GameStat
{
    public string art;
    public int level;
    public ArtifactSell(ArtifactKind artifactKind, int level) : base("artifact_sell")
    {
        // Calling ToString on an enum gives the member name for defined values, so art holds text
        // such as the kind's name rather than its number.
        art = artifactKind.ToString();
        this.level = level;
    }
}

public class ArtifactFailedUpgrade : GameStat
{
    public string art;
    public int artlevel;
    public ArtifactFailedUpgrade(ArtifactKind artifactKind, int artlevel)
        : base("artifact_failed")
    {
        art = artifactKind.ToString();
        this.artlevel = artlevel;
    }
}

public class ArtifactUpgrade : GameStat
{
    public string art;
    public int artlevel;
    public ArtifactUpgrade(ArtifactKind artifactKind, int artlevel)
        : base("artifact_upgrade")
    {
        art = artifactKind.ToString();
        this.artlevel = artlevel;
    }
}

public class TransactionReport : GameStat
{
    public string wealthType;
    public int delta;
    public int balance;
    public string txDesc;

    /// <summary>
    /// txDesc is free text; the collector fills it with the name of a TransactionType. delta is the
    /// signed change and balance is the amount after it, both exactly as the caller passes them.
    /// </summary>
    public TransactionReport(WealthType wType, int delta, int balance, string txDesc)
        : base("transaction")
    {
        wealthType = wType.ToString();
        this.delta = delta;
        this.balance = balance;
        this.txDesc = txDesc;
    }
}

public class HackingAttempt : GameStat
{
    public string hackedElement;
    public HackingAttempt(string hackedElement) : base("hacking_attempt")
    {
        this.hackedElement = hackedElement;
    }
}

public class BuildingUpgrade : GameStat
{
    public BuildingKind building;
    public int newBuildingLevel;

    public BuildingUpgrade(BuildingKind buildingKind, int newBuildingLevel) : base("building_upgrade")
    {
        // The enum value is kept as it is, unlike the artifact and level events, which turn enums
        // into text before storing them.
        building = buildingKind;
        this.newBuildingLevel = newBuildingLevel;
    }
}

public class SpellUpgrade : GameStat
{
    public SpellKind spellKind;
    public int newSpellLevel;

    public SpellUpgrade(SpellKind spellKind, int newSpellLevel)
        : base("spell_upgrade")
    {
        // As with BuildingUpgrade and MonsterUpgrade, the level stored is the new one after the
        // upgrade, as supplied by the caller.
        this.spellKind = spellKind;
        this.newSpellLevel = newSpellLevel;
    }
}

public class MonsterUpgrade : GameStat
{
    public MonsterKind kind;
    public int newMonsterLevel;

    public MonsterUpgrade(MonsterKind kind, int newMonsterLevel)
        : base("monster_upgrade")
    {
        this.kind = kind;
        this.newMonsterLevel = newMonsterLevel;
    }
}

/// <summary>
/// Built through the numeric constructor, so evnt is set here rather than by the base class. id and
/// deviceId both hold GlobalSetup.DeviceID.
/// </summary>
public class GameInit : GameStat
{
    public string token;
    public string localSaveHash;
    public string remoteSaveHash;
	public int diamonds;

    public string id;
    public string uid;
    public string processor;
    public string device;
    public string gpu;
    public string language;
    public string platform;
	public string version;
	public string deviceId;
	public bool wwwFallback;

	public GameInit(string token, string localSaveHash, string remoteSaveHash, int diamonds, string language, string platform) : base(0)
    {
        evnt = "game_start";
        id = GlobalSetup.DeviceID;
        // uid stays null without an integration service, and the Umeng converter then leaves it
        // out.
        if (Session.IntegrationServiceExists())
        {
            uid = Session.IntegrationService.GetClientSystemUid();
        }
        // Hardware details come from Unity's SystemInfo when the event is built.
        processor = SystemInfo.processorType;
        device = SystemInfo.deviceName;
        gpu = SystemInfo.graphicsDeviceName;
        this.language = language;
        this.platform = platform;
		deviceId = GlobalSetup.DeviceID;
		// This records the current state of the global HTTP fallback flag at authorization time.
		wwwFallback = HTTP.Request.wwwGlobalFallback;

        this.token = token;
        this.localSaveHash = localSaveHash;
        this.remoteSaveHash = remoteSaveHash;
		this.diamonds = diamonds;
		// version is read from GlobalSetup when the event is built, so an event queued before a
		// version change keeps the older value.
		version = GlobalSetup.GameVersion;
    }
}

/// <summary>
/// Only the token and evnt are assigned. The other public fields keep their defaults: null strings,
/// which the converter skips, and diamonds 0.
/// </summary>
public class GameQuit : GameStat
{
    public string token;
    public string localSaveHash;
    public string remoteSaveHash;
	public int diamonds;

    public string id;
    public string processor;
    public string device;
    public string gpu;

    public GameQuit(string token) : base(0)
    {
        evnt = "game_quit";
        this.token = token;
    }
}

public class HeroLevelUp : GameStat
{
    public SkillKind skillSelected;
    public int skillLevel;
    public int newHeroLevel;

    /// <summary>
    /// The evnt here is "levelup", which is kept separate from the "hero_levelup" used by
    /// HeroLevelReceived. The two events are told apart by name only.
    /// </summary>
    public HeroLevelUp(SkillKind skill, int level, int heroLevel) : base("levelup")
    {
        skillSelected = skill;
        skillLevel = level;
        newHeroLevel = heroLevel;
    }
}

public class HeroLevelReceived : GameStat
{
    public int newHeroLevel;

    public HeroLevelReceived(int heroLevel) : base("hero_levelup")
    {
        newHeroLevel = heroLevel;
    }
}

public class ErrorEvent : GameStat
{
    public string errorType;
    public string logString;
    public string stackTrace;

    /// <summary>
    /// The collector passes a LogType name as errorType. The stack trace is stored whole, with no
    /// truncation.
    /// </summary>
    public ErrorEvent(string errorType, string logString, string stackTrace) : base("error")
    {
        this.errorType = errorType;
        this.logString = logString;
        this.stackTrace = stackTrace;
    }
}

public class SupportEvent : GameStat
{
    public string message;

    public SupportEvent(string message) : base("support")
    {
        this.message = message;
    }
}

public class GenericEvent : GameStat
{
    public GenericEvent(string s) : base(0)
    {
        // The caller's string becomes the event name itself, so each distinct message shows up as
        // its own event type. The only other fields are the base context fields.
        evnt = s;
    }
}

/// <summary>
/// Only clientid and a snapshot of the stats go into the batch. The id, processor and device
/// arguments are accepted but not stored.
/// </summary>
public class GameUpdate
{
    public string clientid;

    public GameStat[] stats;

    public GameUpdate(List<GameStat> requests, string id, string processor, string device, string clientid)
    {
        this.clientid = clientid;
        // An empty list gives an empty array. The collector's flush methods return before building
        // a batch when the queue is empty.
        stats = requests.ToArray();
    }
}

/// <summary>
/// Base for all events. Each instance captures the partner, wall-clock date, timers, level and gold
/// at the moment it is built.
/// </summary>
public class GameStat : Request
{
    public int gold;
    public string evnt;

    public string levelName;
    public int levelIndex;
    /// <summary>
    /// time is in seconds since the app launched.
    /// </summary>
    public float time;
    public string date;
	public float sceneTime;

    /// <summary>
    /// partner stays null unless both the integration service and the payment service exist.
    /// </summary>
    public string partner;

    /// <summary>
    /// The int argument is ignored. It only picks this overload, so subclasses must set evnt
    /// themselves.
    /// </summary>
    public GameStat(int dummy)
    {
        if (Session.IntegrationServiceExists() && Session.PaymentServiceExists())
        {
            partner = Session.IntegrationService.PaymentService.GetPartnerName();
        }

        // Uses local time with a 12-hour clock and day-first format, for example "05/03/2024 1:07
        // PM".
        date = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");

		// realtimeSinceStartup counts from app launch; Time.time counts scaled game time.
		time = Time.realtimeSinceStartup;
		sceneTime = Time.time;

        if (Session.CurrentLevel != null)
        {
            levelName = Session.GetCurrentLevelName();
            levelIndex = Session.GetCurrentLevelIndex();
        }

        // gold stays 0 outside a campaign.
        if (Session.Save != null && Session.Save.CurrentCampaign != Campaign.None)
        {
            gold = Session.Save.CurrentGold;
        }
    }

    /// <summary>
    /// This constructor captures the same context as the int overload, just in a different order,
    /// and also sets evnt. A change to one constructor's captures has to be repeated in the other,
    /// or events will differ depending on which constructor they use.
    /// </summary>
    public GameStat(string evnt)
    {
        if (Session.IntegrationServiceExists() && Session.PaymentServiceExists())
        {
            partner = Session.IntegrationService.PaymentService.GetPartnerName();
        }

        date = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");

        if (Session.Save != null && Session.Save.CurrentCampaign != Campaign.None)
        {
            gold = Session.Save.CurrentGold;
        }

        this.evnt = evnt;

        if (Session.CurrentLevel != null)
        {
            levelName = Session.GetCurrentLevelName();
            levelIndex = Session.GetCurrentLevelIndex();
        }

		time = Time.realtimeSinceStartup;
		sceneTime = Time.time;
    }

    public override string url
    {
        // Subclasses inherit this destination; PanelOpened overrides it but returns the same path.
        get { return GlobalSetup.StatisticsPath; }
    }
}

class LevelFinish : GameStat
{
    public string finishState;
    public string difficulty;
    /// <summary>
    /// timeSpent is the duration supplied by the caller. It is separate from the base time field,
    /// which counts from app launch; for example, a 90-second match finishing 600 seconds after
    /// launch gives timeSpent 90 and time about 600.
    /// </summary>
    public float timeSpent;

    public LevelFinish(DifficultyLevel difficultyLevel, FinishState isWinner, float timespent)
        : base("level_finish")
    {
        difficulty = difficultyLevel.ToString();
        finishState = isWinner.ToString();
        timeSpent = timespent;
    }
}

public class Research : GameStat 
{
    public string whatResearched;
    public string player;

    public Research(string whatResearched, Player player) : base("research")
    {
        this.whatResearched = whatResearched;
        // The player is stored in its text form so it serializes as a name.
        this.player = player.ToString();
    }
}

public class BuildingBuilt : GameStat
{
    public string building;
    public int level;
    public float x;
    public string player;

    /// <summary>
    /// x is the float position given by the caller. building is text, converted from the kind's
    /// enum name by the collector.
    /// </summary>
    public BuildingBuilt(string building, int level, float x, Player player) : base("building_built")
    {
        this.building = building;
        this.level = level;
        this.x = x;
        this.player = player.ToString();
    }
}

public class SpellCast : GameStat
{
    public string spellName;
    public string player;

    /// <summary>
    /// The collector skips several spell kinds before this event is ever created, so not every cast
    /// produces a SpellCast.
    /// </summary>
    public SpellCast(string spellName, Player player) : base("spell_cast")
    {
        this.spellName = spellName;
        this.player = player.ToString();
    }
}

public class UnitBuiltStat : GameStat
{
    public string unitName;
    public string player;

    public UnitBuiltStat(string unitName, Player player) : base("unit_build")
    {
        this.unitName = unitName;
        this.player = player.ToString();
    }
}

public class PanelOpened : GameStat
{
    public string panel;

    public PanelOpened(string panel) : base(0)
    {
        evnt = "panel_opened";
        this.panel = panel;
    }

    public override string url
    {
        // This returns the same path as the base property, so the override has no effect on where
        // the event is reported.
        get { return GlobalSetup.StatisticsPath; }
    }
}

public class MainMenuLoading : GameStat
{
    /// <summary>
    /// Adds no fields of its own. evnt "loading" is separate from GameStart's "game_loading".
    /// </summary>
    public MainMenuLoading() : base("loading")
    {
        
    }
}
