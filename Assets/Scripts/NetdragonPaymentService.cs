/*
 * Handles in-app purchases for an Android partner SDK through static calls on a Java adapter
 * class. Pending purchases are kept as orders in a static table and persisted to PlayerPrefs until
 * they are paid or deleted. Init takes the user id from NetDragonLoader and initialises the base
 * service. It then authenticates, shows the SDK toolbar, and reloads saved orders, asking the SDK
 * to check each one. AddOrder, DeleteOrder and OnPurchaseAndDeleteOrder change the order table and
 * save it. Purchase asks the SDK to charge, and OnPurchase credits the item through the purchase
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using JsonFx.Json;

internal class NetdragonPaymentService : StandalonePaymentService
{
    private const string SDK_JAVA_CLASS = "com.melnetro.nd.NdAdapter";
    /// <summary>
    /// Starts as the device id. CanReadPrefs treats any other value as a sign that a partner user
    /// id has been set.
    /// </summary>
    private string uid = GlobalSetup.DeviceID;

    public NetdragonPaymentService():base()
    {
    }
    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        // The partner uid is taken before the prefs and base init calls, so CanReadPrefs already
        // reflects it during them.
        this.uid = NetDragonLoader.uid;
        Session.IntegrationService.OnCanReadPrefs();
        base.Init(anPurchaseCallback, aCallback, uid);
        this.InitSDK();
        WeChatShare.Init();
        // Orders are loaded last, after InitSDK, because loading calls checkPayment on the SDK for
        // each live order.
        this.LoadPaymentOrders();
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic = false) {
        Share(shareObject);
    }
    void Share(ShareObject shareObject) {
        WeChatShare.Share(shareObject.message);
    }

    private void LoadPaymentOrders() {
        paymentOrders = new Dictionary<string, PaymentOrder>();
        object paymentOrdersObj = JsonReader.Deserialize<List<PaymentOrder>>(PlayerPrefs.GetString(IntegrationService.GetPrefsKeyFor("NdPaymentOrders")));
        // On this early return the dictionary stays allocated but empty, so later AddOrder calls
        // still work.
        if ( paymentOrdersObj == null || !(paymentOrdersObj is List<PaymentOrder>) ) {
            Debug.Log("No orders");
            return;
        }
        List<PaymentOrder> paymentOrderList = (List<PaymentOrder>)paymentOrdersObj;
        foreach(PaymentOrder order in paymentOrderList) {
            // Orders older than ten days are dropped from memory, and they leave prefs at the next
            // SavePaymentOrders. Example: an order created 11 days ago gives an 11-day span, which
            // exceeds TimeSpan.FromDays(10), so it is skipped.
            if (DateTime.UtcNow - order.creationDate > TimeSpan.FromDays(10)){
                Debug.Log("Expired order: " + order);
                continue;
            }
            // Dictionary.Add throws if two stored orders share a serial.
            paymentOrders.Add(order.serial, order);
            Debug.Log("Payment order loaded: " + order);
            // Each surviving order is re-submitted to the SDK's checkPayment call with its serial.
            CallSdkApi("checkPayment", order.serial);

        }
    }

    /// <summary>
    /// Reloads the orders, adds a fixed order, and reloads again, so the log shows the saved JSON
    /// after a round-trip.
    /// </summary>
    internal void TestOrders()
    {
        LoadPaymentOrders();
        string testOrder = "{\"serial\":\"123123123\", \"itemType\":\"purchase_25_rubies\"}";
        AddOrder(testOrder);
        LoadPaymentOrders();
    }
    private void SavePaymentOrders()
    {
        string key = IntegrationService.GetPrefsKeyFor("NdPaymentOrders");
        // Only the values are written, as a JSON list, which matches the List<PaymentOrder> that
        // LoadPaymentOrders reads back.
        string json = JsonWriter.Serialize(paymentOrders.Values);
        Debug.Log("Saved orders as " + json);
        PlayerPrefs.SetString(key, json);
    }

    /// <summary>
    /// Static, so every instance shares one table. It is null until LoadPaymentOrders runs, so
    /// AddOrder and the lookups need Init first.
    /// </summary>
    static Dictionary<string, PaymentOrder> paymentOrders;

    /// <summary>
    /// Expects JSON with string fields serial and itemType. The UTC creation date is stamped here
    /// and drives the ten-day expiry on load. A serial already present makes Add throw before the
    /// save.
    /// </summary>
    public void AddOrder(string orderJsonString)
    {
        JSONObject orderJson = new JSONObject(orderJsonString);
        PaymentOrder order = new PaymentOrder(orderJson.GetField("serial").str, orderJson.GetField("itemType").str);
        order.creationDate = DateTime.UtcNow;
        Debug.Log("Created order: " + order);
        paymentOrders.Add(order.serial, order);
        SavePaymentOrders();
    }

    public void DeleteOrder(string orderJson) {
        JSONObject orderJsonObj = new JSONObject(orderJson);
        RemoveOrderBySerial(orderJsonObj.GetField("serial").str);
    }

    /// <summary>
    /// Credits the item first and then removes the order. An unknown serial is logged by both steps
    /// and credits nothing.
    /// </summary>
    public void OnPurchaseAndDeleteOrder(string serial) {
        ProcessOrder(serial);
        RemoveOrderBySerial(serial);
    }

    private void ProcessOrder(string serial)
    {
        PaymentOrder order;
        if (!paymentOrders.TryGetValue(serial, out order))
        {
            Debug.Log("Non existing order with serial:" + serial);
            return;
        }
        Debug.Log("Found order: " + serial + " item: " + order.itemType);
        // itemType must be an ItemType member name, since OnPurchase parses it with Enum.Parse.
        OnPurchase(order.itemType);
    }

    public void RemoveOrderBySerial(string serial)
    {
        PaymentOrder order;
        if (!paymentOrders.TryGetValue(serial, out order))
        {
            Debug.LogError("Failed to find order with serial:" + serial);
            return;
        }
        Debug.Log("Removed order with serial:" + serial + " itemType:" + order.itemType);
        paymentOrders.Remove(serial);
        SavePaymentOrders();
    }

    public override bool CanReadPrefs()
    {
        return uid != GlobalSetup.DeviceID;
    }

    private void InitSDK()
    {
        Debug.Log("called InitSDK()");
        this.uid = NetDragonLoader.uid;
        // Auth ignores its argument and builds the request from this.uid through GetAuthRequest.
        this.Auth(this.uid);
        CallSdkApi("displayToolbar");
    }
    public override string GetClientSystemId()
    {
        return this.uid;
    }
    public override float GetAuthTimeout()
    {
        return 100f;
    }

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(this.uid, "NETDRAGON");
    }
    public override void Auth(string userID)
    {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }
    public override void Purchase(ItemType type)
    {
        // The indexer throws if the partner config has no price for this type.
        ItemPrice itemPrice = PartnerSetup.CurrentPartnerConfig.Prices[type];
        // Arguments go to the Java method in this order: item type name, a localised title
        // formatted with the total rubies, a fixed string, product id, and price. Premium uses its
        // own localisation key, and every other type uses the purchase_rubies key. Example: 25
        // base plus 5 bonus rubies puts 30 in the title.
        CallSdkApi("purchase", type.ToString(),
            string.Format(Localization.Get(type == ItemType.premium_account?ItemType.premium_account.ToString():ItemType.purchase_rubies.ToString()), (itemPrice.baseRubies + itemPrice.bonusRubies)),
            "gloria-6", itemPrice.productId.ToString(), itemPrice.price.ToString());
    }

    public void OnPurchase(string itemType)
    {
        // Enum.Parse throws on a name that is not an ItemType member.
        ItemType type = (ItemType)Enum.Parse(typeof(ItemType), itemType);
        int itemValue = IntegrationService.GetItemValue(type);
        if (type == ItemType.premium_account)
        {
            // Premium reports an amount of 1 and a delta of 1. Other items report the new ruby
            // total and the added value: 20 rubies held plus an item worth 25 gives (type, 45,
            // 25). State is saved in both branches.
            purchaseCallback(type, 1, 1);
            Session.IntegrationService.SaveCurrentState(string.Empty);
        }
        else
        {
            purchaseCallback(type, Session.IntegrationService.Get(WealthType.RUBIES) + itemValue, itemValue);
            Session.IntegrationService.SaveCurrentState(string.Empty);
        }
    }


    public override void OnFirstRun()
    {
    }
    public override void SyncFriends(string syncData)
    {
    }
    public override string GetClientId()
    {
        return this.uid;
    }
    public override void ParseParams(string userid = "")
    {
    }
    public override Language GetDefaultLanguage()
    {
        return Language.Chinese;
    }
    public override string GetPartnerName()
    {
        return "NETDRAGON";
    }
    public override void OverwriteUserId(string userid)
    {
        this.uid = userid;
    }

    public override void InviteFriends()
    {
    }

    public override string GetItemPrice(ItemType type)
    {
        return string.Format(Localization.Get("netdragon_item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }





    /// <summary>
    /// Opens the Java class for each call and disposes it afterwards. The API name is used as the
    /// name of a static Java method, and the args are passed through to it. AndroidJavaClass needs
    /// an Android player.
    /// </summary>
    private static void CallSdkApi(string apiName, params object[] args)
    {
        Debug.Log("Unity3D " + apiName + " calling...");
        using (AndroidJavaClass adapterClass = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            adapterClass.CallStatic(apiName, args);
        }
    }

    public override bool OnExit()
    {
        CallSdkApi("exitFromGame");
        return false;
    }

    public override void OnPause()
    {
        CallSdkApi("onPause");
    }

   public override void OnAuthorized()
    {
        base.OnAuthorized();
        StartCoroutine(AcceptServerIncome());
    }
}
