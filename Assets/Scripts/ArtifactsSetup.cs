/*
 * Builds the static tables that describe equippable artifacts, once, when the type is first used.
 * SlotCount gives how many artifacts each slot holds. Artifacts holds one config record per
 * ArtifactKind with its race, prices, slot, skill and spell bonuses and per-monster drop values.
 * MonsterDrop is a reverse index from MonsterKind to the artifacts that monster can drop. The
 * static constructor fills the first two from literal initializers and then builds MonsterDrop by
 * walking every artifact's own drop map. There are no methods, so callers read the three public
 * dictionaries directly, and the index matches Artifacts only as it stood at that moment.
 */
using System.Collections.Generic;
using UnityEngine;
using CurveExtended;

/// <summary>
/// The class is static, so it has no instances and every caller shares the same three dictionaries
/// for the life of the program. The fields are public and writable, so any code can replace a table
/// or add entries to it. Nothing here rebuilds MonsterDrop afterwards, so later edits to Artifacts
/// or to an artifact's drop map never reach the reverse index.
/// </summary>
public static class ArtifactsSetup
{
    /// <summary>
    /// The seven wearable slots each hold exactly one artifact and None holds zero, so an artifact
    /// whose Slot is None gets a capacity of 0. Other and Other2 are separate keys with a single
    /// place each. Many entries in Artifacts use Other, so they compete for that one place. Reading
    /// a slot that is not a key here through the indexer throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<ArtifactSlot, int> SlotCount; // Максимальное кол-во надеваемыз артифактов для каждого артифактак
    /// <summary>
    /// C# runs this constructor once, before the first access to any static member of
    /// ArtifactsSetup, so the first reader of any of the three fields triggers all of it. The order
    /// of steps matters: SlotCount and Artifacts are assigned first, and the loop at the end reads
    /// Artifacts. Moving that loop above the Artifacts assignment would make it enumerate a null
    /// field. If anything here throws, such as a duplicate key in one of the dictionary
    /// initializers, the runtime wraps it in TypeInitializationException, and every later access to
    /// the class throws again.
    /// </summary>
    static ArtifactsSetup()
    {
        // The collection initializer calls Dictionary.Add for each pair, so listing a slot twice
        // throws during type initialization instead of overwriting the earlier count. To let a
        // slot hold more, change its number here, for example Other from 1 to 2. The shown code
        // only stores these counts and does not enforce them itself.
        SlotCount = new Dictionary<ArtifactSlot, int>
        {
            {ArtifactSlot.Body, 1},
            {ArtifactSlot.Head, 1},
            {ArtifactSlot.Legs, 1},
            {ArtifactSlot.Weapon, 1},
            {ArtifactSlot.Hand, 1},
            {ArtifactSlot.Other, 1},
            {ArtifactSlot.Other2, 1},
            {ArtifactSlot.None, 0},
        };
        // Each ArtifactKind key maps to a freshly built ArtifactsConfig, and a repeated key would
        // throw from Dictionary.Add. The six Neutral entries all set SellPriceGold 1 and empty
        // drop maps. Five of them add UpgradeCostGold 100 and Slot Other. UltimateRuby instead
        // sets MaxArtifactLevel 1, an ExpireSeconds of 86400 (TimeSpan.FromDays(1).TotalSeconds
        // cast to float) and a collect callback bound to Session.CollectRubyCallback. The Human
        // and Nature entries set CanSell and BuyPriceGold, and most also set Slot and a
        // RandomWeight built from Curve items. Drop values written as float literals such as 0.01f
        // compile only because lfloat accepts an implicit conversion from float.
        Artifacts = new Dictionary<ArtifactKind, ArtifactsConfig>
        {
            {
                ArtifactKind.Crown,
                new ArtifactsConfig
                {
                    Icon = "Crown", 
                    Race = Race.Neutral,
                    SellPriceGold = 1,
                    UpgradeCostGold = 100, 
                    Slot = ArtifactSlot.Other,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.DeadlyRuby,
                new ArtifactsConfig
                {
                    Icon = "DeadlyRuby", 
                    Race = Race.Neutral,
                    SellPriceGold = 1,
                    UpgradeCostGold = 100, 
                    Slot = ArtifactSlot.Other,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.Ring,
                new ArtifactsConfig
                {
                    Icon = "Ring", 
                    Race = Race.Neutral,
                    SellPriceGold = 1,
                    UpgradeCostGold = 100, 
                    Slot = ArtifactSlot.Other,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.Ruby,
                new ArtifactsConfig
                {
                    Icon = "Ruby",
                    Race = Race.Neutral,
                    SellPriceGold = 1,
                    UpgradeCostGold = 100, 
                    Slot = ArtifactSlot.Other,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.RubyRing,
                new ArtifactsConfig
                {
                    Icon = "RubyRing", 
                    Race = Race.Neutral,
                    SellPriceGold = 1,
                    UpgradeCostGold = 100, 
                    Slot = ArtifactSlot.Other,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.UltimateRuby,
                new ArtifactsConfig
                {
                    Icon = "UltimateRuby", 
                    Race = Race.Neutral,
                    SellPriceGold = 1,
                    MaxArtifactLevel = 1,
                    ExpireSeconds = (float)System.TimeSpan.FromDays(1).TotalSeconds,
                    OnCollectCallback = Session.CollectRubyCallback,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.HydraulicServoAmplifier,
                new ArtifactsConfig
                {
                    Icon = "HydraulicServoAmplifier", 
                    Race = Race.Human,
                    CanSell = true,
                    Slot = ArtifactSlot.Legs,
                    BuyPriceGold = new lfloat(10000, 10000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.Speed, new lfloat(0.2f, 0.2f) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Mastadont, 0.01f },
                        { MonsterKind.MastadontBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.PlatinumReactionСatalyst,
                new ArtifactsConfig
                {
                    Icon = "PlatinumReactionСatalyst", 
                    Obsolete = true,
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(2000, 2000),
                    RandomWeight = new lfloat(), 
                    CanSell = true,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>(),
                }
            },
            {
                ArtifactKind.PlatinumReactionCatalyst,
                new ArtifactsConfig
                {
                    Icon = "PlatinumReactionCatalyst", 
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(5000, 5000),
                    CanSell = true, 
                    Slot = ArtifactSlot.Weapon,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.ShotPerMinute, new lfloat(30, 30) },
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Eagle, 0.01f },
                        { MonsterKind.EagleBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.CeramicArmorPlates,
                new ArtifactsConfig
                {
                    Icon = "CeramicArmorPlates",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Body,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.Armor, new lfloat(4, 4) },
                        { SkillKind.MaxHp, new lfloat(10, 10) },
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.ElfArcher, 0.01f },
                        { MonsterKind.ElfArcherBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.SteamTurbineAccelerator,
                new ArtifactsConfig
                {
                    Icon = "SteamTurbineAccelerator",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(5000, 5000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Weapon,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Shuriken, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(2, 2) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Scorpion, 0.01f },
                        { MonsterKind.ScorpionBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.InfraredScanner,
                new ArtifactsConfig
                {
                    Icon = "InfraredScanner", 
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(2000, 2000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Head,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.Vision, new lfloat(1, 1) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Druid, 0.01f }
                    },
                }
            },
            {
                ArtifactKind.JetPackMagneticNozzle,
                new ArtifactsConfig
                {
                    Icon = "JetPackMagneticNozzle",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(7500, 7500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Dash, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.Duration, new lfloat(1, 1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Ent, 0.01f },
                        { MonsterKind.EntBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RotaryFuelPump,
                new ArtifactsConfig
                {
                    Icon = "RotaryFuelPump",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(7500, 7500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other2,
                    AddSkills = new Dictionary<SkillKind, lfloat>(),
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Dash, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.CooldownDelay, new lfloat(-1, -1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Ent, 0.01f },
                        { MonsterKind.EntBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.AuxiliaryGrenadeHolder,
                new ArtifactsConfig
                {
                    Icon = "AuxiliaryGrenadeHolder",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(5000, 5000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Weapon,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Grenade, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.CooldownDelay, new lfloat(-1, -1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Druid, 0.01f },
                        { MonsterKind.ElfArcher, 0.005f }
                    },
                }
            },
            {
                ArtifactKind.EnergyCapacitorUnit,
                new ArtifactsConfig
                {
                    Icon = "EnergyCapacitorUnit",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(5000, 5000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Body,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.MaxBullets, new lfloat(1, 1) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Scorpion, 0.01f },
                        { MonsterKind.ScorpionBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.LiquidAtomizer,
                new ArtifactsConfig
                {
                    Icon = "LiquidAtomizer",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(10000, 10000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0f, 0.04f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Hand,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Roller, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.CooldownDelay, new lfloat(-1, -1) },
                                { SpellParamKind.Duration, new lfloat(1, 1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Dragon, 0.1f }
                    }
                }
            },
            {
                ArtifactKind.ReactorControlUnit,
                new ArtifactsConfig
                {
                    Icon = "ReactorControlUnit",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Hand,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.ReloadSpeed, new lfloat(-0.1f, -0.1f) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Mastadont, 0.01f },
                        { MonsterKind.MastadontBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.AntennaAmplifier,
                new ArtifactsConfig
                {
                    Icon = "AntennaAmplifier",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.4f, 0.04f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Hand,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.HomingRockets, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackRange, new lfloat(1, 1) },
                                { SpellParamKind.CooldownDelay, new lfloat(-1, -1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Dragon, 0.1f }
                    }
                }
            },
            {
                ArtifactKind.PiezoelectricFuse,
                new ArtifactsConfig
                {
                    Icon = "PiezoelectricFuse",
                    Race = Race.Human,
                    BuyPriceGold = new lfloat(10000, 10000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(3, 24, 0.4f, 0.04f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.FreezeTime, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(500, 500) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Dragon, 0.1f }
                    }
                }
            },
            {
                ArtifactKind.TiaraOfMorningDawn,
                new ArtifactsConfig
                {
                    Icon = "TiaraOfMorningDawn", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Head,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.Vision, new lfloat(1, 1) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.Cannon, 0.01f },
                        { MonsterKind.CannonBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.WisdomCrownOfTheAncients,
                new ArtifactsConfig
                {
                    Icon = "WisdomCrownOfTheAncients", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(3000, 3000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0f, 0.04f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    },
                    CanSell = true,
                    Slot = ArtifactSlot.Head,
                    AddSkills = new Dictionary<SkillKind, lfloat>
                    {
                        { SkillKind.Wisdom, new lfloat(0.05f, 0.05f) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.Airship, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.ArmorOfGraniteMight,
                new ArtifactsConfig
                {
                    Icon = "ArmorOfGraniteMight", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(5000, 5000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    },
                    CanSell = true,
                    Slot = ArtifactSlot.Body,
                    AddSkills = new Dictionary<SkillKind, lfloat>
                    {
                        { SkillKind.Armor, new lfloat(4, 4) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SteamTank, 0.01f },
                        { MonsterKind.SteamTankBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RubyNecklace,
                new ArtifactsConfig
                {
                    Icon = "RubyNecklace", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    },
                    CanSell = true,
                    Slot = ArtifactSlot.Body,
                    AddSkills = new Dictionary<SkillKind, lfloat>
                    {
                        { SkillKind.Luck, new lfloat(0.1f, 0.1f) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SawMachine, 0.01f },
                        { MonsterKind.SawMachineBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RunedChapletOofStrength,
                new ArtifactsConfig
                {
                    Icon = "RunedChapletOofStrength", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Hand,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.MaxHp, new lfloat(100, 100) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.Hammer, 0.01f },
                        { MonsterKind.HammerBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RunedChapletOfConcentration,
                new ArtifactsConfig
                {
                    Icon = "RunedChapletOfConcentration", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(3000, 3000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Hand,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.EnergyRegenSpeed, new lfloat(1, 1) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.RevoGirl, 0.01f },
                    }
                }
            },
            {
                ArtifactKind.RunedChapletOfEndurance,
                new ArtifactsConfig
                {
                    Icon = "RunedChapletOfEndurance", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(6000, 6000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Hand,
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.MaxEnergy, new lfloat(5, 5) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SteamoCopter, 0.01f },
                        { MonsterKind.SteamoCopterBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RunedBraceletOfTheAncients,
                new ArtifactsConfig
                {
                    Icon = "RunedBraceletOfTheAncients", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.ThunderJump, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(2, 2) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.SawMachineBoss, 0.1f },
                        { MonsterKind.SteamHero, 0.05f }
                    },
                }
            },
            {
                ArtifactKind.StaffOfTheWindfallWrath,
                new ArtifactsConfig
                {
                    Icon = "StaffOfTheWindfallWrath", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(1000, 1000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.4f, 0.01f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Weapon,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Tornado, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(10, 10) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.RevoGirl, 0.01f },
                    }
                }
            },
            {
                ArtifactKind.RingOfTheHowlingWinds,
                new ArtifactsConfig
                {
                    Icon = "RingOfTheHowlingWinds", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(1500, 1500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other2,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.RocketLauncher, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.Duration, new lfloat(1, 1) },
                                { SpellParamKind.CooldownDelay, new lfloat(-1, -1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SteamoCopter, 0.01f },
                        { MonsterKind.SteamoCopterBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RingOfTheThunderclash,
                new ArtifactsConfig
                {
                    Icon = "RingOfTheThunderclash", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(2500, 2500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.Thundercrash, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.Special1, new lfloat(1, 1) },
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SawMachine, 0.01f },
                        { MonsterKind.SawMachineBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.StaffOfTheIcyCliffs,
                new ArtifactsConfig
                {
                    Icon = "StaffOfTheIcyCliffs", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(1500, 1500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    },
                    CanSell = true,
                    Slot = ArtifactSlot.Weapon,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.GlacialSpike, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(5, 5) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SteamoCopter, 0.01f },
                        { MonsterKind.SteamoCopterBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RingOfTheBlizzardHeights,
                new ArtifactsConfig
                {
                    Icon = "RingOfTheBlizzardHeights", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(3500, 3500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other2,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.FrostBomb, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.Duration, new lfloat(1, 1) },
                                { SpellParamKind.CooldownDelay, new lfloat(-1, -1) }
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.SteamTank, 0.01f },
                        { MonsterKind.SteamTankBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RingOfTheShatteringDepths,
                new ArtifactsConfig
                {
                    Icon = "RingOfTheShatteringDepths", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(7500, 7500),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.1f, 0.03f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.IceBreathPillar, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(5, 5) },
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.Cannon, 0.01f },
                        { MonsterKind.CannonBoss, 0.1f }
                    },
                }
            },
            {
                ArtifactKind.RingOfTheFallenWelkin,
                new ArtifactsConfig
                {
                    Icon = "RingOfTheFallenWelkin", 
                    Race = Race.Nature,
                    BuyPriceGold = new lfloat(10000, 10000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0f, 0.04f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    CanSell = true,
                    Slot = ArtifactSlot.Other2,
                    SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>
                    {
                        {
                            SpellKind.IceFirestorm, new Dictionary<SpellParamKind, lfloat>()
                            {
                                { SpellParamKind.AttackDamage, new lfloat(50, 50) },
                                { SpellParamKind.Duration, new lfloat(1, 1) },
                            }
                        }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>
                    {
                        { MonsterKind.Airship, 0.1f }
                    }
                }
            },
            {
                ArtifactKind.BootsOfBlisteringSpeed,
                new ArtifactsConfig
                {
                    Icon = "BootsOfBlisteringSpeed", 
                    Race = Race.Nature,
                    CanSell = true,
                    Slot = ArtifactSlot.Legs,
                    BuyPriceGold = new lfloat(5000, 5000),
                    RandomWeight = new lfloat()
                    { 
                        new Curve(1, 24, 0.2f, 0.02f),
                        new Curve(25, int.MaxValue, 10f, 0f),
                    }, 
                    AddSkills = new Dictionary<SkillKind, lfloat>()
                    {
                        { SkillKind.Speed, new lfloat(0.2f, 0.2f) }
                    },
                    MonsterDrop = new Dictionary<MonsterKind, lfloat>()
                    {
                        { MonsterKind.SawMachine, 0.01f },
                        { MonsterKind.SawMachineBoss, 0.1f }
                    },
                }
            },
        };
        // собираем, какие артифакты из какого монстра можно выбить
        MonsterDrop = new Dictionary<MonsterKind, ArtifactsDropConfig>();
        // Turns the per-artifact drop maps into a per-monster index: each monster-and-value pair
        // of an artifact becomes an entry under that monster. Traced through the table, Ent
        // appears in JetPackMagneticNozzle and RotaryFuelPump, so its entry ends with those two
        // artifacts at 0.01f each. SawMachineBoss collects RubyNecklace,
        // RunedBraceletOfTheAncients, RingOfTheThunderclash and BootsOfBlisteringSpeed, all at
        // 0.1f. Artifacts whose drop map is empty, such as the Neutral ones and the entry marked
        // Obsolete, add nothing. The order in which artifacts reach a monster's entry follows
        // Dictionary enumeration and should not be relied on.
        foreach (var artifact in Artifacts)
        {
            // Comparing with the literal 0 compiles because C# converts a constant 0 to any enum
            // type. The check catches an entry whose Race is the enum's zero value, which is what
            // a config keeps if Race is never assigned and ArtifactsConfig gives it no other
            // default. Whether a named race such as Neutral is itself zero depends on the Race
            // enum, so this flags the zero value whatever it is called.
            if (artifact.Value.Race == 0)
            {
                // The problem is only logged to the Unity console and initialization goes on. The
                // artifact stays in Artifacts and its drops are still indexed below, so a missing
                // race shows up as an error message, not an exception.
                Debug.LogError("No Race for artifact " + artifact.Key);
            }

            // Every entry in the table assigns MonsterDrop, even if only to an empty dictionary,
            // so for the shown data this loop never enumerates a null map. A new entry that leaves
            // MonsterDrop out works only if the field defaults to a non-null map. Otherwise this
            // foreach throws, and the whole type fails to initialize.
            foreach (var monsterKv in artifact.Value.MonsterDrop)
            {
                // A monster gets a key only once some artifact names it, so monsters that drop
                // nothing have no entry at all. Callers should use TryGetValue or ContainsKey,
                // because the indexer throws KeyNotFoundException for those monsters.
                if (!MonsterDrop.ContainsKey(monsterKv.Key))
                {
                    // The container is created on the first artifact that names this monster.
                    // Every later artifact that drops from the same monster adds to this same
                    // object, so one ArtifactsDropConfig gathers all of that monster's artifacts.
                    MonsterDrop.Add(monsterKv.Key, new ArtifactsDropConfig());
                }

                // Passes the artifact kind and its value for this monster unchanged, with no
                // scaling or normalization, so the values under one monster need not add up to
                // anything. For example, Dragon receives LiquidAtomizer, AntennaAmplifier and
                // PiezoelectricFuse at 0.1f each. Keys in Artifacts are unique and each artifact's
                // own map lists a monster once, so a given monster-and-artifact pair reaches this
                // call at most once.
                MonsterDrop[monsterKv.Key].Add(artifact.Key, monsterKv.Value);
            }
        }
    }
    
    /// <summary>
    /// Filled once in the static constructor, and MonsterDrop is derived from it. Bonuses come in
    /// two shapes: AddSkills maps a SkillKind to a value, and SpellParams maps a SpellKind to
    /// values per parameter. Among entries that set SpellParams, only RotaryFuelPump also sets
    /// AddSkills, so readers of either map cannot assume the other is filled. Some values are
    /// negative, such as CooldownDelay -1 and ReloadSpeed -0.1f. Each filled RandomWeight pairs a
    /// Curve with first arguments 1 or 3 and 24 with a Curve of 25, int.MaxValue, 10f, 0f. The
    /// entry marked Obsolete sets no Slot, an empty RandomWeight and no drops.
    /// </summary>
    public static Dictionary<ArtifactKind, ArtifactsConfig> Artifacts;
    /// <summary>
    /// Maps each MonsterKind to the ArtifactsDropConfig listing the artifacts it can drop, each
    /// with the value that artifact gave for it. The constructor's loop builds it after Artifacts,
    /// and it holds only monsters that at least one artifact names. It is never recomputed, so it
    /// stays in step with Artifacts only while neither table is edited.
    /// </summary>
    public static Dictionary<MonsterKind, ArtifactsDropConfig> MonsterDrop;
}
