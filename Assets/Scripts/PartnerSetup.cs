// The store partners: each one's config, and the partner of this build (from its ProjectConfig).
using System.Collections.Generic;

public static class PartnerSetup
{
    public static readonly Dictionary<PartnerKind, PartnerConfig> Partners = new Dictionary<PartnerKind, PartnerConfig>();

    static PartnerSetup()
    {
        foreach (PartnerKind kind in System.Enum.GetValues(typeof(PartnerKind)))
        {
            // Each partner gets its own price table, with product ids prefixed by its lowercased
            // name. For example, Soomla's 25-ruby pack gets "soomla.rubies25".
            var config = new PartnerConfig { Prices = DefaultPrices(kind.ToString().ToLower()) };
            // Builds without the game's servers never sign in to the lobby.
            config.AuthDisabled = kind == PartnerKind.Nopay;
            config.RealMoneyPurchaseDisabled = kind == PartnerKind.Nopay;
            config.MultiplayerDisabled = kind == PartnerKind.Nopay;
            // The stores sharing through WeChat offer no share button (their services keep
            // CanShare off): they share automatically.
            config.AutoShare = kind == PartnerKind.OkAndroid || kind == PartnerKind.Facebook || kind == PartnerKind.UC || kind == PartnerKind.NetDragon || kind == PartnerKind.Wandoujia;
            // Only the Soomla partner gets profiles and full multiplayer. Every other flag not set
            // in this loop keeps its PartnerConfig default.
            config.ProfilesEnabled = kind == PartnerKind.Soomla;
            config.FullMultiplayer = kind == PartnerKind.Soomla;
            Partners.Add(kind, config);
        }
        // These run after the loop, which gave every partner the default share icon.
        Partners[PartnerKind.OkAndroid].PartnerShareIcon = "ok-share-icon";
        Partners[PartnerKind.Facebook].PartnerShareIcon = "facebook-share-icon";
    }

    private static Dictionary<ItemType, ItemPrice> DefaultPrices(string partner)
    {
        // In each ruby pack, the second and third arguments add up to the count in the item name.
        // For example, purchase_120_rubies is 100 + 20, and purchase_30_rubies is 25 + 5.
        return new Dictionary<ItemType, ItemPrice>
        {
            { ItemType.purchase_rubies, new ItemPrice(0.99f, 10, 0, partner + ".rubies") },
            { ItemType.purchase_25_rubies, new ItemPrice(1.99f, 25, 0, partner + ".rubies25") },
            { ItemType.purchase_30_rubies, new ItemPrice(2.99f, 25, 5, partner + ".rubies30") },
            { ItemType.purchase_55_rubies, new ItemPrice(4.99f, 50, 5, partner + ".rubies55") },
            { ItemType.purchase_120_rubies, new ItemPrice(9.99f, 100, 20, partner + ".rubies120") },
            { ItemType.purchase_260_rubies, new ItemPrice(19.99f, 200, 60, partner + ".rubies260") },
            { ItemType.purchase_700_rubies, new ItemPrice(49.99f, 500, 200, partner + ".rubies700") },
            { ItemType.purchase_1500_rubies, new ItemPrice(99.99f, 1000, 500, partner + ".rubies1500") },
            { ItemType.premium_account, new ItemPrice(4.99f, 0, 0, partner + ".premium") },
        };
    }

    public static PartnerKind Partner
    {
        // Without a ProjectConfig, the partner falls back to Soomla.
        get { return GlobalSetup.ProjectConfig != null ? GlobalSetup.ProjectConfig.Partner : PartnerKind.Soomla; }
    }

    public static PartnerConfig CurrentPartnerConfig
    {
        // The static constructor adds every PartnerKind value, so this lookup finds an entry for
        // any partner.
        get { return Partners[Partner]; }
    }
}
