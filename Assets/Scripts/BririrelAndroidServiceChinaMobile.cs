/*
 * Connects the game's integration layer to an Android host activity through Unity's Java bridge,
 * for the partner tagged "BRIRIREL". Init stores the current activity and then passes the stored
 * login JSON straight to OnLogin. OnLogin fills uid and the player's profile, then starts device
 * authentication in a coroutine. After authorization the Java side is asked for the friend list,
 * whose JSON is handled by OnListFriends. Purchases go out through Purchase and are credited in
 * OnPurchased; every Java call uses the activity field, so Init must run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class BririrelAndroidServiceChinaMobile : StandalonePaymentService
{
    /// <summary>
    /// Partner user id from the login JSON; GetAuthRequest reads it, so it must be set before Auth
    /// runs.
    /// </summary>
    private string uid;
    private string data;
    private AndroidJavaObject activity;

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(uid, "BRIRIREL");
    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(anPurchaseCallback, aCallback, userid);
        // Unity's usual route to the running Android activity; kept because the invite, share,
        // purchase and friend calls all go through it.
        activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        Debug.LogWarning("Login");
        // Login runs synchronously inside Init, so authentication starts as soon as the service is
        // initialised.
        OnLogin(QihoLoader.loginData);
    }

    public override void Auth(string userID)
    {
        // The userID argument is not used; the request is built from the uid field set by OnLogin.
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    /// <summary>
    /// Expects a JSON object with "id", "nick", "name" and "avatar"; a missing key gives null from
    /// the Hashtable lookup, while a non-string value throws on the cast.
    /// </summary>
    public void OnLogin(string logindata)
    {
        Debug.Log("OnLogin:" + logindata);

        Hashtable hash = (Hashtable)JSON.JsonDecode(logindata);
        uid = (string)hash["id"];
        data = (string)hash["nick"];

        Session.IntegrationService.myInfo = new FriendInfo()
        {
            name = (string)hash["name"],
            lastName = (string)hash["nick"],
            photo = (string)hash["avatar"],
            uid = (string)hash["id"]
        };

        // Must follow the uid assignment, because the auth request is built from that field.
        Auth(uid);
    }


    public override void InviteFriends()
    {
        Debug.Log("Inviting friends:" + GetPartnerName());
        // The Java method is dispatched onto the Android UI thread rather than called from Unity's
        // thread.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            Debug.Log("Calling inviteFriends...");
            activity.Call("inviteFriends");
            Debug.Log("Done Calling inviteFriends.");
        }));
    }

    public override float GetAuthTimeout()
    {
        return 999;
    }

    public override void ParseParams(string userid = "")
    {
    }

    public override void CallStreamPublish(ShareObject shareObject, bool isAutomatic = false)
    {
        Utils.SetFullscreen(false);
        // Passes the type name, image URL, title and message to the Java "share" method as four
        // strings, in that order.
        activity.Call("share", new[] {shareObject.type.ToString(), shareObject.imageUrl, shareObject.title, shareObject.message});
    }

    public override string GetPartnerName()
    {
        return "BRIRIREL";
    }

    public override void OverwriteUserId(string userid)
    {
    }

    public override void Purchase(ItemType type)
    {
        Debug.LogWarning("Step 2, type: " + type);
        // Sends the item type name, the price as a string twice, and an empty string to the Java
        // "purchase" method.
        activity.Call("purchase", new[] { type.ToString(), Session.IntegrationService.GetItemPriceFloat(type).ToString(), Session.IntegrationService.GetItemPriceFloat(type).ToString(), string.Empty });
    }

    /// <summary>
    /// Takes an ItemType member name; Enum.Parse throws if the name matches no member.
    /// </summary>
    public void OnPurchased(string itemType)
    {
        var type = (ItemType)System.Enum.Parse(typeof(ItemType), itemType);
        var amount = IntegrationService.GetItemValue(type);
        // Premium purchases report the fixed values 1 and 1. Other items report the new ruby total
        // and the amount added, e.g. 100 rubies held plus a 50-ruby item gives (type, 150, 50).
        if (type == ItemType.premium_account)
        {
            purchaseCallback(type, 1, 1);
        }
        else
        {
            purchaseCallback(type, Session.IntegrationService.Get(WealthType.RUBIES) + amount, amount);
        }
    }

    private void OnDisable()
    {
    }

    public override void OnFirstRun()
    {
    }

    public override void SyncFriends(string syncData)
    {
    }

    public override string GetClientId()
    {
        return GlobalSetup.DeviceID;
    }

    public override void OnAuthorized()
    {
        Debug.Log("OnAuthorized!");
        // The friend list is requested only after authorization; its JSON is read by
        // OnListFriends.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            Debug.Log("Calling friends...");
            activity.Call("listFriends");
        }));
    }

    public override Language GetDefaultLanguage()
    {
        return Language.Chinese;
    }

    public void OnListFriends(string friendsJson)
    {
        Debug.Log("Friends:" + friendsJson);
        // Expects a "data" array of objects with "nick", "avatar" and "qid"; if "data" is absent,
        // the friend list is left unchanged.
        Hashtable hash = (Hashtable)JSON.JsonDecode(friendsJson);
        var data = (ArrayList)hash["data"];
        if (data != null)
        {
            var friends = new List<FriendInfo>();
            foreach (Hashtable item in data)
            {
                var friend = new FriendInfo()
                    {
                        name = (string)item["nick"],
                        photo = (string)item["avatar"],
                        uid = (string)item["qid"]
                    };
                friends.Add(friend);
            }
            Session.IntegrationService.UpdateFriends(friends);
        }
    }

    public override string GetItemPrice(ItemType type)
    {
        // Fills the localized item-name template with the float price.
        return string.Format(Localization.Get("sod_item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }
}
