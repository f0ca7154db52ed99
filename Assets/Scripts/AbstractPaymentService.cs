using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// What every partner's payment service shares: the lobby sign-in (RequestAuthCoroutine), the wealth
// the lobby keeps (SyncWealth: rubies, lives and when the next life comes), shares and achievements
// reported to the lobby. Partners put their store and sign-in SDK calls in the subclasses.
public abstract class AbstractPaymentService : MonoBehaviour, IPaymentService
{
    protected PurchaseCallback purchaseCallback;
    protected IntegrationCallback integrationCallback;
    private float fullLivesSeconds;
    private float fullLivesSince;

    public virtual void Init(PurchaseCallback aPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        purchaseCallback = aPurchaseCallback;
        integrationCallback = aCallback;
    }

    public void SetCallback(IntegrationCallback aCallback)
    {
        integrationCallback = aCallback;
    }

    public abstract AuthRequest GetAuthRequest();
    public abstract void Auth(string userID);
    public abstract void InviteFriends();
    public abstract void ParseParams(string userid = "");
    public abstract string GetPartnerName();
    public abstract void OverwriteUserId(string userid);
    public abstract void Purchase(ItemType type);
    public abstract void OnFirstRun();
    public abstract void SyncFriends(string syncData);
    public abstract string GetClientId();
    public abstract void OnAuthorized();
    public abstract Language GetDefaultLanguage();

    public virtual bool CanReadPrefs()
    {
        return true;
    }

    public virtual float GetAuthTimeout()
    {
        return 30f;
    }

