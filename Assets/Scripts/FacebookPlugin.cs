/*
 * Signs in with the Android Facebook SDK and then with the lobby. Init asks the SDK to log in;
 * OnFacebookLogin keeps the user id, token and first name and calls Auth, and GetAuthRequest
 * builds the lobby request from that id and token. A failed login switches the payment system to
 * Soomla. OnAuthorized, on the first partner sign-in, compares the account's save with the local
 * one, and every time syncs the player's info and asks the SDK for friends, which go on to the
 * lobby. Invites and shares are static calls into the SDK class.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

// Facebook sign-in (the Facebook SDK, Java class JavaClass) laid over the store service. The SDK
// answers Login with OnFacebookLogin (user_id, access_token, first_name, last_name) or
// OnFacebookLoginFailed, and GetFriends with OnFacebookFriends (a JSON list of SyncFriend). On the
// first sign-in the local and the account's saves are offered to choose from.
public class FacebookPlugin : ProxyPaymentService
{
    private const string JavaClass = "com.facebook.unity.FB";
    /// <summary>
    /// The local save offered in the merge dialog; it is only offered when progress and description
    /// are both set and its hash differs from the account's.
    /// </summary>
    public SessionPlayer localProgress;
    public string localDescription;
    public string localHash;
    private string uid;
    private string accessToken;
    private string firstName;

    public override void Init(PurchaseCallback aPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(aPurchaseCallback, aCallback, userid);
        CallJava("Login", "public_profile,user_friends");
    }

    public void OnFacebookLogin(string loginJson)
    {
        Dictionary<string, string> login = JsonReader.Deserialize<Dictionary<string, string>>(loginJson);
        // The indexer throws when user_id or access_token is missing; first_name is optional and
        // stays null without one.
        uid = login["user_id"];
        accessToken = login["access_token"];
        login.TryGetValue("first_name", out firstName);
        Auth(uid);
    }

    public void OnFacebookLoginFailed(string error)
    {
        Debug.Log("Facebook login failed: " + error);
        Session.IntegrationService.SwitchPaymentSystem(PartnerKind.Soomla);
    }

    public override AuthRequest GetAuthRequest()
    {
        // Uses the id and token of the last successful login, null before one.
        return new AuthRequestWithData(uid, "fb", accessToken);
    }

    public override string GetPartnerName()
    {
        return "FACEBOOK";
    }

    public override void OnAuthorized()
    {
        IntegrationService service = Session.IntegrationService;
        // Only before the first partner sign-in: the account's save info is fetched, and the
        // authorization info is stored right away, without waiting for that answer.
        if (!service.HasLogedInWithPartner())
        {
            StartCoroutine(SendPostRequest(service.SaveInfoRequest(), www =>
            {
                try
                {
                    SaveLogInfo saveLogInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(www);
                    // Equal hashes mean the account already holds the local save, so no choice is
                    // offered.
                    if (saveLogInfo != null && localProgress != null && !string.IsNullOrEmpty(localDescription) && saveLogInfo.saveHash != localHash)
                    {
                        service.ShowMergeDialog(localProgress, localDescription, saveLogInfo);
                    }
                }
                catch (Error e)
                {
                    // The lobby's error answer is only logged; sign-in goes on.
                    Debug.Log("No save of the Facebook account: " + e.error);
                }
            }));
            service.SetAuthorizationInfo(JsonWriter.Serialize(new AuthorizationInfo(uid, GetPartnerName())));
        }
        // Sent on every authorization; only the first name and the current language are filled.
        StartCoroutine(SendPostRequest(service.SyncMyInfoRequest(firstName, string.Empty, string.Empty, -1, Session.CurrentLanguage.ToString()), www => { }));
        CallJava("GetFriends");
    }

    public void OnFacebookFriends(string friendsJson)
    {
        SyncFriends(friendsJson);
    }

    public override void SyncFriends(string syncData)
    {
        SyncFriendsWithLobby(syncData);
    }

    public override bool IsFriendsSupported()
    {
        return true;
    }

    public override void InviteFriends()
    {
        CallJava("AppRequest", Localization.Get("InviteFriendsText"));
    }

    public override bool CanShare()
    {
        return true;
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic = false)
    {
        // The SDK posts the share first, then the base service handles it with the same automatic
        // flag.
        CallJava("FeedShare", shareObject.GetOgUrl(), shareObject.name, shareObject.title, shareObject.imageUrl);
        base.CallStreamPublish(shareObject, automatic);
    }

    private static void CallJava(string method, params object[] args)
    {
        // A fresh AndroidJavaClass is made and disposed for each call, which needs the Android
        // player.
        using (AndroidJavaClass jc = new AndroidJavaClass(JavaClass))
        {
            jc.CallStatic(method, args);
        }
    }
}
