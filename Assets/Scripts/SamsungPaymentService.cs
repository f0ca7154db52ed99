/*
 * Android store integration that authenticates by device id and asks a Java adapter to buy items,
 * mapping each ItemType to a store product id. Init authenticates first, then creates the adapter
 * and sets its static mode field. Purchase needs Init to have run, and it passes one of two fixed
 * group ids together with the product id.
 */
using System.Collections.Generic;

using UnityEngine;


internal class SamsungPaymentService : StandalonePaymentService
{
	
	/// <summary>
	/// Values for the adapter's static mode field. Init sets the always-OK value.
	/// </summary>
	private const int TEST_ALWAYS_OK = 1;
	private const int TEST_ALWAYS_FAIL = -1;
	private const int PRODUCTION = 0;

	public const string ITEM_TYPE_CONSUMABLE = "00";
	public const string ITEM_TYPE_NON_CONSUMABLE = "01"; 
	public const string ITEM_TYPE_SUBSCRIPTION = "02";
	public const string ITEM_TYPE_ALL = "10";

	/// <summary>
	/// Purchase rejects any type that is missing here. Premium maps to an empty product id.
	/// </summary>
	private Dictionary<ItemType, string> itemTypeToProductId;

	private AndroidJavaObject _samsungUnityHelper;

    public SamsungPaymentService()
        : base()
    {
		itemTypeToProductId = new Dictionary<ItemType, string>() {
			{ItemType.premium_account, ""},
			{ItemType.purchase_25_rubies, "000001010698"},
			{ItemType.purchase_30_rubies, "000001005471"},
			{ItemType.purchase_55_rubies, "000001005472"},
			{ItemType.purchase_120_rubies, "000001005473"},
			{ItemType.purchase_260_rubies, "000001005474"},
			{ItemType.purchase_700_rubies, "000001005475"},
			{ItemType.purchase_1500_rubies, "000001005476"}
			};

    }

	#region implemented abstract members of PaymentService
	public override AuthRequest GetAuthRequest ()
	{
		return new AuthRequest(GlobalSetup.DeviceID, "dua");
	}

	public override void Auth (string userID)
	{
		StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
	}

	public override void InviteFriends ()
	{
		Debug.Log("Inviting friends:" + GetPartnerName());
	}

	public override void ParseParams (string userid = "")
	{
	}

	#endregion

	public override string GetPartnerName ()
	{
		return "SAM";
	}
    public override void OverwriteUserId(string userid)
    {
		return;
    }

	public override void Init (PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
	{
		base.Init (anPurchaseCallback, aCallback, userid);
		Auth(userid);
		Debug.LogWarning("Step 2");

		_samsungUnityHelper = new AndroidJavaObject("com.melnetro.android.SamsungUnityIAP.SamsungUnityAdapter");
		// Purchase calls through this object, so it must be created before any purchase.
		_samsungUnityHelper.SetStatic<int>("mode", TEST_ALWAYS_OK);
	}

	public override void Purchase (ItemType type)
	{
		if (!itemTypeToProductId.ContainsKey(type)){
			Debug.LogError("Item not configured:" + type);
			return;
		}
		Debug.LogWarning("Step 3");
		// Premium uses one fixed group id, and all ruby packs use the other.
		if(type == ItemType.premium_account) {
			_samsungUnityHelper.CallStatic("purchaseItem", "100000101069", itemTypeToProductId[type]);	
		}else {
			_samsungUnityHelper.CallStatic("purchaseItem", "100000101068", itemTypeToProductId[type]);
		}
	}

	public override void OnFirstRun ()
	{
	}

	public override void SyncFriends (string data)
	{
		// no friends in this integration x_X
	}

	public override string GetClientId ()
	{
		return GlobalSetup.DeviceID;
	}

	public override void OnAuthorized ()
	{
	}

	public override Language GetDefaultLanguage ()
	{
		return Language.English;
	}

	#region Callback from Java code
	public void SamsungUnityHelperPurchaseCallback(string jsonPurchaseVO) {

	}

	public void SamsungUnityHelperItemListCallback(string jsonArrayItemVO) {
		Debug.LogWarning("Vermut: " + jsonArrayItemVO);
	}

	#endregion
}
