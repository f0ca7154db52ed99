/*
 * Holds process-wide settings as static members: fixed identifiers and version numbers, server
 * locations, feature and protection flags, language, campaign and race sets, and values derived
 * from a ProjectConfig. ProjectConfig starts out null and, once it holds a config, is never
 * replaced. It is set either by SetProjectConfig or by CheckProjectSettings loading it from
 * Resources, and that first assignment also fills DeviceID, DeviceIdHash and iv and calls
 * BuildSetup.Init. Until then, BuildVersion, GameVersion, AssetBundleVersion and IsLanguageAllowed
 * fall back to 0, an empty string or false.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;


public static class GlobalSetup
{
    /// <summary>
    /// As a const, its value is copied into every use at compile time rather than read at runtime.
    /// </summary>
    internal const string GameType = "Steam Defense";

    internal const int CurrentSaveFormatVersion = 23;

    internal static string LobbyVersion = "1";

    internal static readonly string MasterServerAddress = "master.game.example";
   
    /// <summary>
    /// Static initializers run in textual order, so LobbyVersion must stay declared above this
    /// line; declared below it, LobbyVersion would still be null here and the concatenation would
    /// leave the version out.
    /// </summary>
    internal static string LobbyServerAddress = "http://lobby.game.example/adlobby" + LobbyVersion + "/rest/";
    public static readonly string LobbyServersUrl = "http://dir.game.example/lobby" + LobbyVersion + ".json";

    public static bool StatisticEnabled = true;

    internal static int NetworkProtocolVersion = 14;

    internal static bool ShowLog = false;

    internal static bool Developer = false;

    /// <summary>
    /// Null until SetProjectConfigRaw first stores a config; DeviceIdHash and iv are derived from
    /// it at that point.
    /// </summary>
    internal static string DeviceID;
    internal static bool AllowAutoBuildUnits = true;
    internal static bool AllowAutoResearchUnits = true;

    internal static bool CheckMemoryHacking = true;

    internal static byte[] DeviceIdHash;

    /// <summary>
    /// Copies the value of LobbyServerAddress once, during static initialization; later assignments
    /// to LobbyServerAddress do not change this field.
    /// </summary>
    internal static string LobbyServerAddressPayments = LobbyServerAddress;

    internal static bool ForceComix = false;

    internal static bool MultiplayerProgressFromCampaign = false;

    public static bool CheckSpeedHack = true;

    internal static string DeveloperNetwork = "203.0.113.";

    public static float CameraScaleForPhones = 0.8f;
    public static float UnitsScaleForPhones = 1.15f;
    public static float CameraOffsetForPhones = 0.8f;

    internal static bool enableAI = true;
    internal static bool allowFullScreen = false;
    internal static bool allowShortCuts = false;
    internal static bool allowScreenShots = false;

    internal static string StatisticsPath = "http://game.example/stats/stats.php";
    public static string BenchmartPath = "http://game.example/benchmark/benchmark.php";

    /// <summary>
    /// Because this is a delegate field, assigning another Func&lt;byte[]&gt; changes the byte
    /// source for every caller that invokes AiRandom.
    /// </summary>
    internal static System.Func<byte[]> AiRandom = SimpleMobAI.GetAiRandom;

    internal static byte[] iv;

    public static int pintRandom1 = 3373;
    public static int pintRandom2 = 1244667;
    public static int pintRandom3 = 193939;
    public static int pintRandom4 = 158320743;

    public static int WealthKey = 2074121925;

    public static int LevelOfStatistic = 3;
    //for 3 -> full, every click
    //4 -> every 10 secodns
    //5 -> every 100 seconds
    //2 -> only for completed game on every difficulty level (missions and campaigns only, no MP/DM)
    //1 -> only to development server with all names, no logical connection with our db
    //0 -> no statistics to anyone
    //-1 -> no thing at all

    public static Race[] RandomRaces = new Race[] { Race.Human, Race.Nature };
    public static MultiplayerKind[] MultiplayerTypes = new MultiplayerKind[] { MultiplayerKind.Deathmatch };

    public static HashSet<Language> AllowedLaunguages = new HashSet<Language>() {
        Language.English,
        Language.Russian,
        Language.Chinese,
        Language.Latvian,
        Language.Spanish,
    };

    public static List<Language> CheapLanguages = new List<Language>() {
        Language.English,
        Language.Russian,
        Language.Latvian,
        Language.Spanish,
    };

    public static HashSet<Language> AllowedAudioLaunguages = new HashSet<Language>() {
        Language.English,
        Language.Russian,
    };

    public static List<Language> CheapAudioLanguages = new List<Language>() {
        Language.English,
    };


    /// <summary>
    /// Each language maps to the next language to try for audio, and English maps to None;
    /// following the entries from Russian gives English, then None. Japanese and Korean have
    /// entries even though AllowedLaunguages does not contain them.
    /// </summary>
    public static Dictionary<Language, Language> AudioFallback = new Dictionary<Language, Language>() {
        { Language.English,  Language.None },
        { Language.Russian,  Language.English },
        { Language.Latvian,  Language.English },
        { Language.Chinese,  Language.English },
        { Language.Spanish,  Language.English },
        { Language.Japanese, Language.English },
        { Language.Korean,   Language.English },
    };
    

    public static bool CheatsInfo = false;
    public static bool Cheats = false;
    internal static bool NetworkCheats = false;



    internal static bool EncryptSave = true;
    internal static bool EncryptWealth = true;
    internal static bool CheckHash = true;



    internal static HashSet<Campaign> AllowedCampaigns = new HashSet<Campaign>() {
        Campaign.HumanCampaign,
        Campaign.NatureCampaign,
        Campaign.AliensCampaign,
    };

    internal static HashSet<Race> AllowedRaces = new HashSet<Race>() {
        Race.Human,
        Race.Nature
    };

    public static bool MoveWithTouch = true;
    public static bool KeyboardPresent = false;

    /// <summary>
    /// Reassigned on every call to SetProjectConfigRaw, whether or not ProjectConfig was already
    /// set.
    /// </summary>
    public static BuildTargetGroupDaldeRio Platform;

    public static ProjectConfig ProjectConfig { get ;private set; }

    /// <summary>
    /// Logs a warning and returns 0 while ProjectConfig is null, so AssetBundleVersion also reads 0
    /// before configuration.
    /// </summary>
    public static int BuildVersion
    {
        get 
        {
            if (ProjectConfig == null)
            {
                Debug.LogWarning("ProjectConfig = null");
                return 0;
            }
            return ProjectConfig.LastBuildVersion;
        }
    }

    /// <summary>
    /// Joins Version and LastBuildVersion with a dot, e.g. Version "1.4" with LastBuildVersion 57
    /// gives "1.4.57". Unlike BuildVersion, it returns an empty string without logging when
    /// ProjectConfig is null.
    /// </summary>
    internal static string GameVersion
    {
        get
        {
            if (ProjectConfig == null)
            {
                return string.Empty;
            }
            return string.Format("{0}.{1}", ProjectConfig.Version, ProjectConfig.LastBuildVersion);
        }
    }

    internal static int AssetBundleVersion
    {
        get
        {
            return BuildVersion;
        }
    }

    /// <summary>
    /// Loads only when no config is set and SdUtils.AllowResourceLoad() allows it. The Resources
    /// asset named ProjectConfig must load as a Transform that carries a ProjectConfig component;
    /// otherwise the as-cast yields null and GetComponent throws NullReferenceException.
    /// </summary>
    internal static void CheckProjectSettings()
    {
        if (ProjectConfig == null && SdUtils.AllowResourceLoad())
        {
            SetProjectConfigRaw(((Resources.Load("ProjectConfig", typeof(Transform)) as Transform)).GetComponent<ProjectConfig>());
        }
    }

    /// <summary>
    /// Turns on logging and developer mode and enables partner-config features; nothing in this
    /// class turns them back off.
    /// </summary>
    public static void EnableDeveloper()
    {
        ShowLog = true;
        Developer = true;
        PartnerSetup.CurrentPartnerConfig.ProfilesEnabled = true;
        PartnerSetup.CurrentPartnerConfig.KeyOptionsEnabled = true;
        PartnerSetup.CurrentPartnerConfig.FullMultiplayer = true;
        PartnerSetup.CurrentPartnerConfig.MultiplayerDisabled = false;
    }

    /// <summary>
    /// Returns false while ProjectConfig is null. Otherwise the language must be in both
    /// AllowedLaunguages and ProjectConfig.Languages, so Japanese, which AllowedLaunguages lacks,
    /// is rejected whatever the project lists.
    /// </summary>
    public static bool IsLanguageAllowed(Language parsed)
    {
        if (AllowedLaunguages == null)
        {
            Debug.Log("AllowedLaunguages = null");
        }

        if (ProjectConfig == null)
        {
            Debug.Log("ProjectConfig.Languages = null");
            return false;
        }
        return AllowedLaunguages.Contains(parsed) && ProjectConfig.Languages.Contains(parsed);
    }

    /// <summary>
    /// Only the first config is stored, and a later call is ignored. The trailing
    /// CheckProjectSettings call means a null argument still leads to an attempt to load the
    /// Resources copy.
    /// </summary>
    public static void SetProjectConfig(ProjectConfig config)
    {
        if (ProjectConfig == null)
        {
            SetProjectConfigRaw(config);
        }

        CheckProjectSettings();
    }

    /// <summary>
    /// The inner null check keeps ProjectConfig set-once even when this is reached from
    /// CheckProjectSettings. The steps are ordered: DeviceID feeds DeviceIdHash, DeviceIdHash feeds
    /// iv, and BuildSetup.Init runs only after all four fields are assigned.
    /// </summary>
    static void SetProjectConfigRaw(ProjectConfig config)
    {
        if (ProjectConfig == null)
        {
            ProjectConfig = config;
            DeviceID = SystemInfo.deviceUniqueIdentifier;
            DeviceIdHash = Encryption.Hash(DeviceID);
            // A 16-byte array whose tenth byte comes from DeviceIdHash[8], so iv varies between
            // devices and DeviceIdHash must hold at least nine bytes.
            iv = new byte[] {
                100, 221, 56, 37, 249, 255, 60, 199, 57, DeviceIdHash[8], 233, 122, 123, 95, 95, 5
            };

            BuildSetup.Init();
        }
        Platform = GetPlatform();
    }

    /// <summary>
    /// Returns Android whatever platform the code is actually running on.
    /// </summary>
    static BuildTargetGroupDaldeRio GetPlatform()
    {
        return BuildTargetGroupDaldeRio.Android;
    }
}
