using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

// The Google Play store through the Soomla store SDK (Java class StoreJavaClass). It has no store
// sign-in: the device signs in to the lobby. A purchase carries the client id as its payload; the
// store answers onMarketPurchase (productId, orderId, payload) when paid, or
// onMarketPurchaseCancelled (productId). Friends come through the lobby, shares go through
// Android's share dialog.
public class SoomlaPurchaseService : StandalonePaymentService
{
    private const string StoreJavaClass = "com.soomla.store.unity.StoreController";
    private const string ShareJavaClass = "com.game.share.ShareAdapter";
    private string uid;

    public override void Init(PurchaseCallback aPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(aPurchaseCallback, aCallback, userid);
        CallJava(StoreJavaClass, "initialize", GetPartnerName());
        Auth(uid);
    }

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(GetClientId(), "GOOGLE_PLAY");
    }

    public override void Auth(string userID)
    {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    // The client id is the device's unless a user id is handed over.
    public override void ParseParams(string userid = "")
    {
        uid = string.IsNullOrEmpty(userid) ? GlobalSetup.DeviceID : userid;
    }

    public override void OverwriteUserId(string userid)
    {
        uid = userid;
    }

    public override string GetClientId()
    {
        return uid ?? GlobalSetup.DeviceID;
    }

    public override string GetPartnerName()
    {
        return "SOOMLA";
    }

    public override Language GetDefaultLanguage()
    {
        return Language.English;
    }

    // A new install takes back what the store account already owns (the premium account).
    public override void OnFirstRun()
    {
        CallJava(StoreJavaClass, "restoreTransactions");
    }

    public override void Purchase(ItemType type)
    {
        ItemPrice price;
        if (!PartnerSetup.CurrentPartnerConfig.Prices.TryGetValue(type, out price))
        {
            Debug.LogError("Item not configured: " + type);
            return;
        }
        CallJava(StoreJavaClass, "buyMarketItem", price.productId, GetClientId());
    }

    public void onMarketPurchase(string purchaseJson)
    {
        Dictionary<string, string> purchase = JsonReader.Deserialize<Dictionary<string, string>>(purchaseJson);
        string payload;
        if (!purchase.TryGetValue("payload", out payload) || payload != GetClientId())
        {
            Debug.LogError("Purchase not made by this player: " + purchaseJson);
            return;
        }
        foreach (KeyValuePair<ItemType, ItemPrice> item in PartnerSetup.CurrentPartnerConfig.Prices)
        {
            if (item.Value.productId == purchase["productId"])
            {
                int value = item.Key == ItemType.premium_account ? 1 : IntegrationService.GetItemValue(item.Key);
                int amount = item.Key == ItemType.premium_account ? 1 : Session.IntegrationService.Get(WealthType.RUBIES) + value;
                purchaseCallback(item.Key, amount, value);
                return;
            }
        }
        Debug.LogError("Unknown product bought: " + purchaseJson);
    }

    public void onMarketPurchaseCancelled(string productId)
    {
        Debug.Log("Purchase not paid: " + productId);
        GuiBase.ShowPaymentErrorPopup();
    }

    public override void SyncFriends(string syncData)
    {
        SyncFriendsWithLobby(syncData);
    }

    public override bool IsFriendsSupported()
    {
        return true;
    }

    // The player may sign in with Facebook over the store (the main menu's button).
    public override bool CanLoginWithFacebook()
    {
        return true;
    }

    public override void InviteFriends()
    {
        CallJava(ShareJavaClass, "share", Localization.Get("InviteFriendsTitle"), Localization.Get("InviteFriendsText"), string.Empty);
    }

    public override bool CanShare()
    {
        return true;
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic = false)
    {
        CallJava(ShareJavaClass, "share", shareObject.title, shareObject.message, shareObject.imageUrl);
        base.CallStreamPublish(shareObject, automatic);
    }

    private static void CallJava(string javaClass, string method, params object[] args)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(javaClass))
        {
            jc.CallStatic(method, args);
        }
    }
}
