/*
 * Builds ShareObject instances for each shareable game event: level up, victory, unlocking or
 * upgrading monsters, spells and buildings, collecting artifacts, bonuses and purchases. Each
 * builder fills a dictionary of placeholder values, mostly localized names and descriptions. It
 * also builds a picture URL from GetImageFolder, a category folder and an enum name. Both go to
 * the ShareObject constructor, which picks the texts and substitutes the values. Upgrade builders
 * fall back to the matching unlock builder at level 0, and every builder reads partner
 * configuration and Session state through GetImageFolder.
 */
using System.Collections.Generic;

public static class ShareFunctions
{
    /// <summary>
    /// Picks the picture folder. The 50x50 folder is the default; with 120x120 configured, English
    /// and Russian get their own language folder and every other language falls back to English,
    /// e.g. Chinese gives "wallImages/English/".
    /// </summary>
    private static string GetImageFolder()
    {
        var imgSize = PartnerSetup.CurrentPartnerConfig.ShareImageSize;
        var lang = Session.CurrentLanguage;
        var imgFolder = "wallImages50x50/";
        if (imgSize == ShareImageSize._120X120)
        {
            switch (lang)
            {
                case Language.English:
                case Language.Russian:
                    // Concatenating the enum inserts its member name, such as "Russian".
                    imgFolder = "wallImages/" + lang + "/";
                    break;
                default:
                    imgFolder = "wallImages/" + Language.English + "/";
                    break;
            }
        }
        return "http://share-host.example/public/images/" + imgFolder;
    }

