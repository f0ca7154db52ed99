/*
 * Sells items through an Android Java payment adapter and authenticates with the backend by device
 * id. Init authenticates, creates the adapter and sets its static mode to PRODUCTION. Purchase
 * passes the item type name and uid to the adapter. The adapter's answer arrives in
 * WildTangetUnityHelperPurchaseCallback, which parses the type back into an ItemType and reports
 * the amounts through purchaseCallback.
 */
using System;
using UnityEngine;

class WildTangentPaymentService : StandalonePaymentService
{
    /// <summary>
    /// Values for the adapter's static mode field; Init writes PRODUCTION (0).
    /// </summary>
    const int TEST_ALWAYS_OK = 1;
    const int TEST_ALWAYS_FAIL = -1;
    const int PRODUCTION = 0;

    private AndroidJavaObject wildTangetUnityHelper;

    string uid;

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(uid, "WILDTANGENT");
    }

    public override void Auth(string userID)
    {
        // uid is set to the device id here, before the request is built.
        uid = GlobalSetup.DeviceID;
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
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
        return "WIT";
    }

    public override void OverwriteUserId(string userid)
    {
        Debug.Log("Overwrite uid: " + userid);
    }

    public override void InviteFriends()
    {
        Debug.Log("Invite friends");
    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(anPurchaseCallback, aCallback, userid);
        Auth(userid);

        //initialize conversion mode
        Debug.LogWarning("Step 1");
        // Purchase uses this object, so Init must run before any purchase.
        wildTangetUnityHelper = new AndroidJavaObject("com.melnetro.wtigp.WildTangentPaymentAdapter");
        wildTangetUnityHelper.SetStatic<int>("mode", PRODUCTION);
    }

    public override void Purchase(ItemType type)
    {
        Debug.LogWarning("Step 2, type: " + type);
        // CallStatic on the instance invokes a static Java method.
        wildTangetUnityHelper.CallStatic("processPayment", type.ToString(), uid);
    }

    public void WildTangetUnityHelperPurchaseCallback(String paymentType)
    {
        Debug.Log("PaymentType: " + paymentType);

        ItemType type;
        try
        {
            // Enum.Parse is case-sensitive and throws for an unknown name. The exception is then
            // logged and no purchase callback is made.
            type = (ItemType)Enum.Parse(typeof(ItemType), paymentType);

        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            return;
        }

        switch (type)
        {
            case ItemType.premium_account:
                // premium_account reports TEST_ALWAYS_OK (1) for both amount arguments.
                purchaseCallback(type, TEST_ALWAYS_OK, TEST_ALWAYS_OK);
                break;

            default:
                // Other types report the new rubies total and the item value: 500 rubies and a
                // 100-ruby item give (type, 600, 100).
                int bonus = IntegrationService.GetItemValue(type);
                purchaseCallback(type, Session.IntegrationService.Get(WealthType.RUBIES) + bonus, bonus);
                break;
        }
    }
}
