// The campaigns: their missions (scene names "Level01".."Level24" for the human campaign,
// "NatureLevel01".., "AliensLevel01".., "DemoLevel01"..), where each starts the player and what each
// mission brings to research. Campaign.None is the setup of skirmish and network players.
using System.Collections.Generic;

public static class CampaignSetup
{
    /// <summary>
    /// The number of missions in each full campaign; the demo is made with 3 instead.
    /// </summary>
    public const int LevelCount = 24;

    public static readonly Dictionary<Campaign, CampaignConfig> Campaigns = new Dictionary<Campaign, CampaignConfig>();

    static CampaignSetup()
    {
        // Has no missions, so its GetEndlessLevel gets an EnemyHero of None and Index 1.
        Campaigns.Add(Campaign.None, new CampaignConfig { Campaign = Campaign.None, CampaignGroup = CampaignGroup.Default });

        CampaignConfig human = Make(Campaign.HumanCampaign, CampaignGroup.Default, "Level", LevelCount, Race.Human, MonsterKind.SteamHero, MonsterKind.Elf);
        human.UnlockedByDefault = true;
        human.FinishComix = "HumanFinishComix";
        // Levels is zero-based while mission Index starts at 1. Levels[0] is mission 1, Levels[18]
        // is mission 19 and Levels[20] is mission 21.
        human.Levels[0].Comix = "Level01Comix";
        human.Levels[20].Comix = "Level21Comix";
        human.Levels[18].EnemyHero = MonsterKind.SteamHeroEnemy;
        human.Levels[20].EnemyHero = MonsterKind.SteamHeroEnemy;
        Unlocks(human, Race.Human);

        CampaignConfig nature = Make(Campaign.NatureCampaign, CampaignGroup.Default, "NatureLevel", LevelCount, Race.Nature, MonsterKind.Elf, MonsterKind.SteamHeroEnemy);
        nature.UnlockedByDefault = true;
        Unlocks(nature, Race.Nature);

        CampaignConfig aliens = Make(Campaign.AliensCampaign, CampaignGroup.Aliens, "AliensLevel", LevelCount, Race.Aliens, MonsterKind.AlienHero, MonsterKind.SteamHeroEnemy);
        aliens.UnlockedByDefault = true;
        Unlocks(aliens, Race.Aliens);

        CampaignConfig demo = Make(Campaign.DemoCampaign, CampaignGroup.Default, "DemoLevel", 3, Race.Human, MonsterKind.SteamHero, MonsterKind.Elf);
        // Overrides the true that Make sets for every campaign.
        demo.EndlessEnabled = false;
        Unlocks(demo, Race.Human);
    }

    private static CampaignConfig Make(Campaign campaign, CampaignGroup group, string scenePrefix, int count, Race race, MonsterKind hero, MonsterKind enemyHero)
    {
        // EndlessScene is the last mission's scene, so endless mode replays it: "Level24" for the
        // human campaign, "DemoLevel03" for the demo.
        var config = new CampaignConfig
        {
            Campaign = campaign,
            CampaignGroup = group,
            EndlessEnabled = true,
            EndlessScene = scenePrefix + count.ToString("00"),
            InitialHumanPlayer = new InitialProgress { Race = race, HeroMonster = hero },
        };
        // Only mission 1 is open by default. Gold grows linearly with the mission number i.
        // Mission 1 pays 450 once, 110 per win and allows 325 of drops; mission 24 pays 1600, 340
        // and 900.
        for (int i = 1; i <= count; i++)
        {
            config.Levels.Add(new LevelConfig
            {
                Name = scenePrefix + i.ToString("00"),
                Scene = scenePrefix + i.ToString("00"),
                Campaign = campaign,
                Index = i,
                UnlockedByDefault = i == 1,
                EnemyHero = enemyHero,
                WinGoldOnce = 400 + 50 * i,
                WinGoldEveryWin = 100 + 10 * i,
                GoldDropLimit = 300 + 25 * i,
            });
        }
        Campaigns.Add(campaign, config);
        return config;
    }

    // The race starts with its main building, wood generator (upgradable from mission 2, as the
    // tutorials ask), tier 1 units and first spells; each next tier comes at a later mission
    // (level 1 then, level 2 ten missions on).
    private static void Unlocks(CampaignConfig config, Race race)
    {
        SessionProgress start = config.InitialHumanPlayer.SessionProgress;
        // Dictionary.Add throws on a repeated kind, so each race/role lookup here must give a
        // distinct kind.
        start.BuildingLevel.Add(BuildingsSetup.GetBuildingKind(race, BuildingRole.Main), 1);
        start.BuildingLevel.Add(BuildingsSetup.GetBuildingKind(race, BuildingRole.WoodGenerator), 1);
        foreach (MonsterKind kind in TiersSetup.GetMonsters(race, 1))
        {
            start.MonsterLevel.Add(kind, 1);
        }
        foreach (SpellKind kind in TiersSetup.GetSpells(race, 1))
        {
            start.HeroSpellLevel.Add(kind, 1);
        }
        // Wood generator: level 1 from mission 1, level 2 from mission 2. Defence tower: level 1
        // from mission 3, level 2 from mission 14.
        config.BuildingsMinLevel.Add(BuildingsSetup.GetBuildingKind(race, BuildingRole.WoodGenerator), From(1, 2));
        config.BuildingsMinLevel.Add(BuildingsSetup.GetBuildingKind(race, BuildingRole.DefenseTower), From(3, 14));
        // Indexed by tier. The loop runs tiers 2 to 4, so only entries 3, 8 and 15 are read. The
        // counter steps through a tier's monsters first and then its spells. For example, tier 2
        // with two monsters and one spell gets missions 3, 4 and 5, with level 2 at missions 13,
        // 14 and 15. From tier 4 on, level 2 falls past mission 24.
        int[] tierFrom = { 1, 1, 3, 8, 15 };
        for (int tier = 2; tier <= 4; tier++)
        {
            int from = tierFrom[tier];
            foreach (MonsterKind kind in TiersSetup.Monsters[race][tier])
            {
                config.MonsterMinLevel.Add(kind, From(from, from + 10));
                from++;
            }
            foreach (SpellKind kind in TiersSetup.Spells[race][tier])
            {
                config.SpellMinLevel.Add(kind, From(from, from + 10));
                from++;
            }
        }
        foreach (MonsterKind kind in TiersSetup.GetMonsters(race, 1))
        {
            // Tier 1 units reach level 2 at mission 10, not ten missions after mission 1.
            config.MonsterMinLevel.Add(kind, From(1, 10));
        }
    }

    // Level 1 from mission "first", level 2 from mission "second".
    private static lfloat From(int first, int second)
    {
        return new lfloat { new Curve(first, int.MaxValue, 1), new Curve(second, int.MaxValue, 1) };
    }

    public static IEnumerable<CampaignConfig> GetUnlockedByDefaultCampaigns()
    {
        // A lazy iterator: it keeps campaigns that are open by default and also listed in
        // GlobalSetup.AllowedCampaigns. Campaign.None and the demo never set UnlockedByDefault, so
        // they are always left out.
        foreach (CampaignConfig config in Campaigns.Values)
        {
            if (config.UnlockedByDefault && GlobalSetup.AllowedCampaigns.Contains(config.Campaign))
            {
                yield return config;
            }
        }
    }
}
