/*
 * Signs players in through an Android Java adapter and authenticates with the backend by device
 * id; purchases do nothing. Init sets uid to the device id and starts the adapter's login with the
 * current language. The adapter's JSON reply reaches OnLoginSuccess, which starts device auth and
 * syncs the player's name with the backend.
 */
using System;
using System.Collections;
using UnityEngine;


class WeChatPaymentService : StandalonePaymentService
{

    private const string SdkJavaClass = "net.sourceforge.simcpux.WeChatAdapter";
    string uid;

    private static void CallSdkApi(string apiName, params object[] args)
    {
        Debug.Log("Unity3D " + apiName + " calling...");
        using (AndroidJavaClass jc = new AndroidJavaClass(SdkJavaClass))
        {
            jc.CallStatic(apiName, args);
        }
    }

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(uid, "WECHAT");
    }

    public override void Auth(string userID)
    {
        // Ignores userID and uses the uid set in Init.
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        Debug.Log("Init weChatPaymentService");
        base.Init(anPurchaseCallback, aCallback, userid);
        // Set after base.Init, so before login uid is always the device id.
        uid = GlobalSetup.DeviceID;
        CallSdkApi("login", Session.CurrentLanguage.ToString());
    }


    public void OnLoginSuccess(string jsonData)
    {
        // Expects JSON with a name field. The auth request and the info sync run as separate
        // coroutines, so either one may finish first.
        Hashtable hashTable = (Hashtable)JSON.JsonDecode(jsonData);

        Auth(uid);

        SyncMyInfo((string)hashTable["name"]);
    }

    private void SyncMyInfo(String name)
    {
        StartCoroutine(SendPostRequest(Session.IntegrationService.SyncMyInfoRequest(name, 
            String.Empty, String.Empty, -1, Session.CurrentLanguage.ToString()), www => {Debug.Log("Sync my info done"); }));
    }

    public override void Purchase(ItemType type)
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
        return uid;
    }

    public override void ParseParams(string userid = "")
    {
    }

    public override void OnAuthorized()
    {
    }

    public override Language GetDefaultLanguage()
    {
        return Language.English;
    }

    public override string GetPartnerName()
    {
        return "WECHAT";
    }

    public override void OverwriteUserId(string userid)
    {
        uid = userid;
    }

    public override void InviteFriends()
    {
    }
}
