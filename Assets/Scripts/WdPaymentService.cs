/*
 * Connects the game to another Android SDK through a Java adapter class for login and payment,
 * with backend auth from the base service. Init calls the adapter's init and then login. The
 * adapter's reply reaches LoginCallback, which stores uid, nick and token and starts backend auth.
 * OnAuthorized then takes the backend id, starts a periodic wealth sync and sends the nickname.
 * Purchase creates a backend payment first and calls the adapter's pay only after the backend
 * returns external info. A separate coroutine logs the rubies balance every 10 s.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class WdPaymentService : AbstractPaymentService
{

    /// <summary>
    /// nick and token are set only by LoginCallback: token becomes the auth data and nick the
    /// synced display name.
    /// </summary>
    private string nick;
    private string token;

    private static String SDK_JAVA_CLASS = "com.wandoujia.wdpaydemo2.wdj.WdPayAdapter";

    string uid = GlobalSetup.DeviceID;

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        // Init does not authenticate; backend auth starts only in LoginCallback.
        base.Init(anPurchaseCallback, aCallback, userid);

        InitSDK();
        WeChatShare.Init();
        StartCoroutine(PrintMoney());
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic = false)
    {
        Share(shareObject);
    }

    private void Share(ShareObject shareObject)
    {
        WeChatShare.Share(shareObject.message);
    }

    private IEnumerator PrintMoney()
    {
        // Logs the balance every 10 s for as long as the component runs coroutines.
        while (true)
        {
            yield return new WaitForSeconds(10);
            Debug.Log("Current rubies amount: " + Session.IntegrationService.Get(WealthType.RUBIES));
        }
    }

    private void InitSDK()
    {
        // init is called before login, in that order, on the adapter.
        callSdkApi("init");
        callSdkApi("login");
    }

    public override float GetAuthTimeout()
    {
        // Overrides the base auth timeout with 999, in whatever unit the base class uses.
        return 999;
    }

    public void LoginCallback(string data)
    {
        Debug.Log("LoginCallback: " + data);
        // Expects JSON with uid, nick and token. uid goes through ToString, so a numeric uid also
        // works, while nick and token must decode as strings.
        Hashtable hashTable = (Hashtable)JSON.JsonDecode(data);

        uid = hashTable["uid"].ToString();
        nick = (String)hashTable["nick"];
        token = (String)hashTable["token"];

        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    public override void OnAuthorized()
    {
        Debug.Log("Authorized!");
        uid = Session.IntegrationService.LoginData.data; ;
        Session.IntegrationService.OnCanReadPrefs();
        StartCoroutine(SyncWealthCoroutine());
        SyncMyInfo(nick);
    }

    private void SyncMyInfo(String name)
    {
        StartCoroutine(SendPostRequest(Session.IntegrationService.SyncMyInfoRequest(name,
            String.Empty, String.Empty, -1, Session.CurrentLanguage.ToString()), www => { Debug.Log("Sync my info done"); }));
    }

    public override AuthRequest GetAuthRequest()
    {
        // Sends uid, the tag "wdj", and the SDK token as data.
        return new AuthRequestWithData(uid, "wdj", token);
    }

    public override void Auth(string userID)
    {
        // Does nothing; the auth request is started from LoginCallback once credentials are known.
        return;
    }

    public override void Purchase(ItemType type)
    {
        ItemPrice price = PartnerSetup.CurrentPartnerConfig.Prices[type];
        InitPayment payment = InitPaymentRequest();

        if (payment == null)
        {
            return;
        }

        payment.type = type.ToString();
        Utils.SetFullscreen(false);

        ProcessPayment(payment, delegate(string externalInfo)
        {
            if (externalInfo != null)
            {
                // The title is the localized text for premium_account or, for any other type, for
                // purchase_rubies, with base plus bonus rubies filled in (100 + 20 gives 120). The
                // type name, external info and price follow in that order.
                callSdkApi("pay", String.Format(Localization.Get(type == ItemType.premium_account ? ItemType.premium_account.ToString() : ItemType.purchase_rubies.ToString()), price.baseRubies + price.bonusRubies), type.ToString(), externalInfo, price.price);
            }
        });
    }

    public InitPayment InitPaymentRequest()
    {
        InitPayment initPayment = new InitPayment("WDJ");

        try
        {
            Session.IntegrationService.WrapRequest(initPayment);

            return initPayment;
        }
        catch (Exception ex)
        {
            Debug.LogError("Error:" + ex);
        }
        return null;
    }

    private static void callSdkApi(string apiName, params object[] args)
    {
        Debug.Log("Unity3D " + apiName + " calling...");
        using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            jc.CallStatic(apiName, args);
        }
    }

    protected void ProcessPayment(InitPayment payment, Action<string> onSuccess)
    {
        // Posts the payment and passes the decoded externalLink, which may be null, to onSuccess.
        // A null result or an Error is only logged.
        StartCoroutine(SendPostRequest(payment, delegate(WWWRequest request)
        {
            try
            {
                Payment processedPayment = WWWRequestEncoder.DecodeResponse<Payment>(request);

                if (processedPayment != null)
                {
                    onSuccess(processedPayment.externalLink);
                }
                else
                {
                    Debug.Log("Failed to process a payment");
                }
            }
            catch (Error ex)
            {
                Debug.Log("Error when processing payments:" + ex);
                Debug.Log("Response:" + request.www.ResponseText());
            }
        }));
    }

    public override bool CanReadPrefs()
    {
        // Prefs are readable only once uid differs from the device id, after OnAuthorized or
        // OverwriteUserId.
        return uid != GlobalSetup.DeviceID;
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

    public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime)
    {
    }

    public override void ParseParams(string userid = "")
    {
    }

    public override void IncomeTimerEnded(WealthType wealthType)
    {
        Session.IntegrationService.RemoveNextIncome(wealthType);
    }

    private IEnumerator SyncWealthCoroutine()
    {
        while (true)
        {
            // Waits 1 s, syncs, then waits 20 s, so syncs run 21 s apart.
            yield return new WaitForSeconds(1);
            SyncWealth();
            yield return new WaitForSeconds(20);
        }
    }

    public override Language GetDefaultLanguage()
    {
        return Language.Chinese;
    }

    public override void InviteFriends()
    {
    }

    public override string GetPartnerName()
    {
        return "WDJ";
    }

    public override void OverwriteUserId(string userid)
    {
        uid = userid;
    }

}
