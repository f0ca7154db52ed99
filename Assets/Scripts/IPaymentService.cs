/*
 * Declares what a partner platform's store and sign-in must answer to: start-up with a purchase
 * callback, an integration callback and a user id, sign-in through an AuthRequest run as a
 * coroutine, prices and purchases by ItemType, friends, wealth changes and income timers, sharing,
 * and notices as the player moves between menu, campaign map and mission. The integration service
 * calls these members and does not care which partner sits behind them.
 */
using System;
using System.Collections;

namespace ZenvaLor.Integrations
{
}

// A partner's store and sign-in, as the integration service uses it.
public interface IPaymentService
{
    void Init(PurchaseCallback purchaseCallback, IntegrationCallback callback, string userid);
    void SetCallback(IntegrationCallback callback);
    /// <summary>
    /// The user id defaults to an empty string, so a caller may leave it out.
    /// </summary>
    void ParseParams(string userid = "");
    bool CanReadPrefs();
    float GetAuthTimeout();
    AuthRequest GetAuthRequest();
    /// <summary>
    /// Sign-in is returned as an IEnumerator, so it spreads over frames while the caller steps it
    /// as a coroutine.
    /// </summary>
    IEnumerator RequestAuthCoroutine(AuthRequest request);
    void OnFirstRun();
    string GetPartnerName();
    string GetItemPrice(ItemType type);
    void Purchase(ItemType type);
    void SyncFriends(string syncData);
    void InviteFriends();
    bool IsFriendsSupported();
    /// <summary>
    /// Both the new value and its change (delta) are passed, so an implementation can report either
    /// one.
    /// </summary>
    void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime);
    void IncomeTimerEnded(WealthType type);
    void SyncWealth();
    void NotifyWhenLivesFull(bool onlyWhenEmpty);
    void ReportHeroLevelUp(MonsterKind monsterKind, int level);
    void ReportCampaignCompleted(Campaign campaign);
    void CallStreamPublish(ShareObject shareObject, bool automatic = false);
    bool CanShare();
    string GetPartnerShareIcon();
    string GetPartnerUrl();
    string GetClientId();
    string GetClientSystemId();
    string GetClientName();
    bool CanLoginWithFacebook();
    bool CanLoginWithOk();
    bool OnExit();
    void OnPause();
    void OnEnteredMenu();
    void OnEnteredCampaignMap();
    void OnEnteredMission();
    void OnLeftCampaignMap();
}
