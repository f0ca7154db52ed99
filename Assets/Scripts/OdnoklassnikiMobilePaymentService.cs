/*
 * Runs an Android social-network login and server authentication through a Java adapter object,
 * along with friend sync and invites. Init stores the callbacks and starts the native login, and
 * the rest arrives as callbacks from Java. OkLoginCallback stores the access token.
 * OkMyInfoCallback reads the profile, builds the hashed auth payload and starts server auth, and
 * OnAuthorized then syncs profile and friends. The two friend callbacks fill friendData and
 * friendsToInvite for later use. A failed login switches the session to another payment system.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;

using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

/// <summary>
/// Shape of one user entry deserialised from adapter JSON, with field names matching the JSON keys.
/// </summary>
public class OkUserInfo {
    public string uid;
    public string first_name;
    public string last_name;
    public string pic_5;
    public string sex;
    public int age;
    public OkUserInfo(){}
}

public class OkFriendsResponse {
    public List<string> uids;
    public OkFriendsResponse(){}
}

internal class OkAndroidPaymentService : ProxyPaymentService
{
    /// <summary>
    /// Constant suffix mixed into the mobile-pass hash in GetMobilePass.
    /// </summary>
    const string MobilePass = "<MOBILE_PASS_SALT>";
    string uid;
    /// <summary>
    /// Base64 of the JSON param dictionary, sent as the data of the auth request.
    /// </summary>
    string data;
    PurchaseCallback okPurchaseCallback;
    IntegrationCallback okIntegrationCallback;
    /// <summary>
    /// Created by OkLoginCallback. OkMyInfoCallback adds ok_mobile_pass to it, so the login
    /// callback must arrive first.
    /// </summary>
    Dictionary<string, string> param;
    /// <summary>
    /// Set from outside. OnAuthorized shows the merge dialog only when both localProgress and
    /// localDescription are present.
    /// </summary>
    public SessionPlayer localProgress;
    public string localDescription;
    public string localHash;
    private Dictionary<string, string> myInfoParams;
    private string friendData;
    private List<FriendInfo> friendsToInvite;
    private AndroidJavaObject okUnityHelper;

    public OkAndroidPaymentService()
    {
    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        okPurchaseCallback = anPurchaseCallback;
        okIntegrationCallback = aCallback;
        Debug.Log("OkMobilePaymentService init()");
        // base.Init is not called here. It waits for OkMyInfoCallback, once the user id is known.
        okUnityHelper = new AndroidJavaObject("com.dalderio.steamdefense.ok.OdnoklassnikiAdapter");
        okUnityHelper.CallStatic("login", Session.CurrentLanguage.ToString());
    }


    public void OkLoginCallback(string accessToken)
    {
        this.param = new Dictionary<string, string>();
        this.param.Add("access_token", accessToken);
    }

    public override bool IsFriendsSupported()
    {
        return true;
    }

    public override string GetPartnerShareIcon()
    {
        return PartnerSetup.Partners[PartnerKind.OkAndroid].PartnerShareIcon;
    }

    public override bool CanShare()
    {
        return true;
    }

    public void OkFailedLoginCallback(string data)
    {
        Debug.Log("Ok login failed");
        // Falls back to the Soomla payment system.
        Session.IntegrationService.SwitchPaymentSystem(PartnerKind.Soomla);
    }

    private string GetMobilePass()
    {
        Debug.Log("ok_mobile_pass for uid:" + this.uid);
        // Hex of the MD5 of access token, then uid, then the constant. It needs the token from
        // OkLoginCallback and the uid from OkMyInfoCallback.
        return WWWRequestEncoder.ByteArrayToHexString(Encryption.Md5(this.param["access_token"]+this.uid+MobilePass));
    }

    public void OkMyInfoCallback(string myInfo) {
        
        // The uid key is required, because the indexer throws if the profile has none.
        Dictionary<string, string> myInfoDictionary = JsonReader.Deserialize<Dictionary<string, string>>(myInfo);
        this.uid = myInfoDictionary["uid"];
        string age;
        if(!myInfoDictionary.TryGetValue("age", out age)) {
            // A missing age becomes -1, so Convert.ToInt32 in SyncMyInfo has a value to parse.
            myInfoDictionary.Add("age", "-1");
        }

        string pic;
        // pic_1 is preferred, then pic_5, and with neither, pic is set to empty. Add throws if the
        // profile already contains a pic key.
        if(!myInfoDictionary.TryGetValue("pic_1", out pic) && !myInfoDictionary.TryGetValue("pic_5", out pic)) {
            myInfoDictionary.Add("pic", string.Empty);
        } else {
            myInfoDictionary.Add("pic", pic);
        }

        // Add throws if this callback runs twice on the same param dictionary, because the key is
        // already present.
        this.param.Add("ok_mobile_pass", GetMobilePass());
        // Order matters: the pass is added before serialising, and base.Init and the uid and data
        // fields are set before GetAuthRequest reads them.
        data = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonWriter.Serialize(param)));
        base.Init(okPurchaseCallback, okIntegrationCallback, this.uid);
        this.myInfoParams = myInfoDictionary;
        AuthRequest request=GetAuthRequest();
        StartCoroutine(RequestAuthCoroutine(request));
    }

    public void SyncMyInfo() {
        // The request is built twice, once for the log. first_name and gender must exist in the
        // profile, or the indexer throws.
        UnityEngine.Debug.Log("Sync my info request:"+JsonWriter.Serialize(Session.IntegrationService.SyncMyInfoRequest(myInfoParams["first_name"], myInfoParams["pic"], myInfoParams["gender"], Convert.ToInt32(myInfoParams["age"]), Session.CurrentLanguage.ToString())));
        StartCoroutine(SendPostRequest(Session.IntegrationService.SyncMyInfoRequest(myInfoParams["first_name"], myInfoParams["pic"], 
            myInfoParams["gender"], Convert.ToInt32(myInfoParams["age"]), Session.CurrentLanguage.ToString()),
            www => { Debug.Log("Sync my info done"); }));
        
    }

    public override void InviteFriends()
    {
        Debug.Log("InviteFriends() called");
        // The panel passes back the checked friends, and their uids are joined with commas: three
        // friends give a,b,c. Nothing is sent when none are checked.
        GuiBase.ShowFriendActionPanel(friendsToInvite, checkedFriends => {
            StringBuilder sb = new StringBuilder(256);
            for(int i=0;i<checkedFriends.Count;++i) {
                FriendInfo friend = checkedFriends[i];
                if(i!=0) {
                    sb.Append(",");
                }
                sb.Append(friend.uid);
            }
            if(sb.Length>0) {
                okUnityHelper.CallStatic("inviteFriendsByUids", sb.ToString());
            }
        });
    }

    public void OkFriendInfoCallback(string uids) {
        // Stored raw until OnAuthorized passes it to SyncFriends.
        friendData = uids;
    }

    public void OkFriendsByDevicesCallback(string friendInfoArray) {
        // Each OkUserInfo is copied into a FriendInfo, and the list is replaced rather than
        // appended to.
        object response = new JsonReader(friendInfoArray).DeserializeArray<OkUserInfo>();
        if (response.GetType().IsArray) {
            friendsToInvite = new List<FriendInfo>();
            foreach(var item in (IEnumerable) response) {
                var responseItem = item as OkUserInfo;
                FriendInfo info = new FriendInfo();
                info.uid = responseItem.uid;
                info.photo = responseItem.pic_5;
                info.name = responseItem.first_name;
                info.lastName = responseItem.last_name;
                friendsToInvite.Add(info);
            }
        }
    }

    public override void OnAuthorized()
    {
        // Only the first partner login posts the save info request and records authorization info.
        // Later logins go straight to syncing.
        if(!Session.IntegrationService.HasLogedInWithPartner())
        {
            Debug.Log("First login with ok");
            StartCoroutine(SendPostRequest(Session.IntegrationService.SaveInfoRequest(),
                request => {
                try
                {
                    SaveLogInfo saveLogInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);
                    // The merge dialog needs both a local description and local progress.
                    // Otherwise only the hashes are logged.
                    if (!string.IsNullOrEmpty(localDescription) && localProgress != null)
                    {
                        Session.IntegrationService.ShowMergeDialog(localProgress, localDescription, saveLogInfo);
                    }
                    Debug.Log("Local save hash: " + localHash + ", remote: " + saveLogInfo.saveHash);
                }
                catch (Error e)
                {
                    UnityEngine.Debug.LogError("Error caught: "+e.error);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Exception:" + e);
                    throw;
                }
            }));
            // Runs right after the request is started, without waiting for its response.
            Session.IntegrationService.SetAuthorizationInfo(JsonWriter.Serialize(new AuthorizationInfo(uid, "ODNOKLASSNIKI_RU")));
        } else {
            Debug.Log("Has already been logged in");
        }
        SyncMyInfo();
        SyncFriends(friendData);
    }

    public override bool CanReadPrefs()
    {
        // Prefs become readable once OkMyInfoCallback has set uid.
        return uid != null;
    }

    public override float GetAuthTimeout()
    {
        return 60f;
    }

    public override AuthRequest GetAuthRequest()
    {
        return new AuthRequestWithData(uid, "oka", data);
    }
    public override string GetPartnerName()
    {
        return "ODNOKLASSNIKI_RU";
    }

    public override void SyncFriends(string syncData)
    {
        // Any exception, including one from malformed JSON, is logged and swallowed. Null or empty
        // syncData does nothing.
        try
        {
            // sync friends
            if (!String.IsNullOrEmpty(syncData))
            {
                List<SyncFriend> friends = new List<SyncFriend>();
                object response = new JsonReader(syncData).DeserializeArray<OkUserInfo>();
                if(response.GetType().IsArray) {
                    foreach(var item in (IEnumerable) response) {
                        var responseItem = item as OkUserInfo;
                        friends.Add(new SyncFriend(responseItem.uid, responseItem.first_name, responseItem.pic_5, responseItem.last_name));
                    }
                    Debug.Log("Will sync " + friends.Count + " friends");
                    // The failure handler ignores errors. On success, the friend list is replaced
                    // with the server's answer.
                    StartCoroutine(Session.IntegrationService.SendPostRequestArray(
                        Session.IntegrationService.SyncFriendsRequest(friends), friends, request =>
                    {
                        Debug.Log("Sync my friends done");
                        GetFriendsResponse syncResponse = WWWRequestEncoder.DecodeResponse<GetFriendsResponse>(request);
                        Session.IntegrationService.UpdateFriends(syncResponse.friends);
                    }, request =>
                    {
                        // ignore errors
                    }));
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public override string GetPartnerUrl()
    {
        return "http://www.odnoklassniki.ru/games/steamdefense-mobile";
    }

    public override bool CanLoginWithOk()
    {
        // Reports both alternative logins as unavailable for this service.
        return false;
    }

    public override bool CanLoginWithFacebook()
    {
        return false;
    }
}
