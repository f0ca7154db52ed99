/*
 * Static tables of experience and reward tuning, all built by field initializers when the class is
 * first used: level cap, starting skill level, skill requirements for levelling, the
 * experience-per-level value, per-campaign mission rewards and drop limits, and fixed rewards for
 * destroying monsters and buildings. The curve tables are filled through collection initializers,
 * so each new Curve(...) is passed, in the listed order, to the Add method of nfloat or lfloat.
 * Nothing here computes anything: callers look values up by key, and an indexer lookup with a key
 * that has no entry throws KeyNotFoundException.
 */
using System.Collections.Generic;

/// <summary>
/// Every field is public static and not readonly, so any code can reassign a table or edit its
/// contents at runtime, and every caller sees the change.
/// </summary>
public static class ExpSetup {
    public static int MaxHeroLevel = 100;
    /// <summary>
    /// The explicit (pint) cast means pint defines an explicit conversion from int.
    /// </summary>
    public static pint InitialSkillLevel = (pint)0;

    /// <summary>
    /// Only SkillKind.Physical has an entry, so an indexer lookup for any other skill kind throws.
    /// </summary>
    public static Dictionary<SkillKind, nfloat> MandatorySkillsForLevelup = new Dictionary<SkillKind, nfloat>() {
        {
            SkillKind.Physical, new nfloat() {
                new Curve(1, 5, 1),
            }
        },
    };

    /// <summary>
    /// One shared lfloat built with constructor arguments (0, 0, 350), followed by one Curve whose
    /// last argument is -350; how the two combine is defined by lfloat.
    /// </summary>
    public static lfloat ExpForLevel = new lfloat(0, 0, 350) {
        new Curve(0, 0, -350)
    };

