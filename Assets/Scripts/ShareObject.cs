/*
 * Holds the texts, picture and links of one share post and turns them into Open Graph style query
 * strings. The constructor reads the player's current campaign, then calls four private selectors
 * for title, name, message and button text. Each selector gathers candidate localized strings for
 * the action, some depending on the campaign. GetRandomText then picks one at random and replaces
 * "$key$" markers with values from the placeholder dictionary. GetOgJson builds a query from the
 * object name, picture URL and escaped name and message, adding price and item for purchases;
 * GetOgUrl puts the share host in front.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ShareObject
{
    internal Artifact artifact;
    /// <summary>
    /// Placeholder values, keyed without the dollar signs; kept so GetArrData can read them after
    /// construction.
    /// </summary>
    private Dictionary<string, string> arr;
    internal BuildingKind buildingKind;
    internal int currentHeroLevel;
    /// <summary>
    /// Copied from the player in the constructor; decides which campaign-specific texts are used.
    /// </summary>
    internal Campaign currentCampaign;
    internal int CurrentLevelIndex;
    /// <summary>
    /// Read by GetOgJson for the price and item parameters of purchase shares.
    /// </summary>
    internal ItemType itemType;
    internal MonsterKind monsterKind;
    internal SpellKind spellKind;
    public string actionHref;
    public string actionText;
    public string imageHref;
    public string imageText;
    public string imageUrl;
    public string message;
    public string name;
    public string title;
    public ShareActionTypes type;

    public ShareObject(ShareActionTypes action, string imageUrl, Dictionary<string, string> arr)
    {
        // Without a player, currentCampaign keeps its default value and the texts are chosen for
        // that value.
        var player = Session.GetPlayer();
        if (player != null)
        {
            currentCampaign = player.CurrentCampaign;
        }
        this.arr = arr;
        // Title and imageText come from separate calls, but every action's title list has one
        // entry, so both end up identical.
        title = GetShareImageTitle(action, currentCampaign, arr);
        name = GetShareName(action, arr);
        message = GetShareText(action, currentCampaign, arr);
        this.imageUrl = imageUrl;
        imageText = GetShareImageTitle(action, currentCampaign, arr);
        actionText = GetShareButtonText(action, currentCampaign, arr);
        imageHref = Session.IntegrationService.GetPartnerUrl();
        actionHref = Session.IntegrationService.GetPartnerUrl();
        type = action;
    }

    public string GetArrData(string key)
    {
        // Throws KeyNotFoundException if the builder did not add the key, e.g. "rubies" on a
        // premium-account share.
        return arr[key];
    }

    internal string GetOgType()
    {
        // Maps the action to a verb-style type string; actions not listed give null.
        switch (type)
        {
            case ShareActionTypes.BonusDaily:
                return "steamdefense:get";
            case ShareActionTypes.BonusReferral:
                return "steamdefense:get";
            case ShareActionTypes.BonusPerDay:
                return "steamdefense:get";
            case ShareActionTypes.BonusOneTime:
                return "steamdefense:get";
            case ShareActionTypes.BonusVip:
                return "steamdefense:get";
            case ShareActionTypes.CollectArtifact:
                return "steamdefense:collect";
            case ShareActionTypes.UnlockMonster:
                return "steamdefense:unlock";
            case ShareActionTypes.UnlockSpell:
                return "steamdefense:unlock";
            case ShareActionTypes.UnlockBuilding:
                return "steamdefense:unlock";
            case ShareActionTypes.UpgradeMonster:
                return "steamdefense:upgrade";
            case ShareActionTypes.UpgradeSpell:
                return "steamdefense:upgrade";
            case ShareActionTypes.UpgradeBuilding:
                return "steamdefense:upgrade";
            case ShareActionTypes.BuyItem:
                return "og:product";
            case ShareActionTypes.BuyVip:
                return "og:product";
            case ShareActionTypes.LevelUp:
                return "steamdefense:get";
            case ShareActionTypes.Win:
                return "steamdefense:complete";
            default:
                return null;
        }
    }

    /// <summary>
    /// Most name candidates are bare placeholders, so the name becomes one value, e.g. LevelUp with
    /// level 5 gives "5"; purchase names are localized strings instead.
    /// </summary>
    private static string GetShareName(ShareActionTypes action, Dictionary<string, string> jsonVar)
    {
        var arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;
            case ShareActionTypes.BonusDaily:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusReferral:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusPerDay:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusOneTime:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusVip:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.LevelUp:
                arr.Add("$level$");
                break;
            case ShareActionTypes.Win:
                arr.Add("$levelNumber$");
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add("$artifactName$");
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add("$spellName$");
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add("$unitName$");
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add("$buildingName$");
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add("$unitName$");
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add("$spellName$");
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add("$buildingName$");
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    /// <summary>
    /// Campaign-specific lines join the general pool rather than replacing it, e.g. UnlockMonster
    /// in NatureCampaign has six candidates, each picked with chance 1/6. Win uses separate pools
    /// for human, nature and every other campaign.
    /// </summary>
    private static string GetShareText(ShareActionTypes action, Campaign campaign, Dictionary<string, string> jsonVar)
    {
        var arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;
            case ShareActionTypes.BonusDaily:
                arr.Add(Localization.Get("shareBonusTypePER_DAY_CHAINED"));
                break;
            case ShareActionTypes.BonusReferral:
                arr.Add(Localization.Get("shareBonusTypeREFERRAL"));
                break;
            case ShareActionTypes.BonusPerDay:
                arr.Add(Localization.Get("shareBonusTypePER_DAY"));
                break;
            case ShareActionTypes.BonusOneTime:
                arr.Add(Localization.Get("shareBonusTypeONE_TIME"));
                break;
            case ShareActionTypes.BonusVip:
                arr.Add(Localization.Get("shareBonusTypeVIP"));
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add(Localization.Get("shareCollectArtifact01"));
                arr.Add(Localization.Get("shareCollectArtifact02"));
                arr.Add(Localization.Get("shareCollectArtifact03"));
                arr.Add(Localization.Get("shareCollectArtifact04"));
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add(Localization.Get("shareUnlockSpell01"));
                arr.Add(Localization.Get("shareUnlockSpell02"));
                arr.Add(Localization.Get("shareUnlockSpell03"));
                arr.Add(Localization.Get("shareUnlockSpell04"));
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add(Localization.Get("shareUnlockMonster01"));
                arr.Add(Localization.Get("shareUnlockMonster02"));
                arr.Add(Localization.Get("shareUnlockMonster03"));
                arr.Add(Localization.Get("shareUnlockMonster04"));
                arr.Add(Localization.Get("shareUnlockMonster05"));
                if (campaign == Campaign.NatureCampaign)
                {
                    arr.Add(Localization.Get("shareUnlockMonsterNature01"));
                }
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add(Localization.Get("shareUnlockBuilding01"));
                arr.Add(Localization.Get("shareUnlockBuilding02"));
                arr.Add(Localization.Get("shareUnlockBuilding03"));
                arr.Add(Localization.Get("shareUnlockBuilding04"));
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add(Localization.Get("shareUpgradeMonster01"));
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add(Localization.Get("shareUpgradeSpell01"));
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add(Localization.Get("shareUpgradeBuilding01"));
                break;
            case ShareActionTypes.LevelUp:
                arr.Add(Localization.Get("shareLevelUp01"));
                arr.Add(Localization.Get("shareLevelUp02"));
                arr.Add(Localization.Get("shareLevelUp03"));
                if (campaign == Campaign.HumanCampaign)
                {
                    arr.Add(Localization.Get("shareLevelUpHuman01"));
                    arr.Add(Localization.Get("shareLevelUpHuman02"));
                }
                break;
            case ShareActionTypes.Win:
                if (campaign == Campaign.HumanCampaign)
                {
                    arr.Add(Localization.Get("shareWinHuman01"));
                    arr.Add(Localization.Get("shareWinHuman02"));
                    arr.Add(Localization.Get("shareWinHuman03"));
                    arr.Add(Localization.Get("shareWinHuman04"));
                }
                else if (campaign == Campaign.NatureCampaign)
                {
                    arr.Add(Localization.Get("shareWinNature01"));
                    arr.Add(Localization.Get("shareWinNature02"));
                    arr.Add(Localization.Get("shareWinNature03"));
                }
                else
                {
                    arr.Add(Localization.Get("shareWinNetwork01"));
                    arr.Add(Localization.Get("shareWinNetwork02"));
                    arr.Add(Localization.Get("shareWinNetwork03"));
                }
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    private static string GetShareImageTitle(ShareActionTypes action, Campaign campaign,
                                             Dictionary<string, string> jsonVar)
    {
        var arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;
            case ShareActionTypes.BonusDaily:
            case ShareActionTypes.BonusReferral:
            case ShareActionTypes.BonusPerDay:
            case ShareActionTypes.BonusOneTime:
            case ShareActionTypes.BonusVip:
                arr.Add(Localization.Get("shareTitleBonus"));
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add(Localization.Get("shareTitleCollectArtifact01"));
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add(Localization.Get("shareTitleUnlockMonster01"));
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add(Localization.Get("shareTitleUnlockSpell01"));
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add(Localization.Get("shareTitleUnlockBuilding01"));
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add(Localization.Get("shareTitleUpgradeMonster01"));
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add(Localization.Get("shareTitleUpgradeSpell01"));
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add(Localization.Get("shareTitleUpgradeBuilding01"));
                break;
            case ShareActionTypes.LevelUp:
                arr.Add(Localization.Get("shareTitleLevelUp01"));
                break;
            case ShareActionTypes.Win:
                // Every campaign other than HumanCampaign gets the nature title; the button text
                // below follows the same rule.
                arr.Add(campaign == Campaign.HumanCampaign
                            ? Localization.Get("shareTitleWinHuman01")
                            : Localization.Get("shareTitleWinNature01"));
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    private static string GetShareButtonText(ShareActionTypes action, Campaign campaign,
                                             Dictionary<string, string> jsonVar)
    {
        var arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;
            case ShareActionTypes.BonusDaily:
            case ShareActionTypes.BonusReferral:
            case ShareActionTypes.BonusPerDay:
            case ShareActionTypes.BonusOneTime:
            case ShareActionTypes.BonusVip:
                arr.Add(Localization.Get("shareButtonBonus"));
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add(Localization.Get("shareButtonCollectArtifact01"));
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add(Localization.Get("shareButtonUnlockMonster01"));
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add(Localization.Get("shareButtonUnlockSpell01"));
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add(Localization.Get("shareButtonUnlockBuilding01"));
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add(Localization.Get("shareButtonUpgradeMonster01"));
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add(Localization.Get("shareButtonUpgradeSpell01"));
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add(Localization.Get("shareButtonUpgradeBuilding01"));
                break;
            case ShareActionTypes.LevelUp:
                arr.Add(Localization.Get("shareButtonLevelUp01"));
                break;
            case ShareActionTypes.Win:
                arr.Add(campaign == Campaign.HumanCampaign
                            ? Localization.Get("shareButtonWinHuman01")
                            : Localization.Get("shareButtonWinNature01"));
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    /// <summary>
    /// With no candidates for the action, logs a warning and returns an empty string.
    /// </summary>
    private static string GetRandomText(List<string> arr, Dictionary<string, string> jsonVar, ShareActionTypes action)
    {
        var text = string.Empty;
        if (arr.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Count-1.
            text = arr[UnityEngine.Random.Range(0, arr.Count)];
            foreach (var pair in jsonVar)
            {
                // Each "$key$" is replaced by its value; markers with no matching key stay in the
                // text as written.
                text = text.Replace('$' + pair.Key + '$', pair.Value);
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("Share text not found for action:" + action);
        }
        return text;
    }

    /// <summary>
    /// For a BuyItem share the result looks like
    /// "?type=steamdefense:rubies&amp;price=…&amp;currency=USD&amp;image=…&amp;title=…&amp;message=…&amp;item="
    /// followed by the item type name.
    /// </summary>
    public string GetOgJson()
    {
        var sb = new StringBuilder(512);
        // The suffix comes from GetOgObject, not GetOgType; an action missing there gives null,
        // which concatenates as an empty string.
        sb.Append("?type=steamdefense:" + GetOgObject());
        if (type == ShareActionTypes.BuyVip || type == ShareActionTypes.BuyItem)
        {
            // The price is read from the integration service when the query is built, not when the
            // object was constructed.
            var price = Session.IntegrationService.GetItemPriceFloat(itemType);
            sb.Append("&price=" + price);
            sb.Append("&currency=USD");
        }
        sb.Append("&image=" + WWW.EscapeURL(imageUrl));
        // The title parameter carries the name field, not title. Line breaks become " \r\n" before
        // EscapeURL encodes them.
        sb.Append("&title=" + WWW.EscapeURL(name.Replace("\n", " \r\n")));
        sb.Append("&message=" + WWW.EscapeURL(message.Replace("\n", " \r\n")));
        if (type == ShareActionTypes.BuyVip || type == ShareActionTypes.BuyItem)
        {
            sb.Append("&item=" + itemType);
        }
        return sb.ToString();
    }

    public string GetOgUrl()
    {
        var res = "http://share-host.example/" + GetOgJson();
        Debug.Log("Url:" + res);
        return res;
    }

    /// <summary>
    /// Maps the action to an object name; the unlock and upgrade actions of one kind share a name,
    /// e.g. both monster actions give "troop".
    /// </summary>
    public string GetOgObject()
    {
        switch (type)
        {
            case ShareActionTypes.BonusDaily:
                return "bonus";
            case ShareActionTypes.BonusReferral:
                return "bonus";
            case ShareActionTypes.BonusPerDay:
                return "bonus";
            case ShareActionTypes.BonusOneTime:
                return "bonus";
            case ShareActionTypes.BonusVip:
                return "bonus";
            case ShareActionTypes.CollectArtifact:
                return "artifact";
            case ShareActionTypes.UnlockMonster:
                return "troop";
            case ShareActionTypes.UnlockSpell:
                return "weapon";
            case ShareActionTypes.UnlockBuilding:
                return "building";
            case ShareActionTypes.UpgradeMonster:
                return "troop";
            case ShareActionTypes.UpgradeSpell:
                return "weapon";
            case ShareActionTypes.UpgradeBuilding:
                return "building";
            case ShareActionTypes.BuyItem:
                return "rubies";
            case ShareActionTypes.BuyVip:
                return "premium_account";
            case ShareActionTypes.LevelUp:
                return "level_up";
            case ShareActionTypes.Win:
                return "level";
            default:
                return null;
        }
    }
}