    public static ShareObject GetShareObjectLevelUp(int level)
    {
        // The "level" value fills the "$level$" placeholder that ShareObject uses as the share
        // name.
        var arr = new Dictionary<string, string>() { { "level", level.ToString() } };
        // The picture depends on the campaign name, e.g. HumanCampaign gives
        // "LevelUp/LevelUpHumanCampaign.png" under the image folder.
        var url = GetImageFolder() + "LevelUp/LevelUp" + Session.GetPlayer().CurrentCampaign + ".png";
        var shareObject = new ShareObject(ShareActionTypes.LevelUp, url, arr)
                              {
                                  currentHeroLevel = level
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectWin(int starsCount, DifficultyLevel difficultyLevel)
    {
        var arr = new Dictionary<string, string>();
        var nextLevel = Session.DetectNextUnlockedOrEndlessLevel();
        // Without a next level, empty strings are still added, so templates that use these
        // placeholders get their markers replaced with nothing instead of left in the text.
        if (nextLevel != null)
        {
            var key = nextLevel.GetLevelName();
            arr.Add("nextLevelName", Localization.Get(key + "Name"));
            arr.Add("nextLevelDescr", Localization.Get(key + "Descr"));
        }
        else
        {
            arr.Add("nextLevelName", string.Empty);
            arr.Add("nextLevelDescr", string.Empty);
        }
        arr.Add("levelNumber", Session.GetCurrentLevelIndex().ToString());
        arr.Add("difficultyLevel", Localization.Get(difficultyLevel.ToString()));
        arr.Add("starCount", Utils.Multiply("*", starsCount));

        var myInfo = Session.IntegrationService.GetMyInfo();
        // Falls back to the localized name of the player's monster kind when no profile is
        // available; the enemy entry below does the same for the opponent.
        arr.Add("username", myInfo != null ? myInfo.name : Localization.Get(Session.GetMyMonsterKind().ToString()));

        var enemyInfo = Session.IntegrationService.GetOpponentInfo();
        arr.Add("enemy", enemyInfo != null ? enemyInfo.name : Localization.Get(Session.GetEnemyMonsterConverted().ToString()));

        var campaign = Session.GetPlayer().CurrentCampaign;
        // With no active campaign, the player's race picks the campaign for the picture, and a
        // race outside these three leaves it NONE. The ShareObject constructor still picks texts
        // from the player's own CurrentCampaign, so this mapping changes only the URL.
        if (campaign == Campaign.NONE)
        {
            switch (Session.GetPlayer().Race)
            {
                case Race.Human:
                    campaign = Campaign.HumanCampaign;
                    break;
                case Race.Nature:
                    campaign = Campaign.NatureCampaign;
                    break;
                case Race.Aliens:
                    campaign = Campaign.AliensCampaign;
                    break;
            }
        }
        // For example, NatureCampaign with 3 stars gives "Win/NatureCampaign_3.png".
        var url = GetImageFolder() + "Win/" + campaign + "_" + starsCount + ".png";
        var shareObject = new ShareObject(ShareActionTypes.Win, url, arr)
                              {
                                  CurrentLevelIndex = Session.GetCurrentLevelIndex()
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectUnlockMonster(MonsterKind monsterKind)
    {
        // Monster descriptions use the key suffix "Descr", spells use "_Desc" and buildings
        // "DescriptionSmall", so each kind needs keys in its own pattern.
        var arr = new Dictionary<string, string>()
                      {
                          {"unitName", Localization.Get(monsterKind.ToString())},
                          {"unitDescr", Localization.Get(monsterKind + "Descr")}
                      };
        var url = GetImageFolder() + "Monster/" + monsterKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.UnlockMonster, url, arr)
                              {
                                  monsterKind = monsterKind
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectUnlockSpell(SpellKind spellKind)
    {
        var arr = new Dictionary<string, string>()
                      {
                          {"spellName", Localization.Get(spellKind.ToString())},
                          {"spellDescr", Localization.Get(spellKind + "_Desc")}
                      };
        var url = GetImageFolder() + "Spell/" + spellKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.UnlockSpell, url, arr)
                              {
                                  spellKind = spellKind
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectUnlockBuilding(BuildingKind buildingKind)
    {
        var arr = new Dictionary<string, string>()
                      {
                          {"buildingName", Localization.Get(buildingKind.ToString())},
                          {"buildingDescr", Localization.Get(buildingKind + "DescriptionSmall")}
                      };
        var url = GetImageFolder() + "Building/" + buildingKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.UnlockBuilding, url, arr)
                              {
                                  buildingKind = buildingKind
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectUpgradeMonster(MonsterKind monsterKind, int level)
    {
        // Level 0 is treated as the unlock itself, giving unlock texts and action type instead of
        // an upgrade share.
        if (level == 0)
        {
            return GetShareObjectUnlockMonster(monsterKind);
        }
        // The unlock keys plus "unitLevel", so templates for both actions can share the name
        // placeholders.
        var arr = new Dictionary<string, string>()
                      {
                          {"unitName", Localization.Get(monsterKind.ToString())},
                          {"unitDescr", Localization.Get(monsterKind + "Descr")},
                          {"unitLevel", level.ToString()},
                      };
        var url = GetImageFolder() + "Monster/" + monsterKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.UpgradeMonster, url, arr)
                              {
                                  monsterKind = monsterKind
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectUpgradeBuilding(BuildingKind buildingKind, int level)
    {
        if (level == 0)
        {
            return GetShareObjectUnlockBuilding(buildingKind);
        }
        var arr = new Dictionary<string, string>()
                      {
                          {"buildingName", Localization.Get(buildingKind.ToString())},
                          {"buildingDescr", Localization.Get(buildingKind + "DescriptionSmall")},
                          {"buildingLevel", level.ToString()}
                      };
        var url = GetImageFolder() + "Building/" + buildingKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.UpgradeBuilding, url, arr)
                              {
                                  buildingKind = buildingKind
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectUpgradeSpell(SpellKind spellKind, int level)
    {
        if (level == 0)
        {
            return GetShareObjectUnlockSpell(spellKind);
        }
        var arr = new Dictionary<string, string>()
                      {
                          {"spellName", Localization.Get(spellKind.ToString())},
                          {"spellDescr", Localization.Get(spellKind + "_Desc")},
                          {"spellLevel", level.ToString()},
                      };
        var url = GetImageFolder() + "Spell/" + spellKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.UpgradeSpell, url, arr)
                              {
                                  spellKind = spellKind
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectCollectArtifact(Artifact artifact)
    {
        var arr = new Dictionary<string, string>()
                      {
                          {"artifactName", Localization.Get(artifact.ArtifactKind.ToString())},
                          {"artifactDescr", Localization.Get(artifact.ArtifactKind + "Descr")},
                          {"artifactLevel", artifact.Level.ToString()}
                      };
        // The picture is named after the artifact kind; the level only reaches the placeholders.
        var url = GetImageFolder() + "Artifact/" + artifact.ArtifactKind + ".png";
        var shareObject = new ShareObject(ShareActionTypes.CollectArtifact, url, arr)
                              {
                                  artifact = artifact
                              };
        return shareObject;
    }

    public static ShareObject GetShareObjectBonus(BonusResponse bonusResponse)
    {
        var arr = new Dictionary<string, string>();
        var url = GetImageFolder() + "Bonus/" + bonusResponse.rewardType + ".png";
        // The day is shown 1-based: a stored day of 0 appears as "1".
        arr.Add("day", (bonusResponse.day + 1).ToString());
        // Reward types not listed below add no "bonusAmount" and keep the Bonus picture.
        switch (bonusResponse.rewardType)
        {
            case RewardType.RUBIES:
            case RewardType.GOLD:
            case RewardType.LIFE:
            case RewardType.STARS:
                // Counted rewards show the amount, a space and the localized reward name, e.g. 50
                // GOLD gives "50 " followed by the localized "GOLD" text.
                arr.Add("bonusAmount", bonusResponse.amount + " " + Localization.Get(bonusResponse.rewardType.ToString()));
                break;
            case RewardType.ITEM:
                arr.Add("bonusAmount", Localization.Get(bonusResponse.name));
                // Item rewards show the item's localized name and switch to the artifact picture
                // named after it.
                url = GetImageFolder() + "Artifact/" + bonusResponse.name + ".png";
                break;
        }
        switch (bonusResponse.bonusType)
        {
            case BonusType.PER_DAY_CHAINED:
                return new ShareObject(ShareActionTypes.BonusDaily, url, arr);
            case BonusType.REFERRAL:
                return new ShareObject(ShareActionTypes.BonusReferral, url, arr);
            case BonusType.PER_DAY:
                return new ShareObject(ShareActionTypes.BonusPerDay, url, arr);
            case BonusType.ONE_TIME:
                return new ShareObject(ShareActionTypes.BonusOneTime, url, arr);
            case BonusType.VIP:
                return new ShareObject(ShareActionTypes.BonusVip, url, arr);
        }
        // Any other bonus type produces no share object, so callers receive null.
        return null;
    }

    public static ShareObject GetShareObjectBuyItem(ItemType itemType)
    {
        var arr = new Dictionary<string, string>();
        // The dictionary indexer throws if the configured prices have no entry for this item.
        var price = PartnerSetup.CurrentPartnerConfig.Prices[itemType];
        var img = ItemType.purchase_rubies.ToString();
        var type = ShareActionTypes.BuyItem;
        // Premium accounts share as BuyVip with their own picture and no ruby count; every other
        // item uses the ruby picture and BuyItem.
        if (itemType == ItemType.premium_account)
        {
            img = ItemType.premium_account.ToString();
            type = ShareActionTypes.BuyVip;
        }
        else
        {
            // The ruby count is base plus bonus, e.g. 100 + 20 gives "120".
            arr.Add("rubies", (price.baseRubies + price.bonusRubies).ToString());
        }
        var url = GetImageFolder() + "Items/" + img + ".png";
        return new ShareObject(type, url, arr)
                   {
                       itemType = itemType
                   };
    }
}