    /// <summary>
    /// Holds one Curve per difficulty for DemoCampaign, HumanCampaign and NatureCampaign only, so
    /// an indexer lookup for AliensCampaign throws here even though ExpDropLimitPerMission has it.
    /// DemoCampaign adds a second Insane Curve with arguments (1, 1, 1000, 0), so its lfloat
    /// receives two entries for that difficulty.
    /// </summary>
    public static Dictionary<Campaign, lfloat> ExpRewardForMissionOnce = new Dictionary<Campaign, lfloat>() {
        {
            Campaign.DemoCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 0, 500),
               new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 0, 600),
               new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 0, 700),
               new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 0, 800),
               new Curve(DifficultyLevel.Insane, 1, 1, 1000, 0)
           }
        },
        {
            Campaign.HumanCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 500, 500),
               new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 600, 600),
               new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 700, 700),
               new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 800, 800),
           }
        },
        {
            Campaign.NatureCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 0, 500),
               new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 0, 625),
               new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 0, 750),
               new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 0, 875),
           }
        },
    };

    /// <summary>
    /// All four campaigns carry identical rows with arguments 1, 24 and 2000, and the last argument
    /// rises by 250 per difficulty, from 1000 on Easy to 1750 on Insane. Each campaign gets its own
    /// lfloat, so editing one campaign's rows leaves the others unchanged.
    /// </summary>
    public static Dictionary<Campaign, lfloat> ExpDropLimitPerMission = new Dictionary<Campaign, lfloat>() {
         {
            Campaign.DemoCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, 24, 2000, 1000),
               new Curve(DifficultyLevel.Normal, 1, 24, 2000, 1250),
               new Curve(DifficultyLevel.Hard, 1, 24, 2000, 1500),
               new Curve(DifficultyLevel.Insane, 1, 24, 2000, 1750),
           }
        },
        {
            Campaign.HumanCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, 24, 2000, 1000),
               new Curve(DifficultyLevel.Normal, 1, 24, 2000, 1250),
               new Curve(DifficultyLevel.Hard, 1, 24, 2000, 1500),
               new Curve(DifficultyLevel.Insane, 1, 24, 2000, 1750),
           }
        },
        {
            Campaign.NatureCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, 24, 2000, 1000),
               new Curve(DifficultyLevel.Normal, 1, 24, 2000, 1250),
               new Curve(DifficultyLevel.Hard, 1, 24, 2000, 1500),
               new Curve(DifficultyLevel.Insane, 1, 24, 2000, 1750),
           }
        },

        {
            Campaign.AliensCampaign, new lfloat(0, 0, 0) {
               new Curve(DifficultyLevel.Easy, 1, 24, 2000, 1000),
               new Curve(DifficultyLevel.Normal, 1, 24, 2000, 1250),
               new Curve(DifficultyLevel.Hard, 1, 24, 2000, 1500),
               new Curve(DifficultyLevel.Insane, 1, 24, 2000, 1750),
           }
        },
    };

    /// <summary>
    /// Plain int literals are stored as lfloat values, which the compiler allows only through an
    /// implicit int-to-lfloat conversion. Entries with 0, such as Disenergizer, EnergyWall and
    /// SawMachineCrystal, are still keys and give a zero reward, while a missing MonsterKind makes
    /// an indexer lookup throw. Listing a MonsterKind twice makes Dictionary.Add throw
    /// ArgumentException during static initialization, which shows up as
    /// TypeInitializationException on first use of ExpSetup.
    /// </summary>
    public static Dictionary<MonsterKind, lfloat> RewardForKillMonster = new Dictionary<MonsterKind, lfloat>() {
		  
		      { MonsterKind.SteamHero,        250},
              { MonsterKind.RevoGirl,          50},
              { MonsterKind.Hammer,            50},
              { MonsterKind.SawMachine,       150},
              { MonsterKind.SteamoCopter,     150},
              { MonsterKind.Cannon,           300},
              { MonsterKind.SteamTank,        500},
              { MonsterKind.Airship,         1500},
		  
		      { MonsterKind.Elf,              250},
              { MonsterKind.ElfArcher,         50},
              { MonsterKind.Scorpion,          50},
              { MonsterKind.Mastadont,        150},
              { MonsterKind.Eagle,            150},
              { MonsterKind.Druid,            300},
              { MonsterKind.Ent,              500},
              { MonsterKind.Dragon,          1500},
		  
		      { MonsterKind.AlienHero,        250},
              { MonsterKind.AlienHeroEnemy,   250},
              { MonsterKind.WalkingMine,       50},
              { MonsterKind.AlienWithGun,      50},
              { MonsterKind.Interceptor,      150},
              { MonsterKind.DeathBall,        150},
              { MonsterKind.Disenergizer,       0},
              { MonsterKind.MindController,   500},
              { MonsterKind.Ufo,             1500},
              { MonsterKind.WallPlant,        100},
              
              //boss nature
              { MonsterKind.MastadontBoss,     5000},//Трансформированный Мастодонт
              { MonsterKind.MastadontSmall,     50},//Мелочь мастодонта
              { MonsterKind.ScorpionBoss,      1000},//Скорпион Алиен
              { MonsterKind.ScorpionSmall,      25},//Мелочь скорпиона
              { MonsterKind.GiantAnt,           50},//Гигантский муравей
              { MonsterKind.GiantAntSmall,      25},//Муравей мелочь
              { MonsterKind.ElfArcherBoss,     300},//Мелкий охранник
              { MonsterKind.EagleSmall,        100},//Мелкий орел
              { MonsterKind.EagleBoss,         500},//Огромный стервятник
              { MonsterKind.EntSmall,          200},//Мелочь энта привратника
              { MonsterKind.EntBoss,          5000},//Энт привратник
              
              {MonsterKind.CannonSmall,       250}, //маленькая пушка
              {MonsterKind.CannonBoss,       2000},//Огромная пушка
              {MonsterKind.EnergyWall,          0}, //энегетическая стена
              
              {MonsterKind.SawMachineSmall,    50},//мелкая пилорама
              {MonsterKind.SawMachineBoss,   2000},//Босс пилорама
              {MonsterKind.SawMachineCrystal,   0},//Кристаллы босс пилорамы
              
              {MonsterKind.SteamTankSmall,    250},//Мелкий танк
              {MonsterKind.SteamTankBoss,    2000},//Огромный танк
              
              {MonsterKind.RevoGirlSmall,      10},//РевоГёрл сразу после бомбы
              {MonsterKind.SteamoCopterBoss, 1000},//Паромолёт босс
              
              {MonsterKind.HammerBoss,        200},//Босс молот
              
              {MonsterKind.SteamHeroEnemy,    500},//Вражеский стимхиро
              
              {MonsterKind.Atara,             500},
		  };


    /// <summary>
    /// Each race's main building is listed with 0 and every other building with 500. As with
    /// monsters, the 0 entries let lookups succeed, and a duplicate key would fail static
    /// initialization.
    /// </summary>
    public static Dictionary<BuildingKind, lfloat> RewardForKillBuilding = new Dictionary<BuildingKind, lfloat>() {
		  //human buildings
             {BuildingKind.HumanMain,           0},
		     {BuildingKind.Lumbermill,        500},
             {BuildingKind.CrystalMine,       500},
             {BuildingKind.Boiler,            500},		  
             {BuildingKind.Bastion,           500},
		  
		  //Nature buildings
             {BuildingKind.NatureMain,          0},
             {BuildingKind.BloomingWood,      500},
             {BuildingKind.CrystalTemple,     500},
             {BuildingKind.PredatorFlower,    500},
             {BuildingKind.ElfCamp,           500},
		  
		  //Invader buildings
             {BuildingKind.InvadersMain,        0},
             {BuildingKind.WoodPowerStation,  500},
             {BuildingKind.PrismaticEnergiser,500},
             {BuildingKind.PrismaticTower,    500},
             {BuildingKind.WarpGate,          500},
             {BuildingKind.Cage,              500},
	     };
}
