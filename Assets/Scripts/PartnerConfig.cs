// What a store partner's build allows and offers: sign-in, sharing, chat, multiplayer, profiles,
// key options, real-money purchases, its icons and its prices.
using System.Collections.Generic;

public class PartnerConfig
{
    public bool AuthDisabled;
    public bool AutoShare;
    public bool ChatDisabled;
    public bool FullMultiplayer;
    public bool KeyOptionsEnabled;
    public bool MultiplayerDisabled;
    public bool ProfilesEnabled;
    public bool RealMoneyPurchaseDisabled;
    public string PartnerCurrencyIcon = "ruby-icon";
    public string PartnerShareIcon = "share-icon";
    public ShareImageSize ShareImageSize = ShareImageSize._120X120;
    public Dictionary<ItemType, ItemPrice> Prices = new Dictionary<ItemType, ItemPrice>();
}