    public virtual string GetItemPrice(ItemType type)
    {
        return string.Format(Localization.Get("item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }

    public virtual string GetClientSystemId()
    {
        return GetClientId();
    }

    public virtual string GetClientName()
    {
        return PlayerPrefs.GetString("login");
    }

    public virtual bool IsFriendsSupported()
    {
        return false;
    }

    public virtual bool CanShare()
    {
        return false;
    }

    public virtual string GetPartnerShareIcon()
    {
        return PartnerSetup.CurrentPartnerConfig.PartnerShareIcon;
    }

    public virtual string GetPartnerUrl()
    {
        return string.Empty;
    }

    public virtual bool CanLoginWithFacebook()
    {
        return false;
    }

    public virtual bool CanLoginWithOk()
    {
        return false;
    }

    public virtual bool OnExit()
    {
        return true;
    }

    // Wealth is kept before the game is left in the background.
    public virtual void OnPause()
    {
        Session.IntegrationService.SaveCurrentState();
    }

    // Hooks for partners whose SDK shows its own buttons over the game.
    public virtual void OnEnteredMenu()
    {
    }

    public virtual void OnEnteredCampaignMap()
    {
    }

    public virtual void OnEnteredMission()
    {
    }

    public virtual void OnLeftCampaignMap()
    {
    }

    // A life spent: once the lobby has it (the transaction goes out this frame), it says when the
    // next life comes.
    public virtual void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime)
    {
        if (type == WealthType.LIVES && delta < 0)
        {
            StartCoroutine(SyncWealthNextFrame());
        }
    }

    private IEnumerator SyncWealthNextFrame()
    {
        yield return null;
        SyncWealth();
    }

    // The lobby has given the life meanwhile: its count and the next timer come from it.
    public virtual void IncomeTimerEnded(WealthType wealthType)
    {
        Session.IntegrationService.RemoveNextIncome(wealthType);
        SyncWealth();
    }

    public virtual void NotifyWhenLivesFull(bool onlyWhenEmpty)
    {
        IntegrationService service = Session.IntegrationService;
        int lives = service.Get(WealthType.LIVES);
        if (service.IsPremiumAccount() || lives >= RubySetup.MaxLives || (onlyWhenEmpty && lives > 0))
        {
            return;
        }
        float left = fullLivesSeconds - (Time.realtimeSinceStartup - fullLivesSince);
        if (left > 0)
        {
            Notifications.Schedule(Localization.Get("LivesFullNotification"), left);
        }
    }

    public virtual void ReportHeroLevelUp(MonsterKind monsterKind, int level)
    {
        Report(new UnlockAchievementRequest("hero_" + monsterKind.ToString().ToLower(), level));
    }

    public virtual void ReportCampaignCompleted(Campaign campaign)
    {
        Report(new UnlockAchievementRequest(campaign.ToString().ToLower() + "_completed", 1));
    }

    // The lobby keeps what was shared; partners with a share dialog show it as well.
    public virtual void CallStreamPublish(ShareObject shareObject, bool automatic = false)
    {
        StartCoroutine(SendPostRequest(Session.IntegrationService.ShareUnlockRequest(GetPartnerName(), shareObject), www => { }));
    }

    private void Report(Request request)
    {
        if (Session.IntegrationService.IsAuthorized())
        {
            Session.IntegrationService.WrapRequest(request);
            StartCoroutine(SendPostRequest(request, www => { }));
        }
    }

    protected IEnumerator SendPostRequest(Request request, Action<WWWRequest> callback)
    {
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
        if (www == null)
        {
            yield break;
        }
        yield return StartCoroutine(www.www.WaitForResponse());
        if (www.www.exception != null)
        {
            Debug.Log("Failed to process request to " + request.url + " error:" + www.www.exception);
        }
        callback(www);
    }

    // Signs in to the lobby: the answer's token signs every later request; bonuses, gifts and the
    // gift timer come with it.
    public IEnumerator RequestAuthCoroutine(AuthRequest request)
    {
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
        if (www == null)
        {
            yield break;
        }
        yield return StartCoroutine(www.www.WaitForResponse());
        LoginData loginData;
        try
        {
            loginData = WWWRequestEncoder.DecodeResponse<LoginData>(www);
        }
        catch (Error e)
        {
            Debug.LogWarning("Sign-in refused: " + e.error);
            integrationCallback.OnLoginFailed(e.error);
            yield break;
        }
        if (loginData == null)
        {
            integrationCallback.OnConnectionFailed("No answer from " + request.url);
            yield break;
        }
        IntegrationService service = Session.IntegrationService;
        if (loginData.giftSeconds > 0)
        {
            loginData.giftTimer = new Timer(loginData.giftSeconds);
        }
        service.LoginData = loginData;
        service.CurrentAuth = new AuthData(loginData.loginToken);
        Debug.Log("Signed in to the lobby as " + loginData.data);
        if (loginData.gifts != null && loginData.gifts.Count > 0)
        {
            service.AddGifts(loginData.gifts);
        }
        OnAuthorized();
        // Signed in: the lobby is pinged from now on (new bonuses, gifts, commands).
        service.OnAuthorizationSuccessSaveReady();
    }

    // Hands the lobby the partner's friends (a JSON list of SyncFriend); those who play come back as
    // the player's friends.
    protected void SyncFriendsWithLobby(string syncData)
    {
        List<SyncFriend> friends = JsonFx.Json.JsonReader.Deserialize<List<SyncFriend>>(syncData);
        if (friends == null || friends.Count == 0)
        {
            return;
        }
        IntegrationService service = Session.IntegrationService;
        StartCoroutine(service.SendPostRequestArray(service.SyncFriendsRequest(friends), friends, www =>
        {
            GetFriendsResponse response = WWWRequestEncoder.DecodeResponse<GetFriendsResponse>(www);
            if (response != null)
            {
                service.UpdateFriends(response.friends);
            }
        }, www => Debug.Log("Friends not synced: " + www)));
    }

    // Takes the wealth the lobby keeps, and when the next life comes.
    public void SyncWealth()
    {
        StartCoroutine(SendPostRequest(Session.IntegrationService.GetWealthRequest(), www =>
        {
            WealthInfo info = WWWRequestEncoder.DecodeResponse<WealthInfo>(www);
            if (info == null)
            {
                return;
            }
            IntegrationService service = Session.IntegrationService;
            foreach (KeyValuePair<WealthType, int> pair in info.wealth)
            {
                service.Set(pair.Key, pair.Value);
            }
            if (info.nextLifeSeconds > 0)
            {
                service.SetSecondsTilNextIncome(WealthType.LIVES, info.nextLifeSeconds);
            }
            else
            {
                service.RemoveNextIncome(WealthType.LIVES);
            }
            fullLivesSeconds = info.fullLivesSeconds;
            fullLivesSince = Time.realtimeSinceStartup;
            service.SaveCurrentState();
        }));
    }

    protected IEnumerator AcceptServerIncome()
    {
        while (true)
        {
            SyncWealth();
            yield return new WaitForSeconds(60f);
        }
    }
}
