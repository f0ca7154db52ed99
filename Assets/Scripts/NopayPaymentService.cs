/*
 * Offline integration that authorises without a server request and sells rubies or the premium
 * account for in-game gold. Init stores the purchase callback and starts a coroutine that, after a
 * short wait, marks the integration ready. The coroutine then reports success to the integration
 * callback and grants the premium enchant. Purchase spends gold through the session player and
 * reports the new ruby total to the stored callback. Friends arrive as type-hinted JSON.
 */
using System.Collections;
using System.Xml.Serialization;

using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

internal class NopayPaymentService : StandalonePaymentService
{
    /// <summary>
    /// Set in Init so Purchase can call it directly.
    /// </summary>
    PurchaseCallback callback;

    public NopayPaymentService():base()
    {
    }

    void OnApplicationQuit()
    {
        
    }


    public override AuthRequest GetAuthRequest()
    {
        // Auth here never builds a request, so none is supplied.
        return null;
    }
    public override void Auth(string userID)
    {
        StartCoroutine(FakeAuth());
    }

    IEnumerator FakeAuth()
    {
        // Waiting makes the readiness steps run after Init has returned, because StartCoroutine
        // returns at the first yield.
        yield return new WaitForSeconds(0.1f);
        Session.IntegrationService.Ready = true;
        integrationCallback.OnAuthorizationSuccessSaveReady();
        OnAuthorized();
    }


    public override void InviteFriends()
    {
        Debug.Log("Inviting friends:" + GetPartnerName());
    }
    public override void ParseParams(string userid="")
    {
    }


    public override string GetPartnerName()
    {
        return "NOPAY";
    }

    public override void OverwriteUserId(string userid)
    {

    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(anPurchaseCallback, aCallback, userid);
        this.callback=anPurchaseCallback;
        Auth(userid);
    }
    public override void Purchase(ItemType type)
    {
        // The price is cast to an int amount of gold, so any fractional part is dropped. If
        // ConsumeGold fails, the not-enough-gold popup is shown and nothing is credited.
        if (Session.sessionPlayer.ConsumeGold((int)PartnerSetup.CurrentPartnerConfig.Prices[type].price))
        {
            switch (type)
            {
                case ItemType.premium_account:
                    callback(type, 1, 1);
                    break;
                default:
                    // The reported balance is current rubies plus the item value: 20 held plus 25
                    // gives 45, with 25 as the delta.
                    callback(type, Session.IntegrationService.Get(WealthType.RUBIES) + IntegrationService.GetItemValue(type), IntegrationService.GetItemValue(type));
                    GuiBase.ShowSmallItemPopup("ruby-icon", string.Format(Localization.Get("GotRubies"), IntegrationService.GetItemValue(type)));
                    break;
            }
        }
        else
        {
            GuiBase.ShowDefaultIngamePopup(null, typeof(NotEnoughGoldPopup));
        }
    }
    public override void OnFirstRun()
    {
        // New players start with 5 lives and 20 rubies.
        Session.IntegrationService.Set(WealthType.LIVES, 5);
        Session.IntegrationService.Set(WealthType.RUBIES, 20);
    }

    public override void SyncFriends(string syncData)
    {
        JsonReaderSettings settings = new JsonReaderSettings();
        settings.AllowUnquotedObjectKeys = true;
        // The _t key carries type hints that tell JsonFx which class to build, and unquoted object
        // keys are accepted.
        settings.TypeHintName = "_t";
        JsonReader reader = new JsonReader(syncData, settings);
        object result = reader.Deserialize();
        // An Error object produced by deserialising is thrown rather than returned.
        if(result is Error)
        {
            throw(result as Error);
        }
        // Only a non-empty array updates friends. Null, non-array or empty input leaves them as
        // they were.
        if (result!=null && result.GetType().IsArray)
        {
            SyncFriend[] friendsList = (SyncFriend[])result;
            if(friendsList.Length>0)
            {
                List<SyncFriend> friends=new List<SyncFriend>(result as SyncFriend[]);
                Session.IntegrationService.UpdateFriends(friends);
                Session.IntegrationService.OnFriendsReceived();
            }
        }
    }

    public override string GetClientId()
    {
        return GlobalSetup.DeviceID;
    }

    public override void OnAuthorized()
    {
        // Every successful authorisation grants the premium enchant. The base OnAuthorized is not
        // called.
        Session.IntegrationService.GiveEnchant(WealthType.PREMIUM_ACCOUNT);
    }

    public override Language GetDefaultLanguage()
    {
        return Language.English;
    }

    public override string GetItemPrice(ItemType type)
    {
        return string.Format(Localization.Get("no_item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }
}
