/*
 * Connects the game to a partner payment service and to the lobby server. It signs the player in,
 * decides between the local save and the server save, keeps player wealth in encrypted player
 * prefs, and reports wealth changes as transactions. It also runs pings, chat, friends, bonus and
 * gift popups, duels and ranked matchmaking. Startup runs through StartSystemCoroutine, which
 * picks a lobby host, then Init, which creates the payment service, then InitSystemCoroutine,
 * which waits for auth and settles on a save before reporting ready to the callback. Most server
 * calls come from small builders that return null without currentAuth, and SendPostRequest then
 * sends nothing. The save hashes in saveState, the transaction queue and playerWealth are the
 * shared state that the save, wealth and report paths read and persist through SaveToPrefs and
 * ReadPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using HTTP;
using JsonFx;
using JsonFx.Json;
using UnityEngine;

#pragma warning disable 0642
/// <summary>
/// Implements PlayerWealth on top of the ServerSynchronizedWealth field, and IntegrationCallback
/// mostly by forwarding to the callback given to Init. The services created in Init and
/// ReInitPayments receive this instance as their callback, so their notifications come back through
/// the Callback region.
/// </summary>
public class IntegrationService : SingletonScript, PlayerWealth, IntegrationCallback
{
    /// <summary>
    /// Lowest rating of league 1 in ConvertLeagueToMinRank. League 0 has no lower bound there.
    /// </summary>
    private const int StartLeagueRating = 1200;
    /// <summary>
    /// Width of one league's rating band. ConvertRankToLeague and ConvertLeagueToMinRank both use
    /// it, so the two stay consistent only while they share this value.
    /// </summary>
    private const int LeagueStep = 200;

    /// <summary>
    /// Holds the pending bonus list, which the popup chain works through from the front, and the
    /// gift timer that GiveGiftRequest restarts.
    /// </summary>
    public LoginData LoginData = new LoginData(null);
    /// <summary>
    /// One purchase callback, wrapping DefaultPurchaseCallback.PurchaseMade, is handed to every
    /// payment service created or switched in here.
    /// </summary>
    private PurchaseCallback defaultPurchaseCallback = new PurchaseCallback(DefaultPurchaseCallback.PurchaseMade);
    public TextAsset publicKey;
    public GameObject MergeDialog;
    public TextAsset OpenExternalUrlJS;
    public AuthData currentAuth;
    /// <summary>
    /// Holds localSaveHash and remoteSaveHash, and comparing the two drives save reconciliation. It
    /// is stored under the "saveInfo" prefs key, reloaded in InitSystemCoroutine after any partner
    /// switch, and reset on Logout.
    /// </summary>
    private SaveProgressState saveState = new SaveProgressState();
    internal bool EnqueOnlineSave;
    /// <summary>
    /// Log of started uploads. HasHash tells whether a server hash is one this client produced. It
    /// is created in Awake only for the registered singleton.
    /// </summary>
    internal SaveTransactions saveTransactions;
    /// <summary>
    /// Own profile record. GetMyInfo builds it lazily, and SyncMyInfoRequest replaces it with a
    /// fresh one.
    /// </summary>
    internal FriendInfo myInfo;
    /// <summary>
    /// The server's player info, set by SetPlayerInfo. GetMyInfo fills empty fields of myInfo from
    /// it.
    /// </summary>
    internal PlayerInfoResponse myPlayerInfo;
    /// <summary>
    /// Non-null and not yet ended while an upload is in flight, and a new top-level save waits on
    /// it. It is cleared when a response is handled, or it ends by itself after 300 seconds.
    /// </summary>
    RealTimer saveTimer;
    /// <summary>
    /// Null when no match is in progress. PlayMultiplayerGame or WaitDuel creates it, and
    /// StopGameCoroutine or CancelGameCoroutine clears it. RegisterMultiplayerGameServer,
    /// RegisterConnectClientMode and SetOpponentInfo need it to be set.
    /// </summary>
    internal MultiplayerState multiplayerState;
    /// <summary>
    /// Queue of transactions not yet reported. It is persisted under "wealthTransactions" and
    /// drained in batches by ReportPaymentsCoroutine.
    /// </summary>
    TransactionContainer transactionContainer = new TransactionContainer();
    /// <summary>
    /// Timer for each wealth type until its next income, set by SetSecondsTilNextIncome. Update
    /// acts only on the LIVES entry.
    /// </summary>
    private Dictionary<WealthType, DateTimeTimer> incomeMap = new Dictionary<WealthType, DateTimeTimer>();
    /// <summary>
    /// Friends keyed by uid. UpdateFriends keeps existing objects, so their online flag and
    /// friendInfoResponse survive a refresh.
    /// </summary>
    private Dictionary<string, FriendInfo> ourFriends = new Dictionary<string, FriendInfo>();
    private bool ready;
    /// <summary>
    /// Replaced as a whole object by ReadPrefs once prefs can be read, so code outside this class
    /// should reach wealth through these members instead of keeping a reference.
    /// </summary>
    private ServerSynchronizedWealth playerWealth;
    internal IPaymentService paymentService;
    /// <summary>
    /// Game-side callback set by Init. Most forwarders below call it without a null check, so Init
    /// must run before they are used.
    /// </summary>
    private IntegrationCallback callback;
    private bool initialized;
    /// <summary>
    /// Id of the newest chat message seen. Sending and polling share it, so each request asks only
    /// for messages after the last one either of them received.
    /// </summary>
    private int lastChatPos;
    /// <summary>
    /// Set when the local save fails to parse. Any later path that finds no usable server save then
    /// goes to the backup instead of starting fresh.
    /// </summary>
    private bool localSaveBroken;
    /// <summary>
    /// May be null. The CurrentGifts getter and AddGifts both handle that case.
    /// </summary>
    private List<GiftResponse> currentGifts;
    /// <summary>
    /// Set whenever a bonus or gift popup is shown, and cleared by the recheck action when that
    /// popup closes.
    /// </summary>
    internal bool shownGiftPopup;
    internal bool GotAtLeastOneFriendInfo;
    /// <summary>
    /// True while the server reports overload. It stretches the ping interval and suspends GetChat.
    /// </summary>
    private bool lightMode;
    /// <summary>
    /// Incremented for each top-level save. FitToken drops responses that carry an older number.
    /// </summary>
    private int globalToken;

    public IntegrationService()
    {
    }

    #region Gifts

    static bool shownMassGiftRequest = false;

    /// <summary>
    /// Without a payment service, friends are reported as unsupported instead of throwing.
    /// </summary>
    public bool IsFriendsSupported()
    {
        if (paymentService == null)
        {
            return false;

        }
        return paymentService.IsFriendsSupported();
    }

    public string GetPartnerCurrencyIcon()
    {
        return PartnerSetup.CurrentPartnerConfig.PartnerCurrencyIcon;
    }

    /// <summary>
    /// Falls back to the partner config's icon while no payment service exists.
    /// </summary>
    public string GetPartnerShareIcon()
    {
        if (paymentService == null)
        {
            return PartnerSetup.CurrentPartnerConfig.PartnerShareIcon;
        }
        return paymentService.GetPartnerShareIcon();
    }

    /// <summary>
    /// Sharing is refused while a match is running and not yet ended. Outside a match, or once it
    /// has ended, the payment service decides.
    /// </summary>
    public bool CanShare()
    {
        if (The.gameLogic != null && !The.gameLogic.GameEnded)
        {
            return false;
        }
        return paymentService.CanShare();
    }
	
	public bool AutoShare()
    {
        return PartnerSetup.CurrentPartnerConfig.AutoShare;
    }

    /// <summary>
    /// Empty string while no payment service exists.
    /// </summary>
    public string GetPartnerUrl()
    {
        if (paymentService == null)
        {
            return string.Empty;
        }
        return paymentService.GetPartnerUrl();
    }

    /// <summary>
    /// When the field is null, the getter returns a new empty list that is not stored. Anything
    /// added to it is lost, which is why AddGifts creates the field itself before adding.
    /// </summary>
    public List<GiftResponse> CurrentGifts
    {
        get
        {
            return currentGifts ?? new List<GiftResponse>();
        }
        set { currentGifts = value; }
    }

    #endregion

    #region Singleton

    /// <summary>
    /// Gives playerWealth an empty object before prefs are read. Get, Consume and the other wealth
    /// members then have something to work on until ReadPrefs replaces it.
    /// </summary>
    protected override void ManualInit()
    {
        playerWealth = new ServerSynchronizedWealth();
    }

    #endregion
    /// <summary>
    /// Becomes true once a save is settled on, and also on auth failure, so waiting code moves on.
    /// It ends the auth wait in InitSystemCoroutine and gates ShowGiftsAndBonusesPopup.
    /// </summary>
    public bool Ready
    {
        get { return ready; }
        set { ready = value; }
    }

    public AuthData CurrentAuth
    {
        get { return currentAuth; }
        set { currentAuth = value; }
    }

    /// <summary>
    /// Checks for the service through Session, not through the field. Without one, the price is an
    /// empty string.
    /// </summary>
    public string GetItemPrice(ItemType type)
    {
        if (!Session.PaymentServiceExists())
        {
            Debug.Log("Payment Service is null => while getting item price " + type);
            return string.Empty;
        }
        return paymentService.GetItemPrice(type);
    }

    /// <summary>
    /// Reads the price from the partner config, not from the service. A type missing from Prices
    /// gives 0 and a warning.
    /// </summary>
    public float GetItemPriceFloat(ItemType type)
    {
        if (PartnerSetup.CurrentPartnerConfig.Prices.ContainsKey(type))
        {
            return PartnerSetup.CurrentPartnerConfig.Prices[type].price;
        }
        Debug.LogWarning("No price for: " + type + " Partner:" + PartnerSetup.Partner);
        return 0;
    }

    /// <summary>
    /// Only the instance that wins RegisterSingleton publishes itself to Session, creates the save
    /// transaction log and starts the anchor refresh. A duplicate does none of these.
    /// </summary>
    void Awake()
    {
        if (RegisterSingleton())
        {
            Session.IntegrationService = this;
            saveTransactions = SaveTransactions.Create();
            StartCoroutine(UpdateAnchors());
        }
    }

    /// <summary>
    /// Calls UIOptimizedAnchor.OnResize every 3 seconds for the component's whole lifetime. The
    /// loop has no exit of its own.
    /// </summary>
    IEnumerator UpdateAnchors()
    {
        while (true)
        {
            yield return new WaitForSeconds(3f);
            UIOptimizedAnchor.OnResize();
        }
    }

    /// <summary>
    /// Used when the client uid changes. Clearing currentAuth and Ready makes InitSystemCoroutine
    /// wait for the new service's auth again before it reconciles saves.
    /// </summary>
    public void ReInitPayments(string uid)
    {
        // The old payment component is removed before a new one is created for the given uid.
        Destroy(GetComponent<AbstractPaymentService>());
        currentAuth = null;
        Ready = false;
        // Unlike Init, this passes the uid and true to the factory, and it does not read prefs
        // again, so wealth stays as already loaded.
        paymentService = PaymentSystemFactory.CreatePaymentService(gameObject, defaultPurchaseCallback, this, uid, true);
        paymentService.ParseParams(uid);
        paymentService.Init(defaultPurchaseCallback, this, uid);
        callback.OnPaymentSystemInit();
        InitSystem();
    }

    /// <summary>
    /// Must run on the master instance. The first call creates the service, reads wealth prefs if
    /// allowed, initializes the service, tells the callback and starts InitSystemCoroutine.
    /// </summary>
    public void Init(IntegrationCallback aCallback)
    {
        if (!Master)
        {
            Debug.LogError("Called init from non-master IntegrationService");
            return;
        }
        // A repeat Init only rebinds the callback and reports ready again. The payment service and
        // prefs are not initialized a second time.
        if (initialized)
        {
            callback = aCallback;
            paymentService.SetCallback(aCallback);
            aCallback.OnAuthorizationSuccessSaveReady();
            return;
        }
        initialized = true;
        callback = aCallback;
        Debug.LogWarning("Integration service registered");
        // The first start passes an empty uid and false. ReInitPayments passes a real uid and
        // true.
        paymentService = PaymentSystemFactory.CreatePaymentService(gameObject, defaultPurchaseCallback, this, string.Empty, false);
        paymentService.ParseParams(string.Empty);
        // Prefs can be read here only if the service allows it yet. Otherwise OnCanReadPrefs loads
        // them later.
        if (paymentService.CanReadPrefs())
        {
            playerWealth = ReadPrefs<ServerSynchronizedWealth>("wealth");
            transactionContainer = ReadPrefs<TransactionContainer>("wealthTransactions");
        }
        // An exception from the service's Init is only logged. OnPaymentSystemInit and InitSystem
        // still run, and the auth wait then ends by its timeout if no auth arrives.
        try
        {
            paymentService.Init(defaultPurchaseCallback, this, string.Empty);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        callback.OnPaymentSystemInit();
        InitSystem();
    }

    /// <summary>
    /// Loads the same two keys that Init reads when CanReadPrefs is true. It covers the case where
    /// that check was false during Init.
    /// </summary>
    public void OnCanReadPrefs()
    {
        playerWealth = ReadPrefs<ServerSynchronizedWealth>("wealth");
        transactionContainer = ReadPrefs<TransactionContainer>("wealthTransactions");
    }

    /// <summary>
    /// True when a stored auth record exists and names a partner kind other than
    /// PartnerSetup.Partner, and InitSystemCoroutine then switches to that partner. No stored
    /// record gives false.
    /// </summary>
    public bool HasLogedInWithPartner()
    {
        AuthorizationInfo authorizationInfo = GetAuthorizationInfo();
        if (authorizationInfo == null)
        {
            return false;
        }
        return authorizationInfo.GetPartnerKind() != PartnerSetup.Partner;
    }

    /// <summary>
    /// Returns null when "auth_info" is missing or empty. Otherwise it deserializes the stored JSON
    /// into AuthorizationInfo.
    /// </summary>
    internal AuthorizationInfo GetAuthorizationInfo()
    {
        string jsonData = PlayerPrefs.GetString("auth_info");
        if (string.IsNullOrEmpty(jsonData))
        {
            return null;
        }
        return JsonReader.Deserialize<AuthorizationInfo>(jsonData);
    }

    /// <summary>
    /// Stores the JSON text exactly as given. GetAuthorizationInfo parses it later.
    /// </summary>
    public void SetAuthorizationInfo(string data)
    {
        PlayerPrefs.SetString("auth_info", data);
    }

    /// <summary>
    /// Every request needs this step. It throws when there is no auth, which is why most builders
    /// return null first when currentAuth is null.
    /// </summary>
    internal void WrapRequest(Request request)
    {
        if (currentAuth == null)
        {
            throw new Exception("Auth is null while wraping request: " + request);
        }
        currentAuth.WrapRequest(request);
    }

    void OnDisable()
    {
        if (Master)
        {
        }
    }

    /// <summary>
    /// An empty hash leaves localSaveHash as it was, so such a call only persists wealth, the queue
    /// and the hashes. All three writes go through SaveToPrefs and are skipped while tampering is
    /// flagged.
    /// </summary>
    public void SaveCurrentState(string hash = "")
    {
        if (!string.IsNullOrEmpty(hash))
        {
            saveState.localSaveHash = hash;
        }

        SaveToPrefs("wealth", playerWealth);
        SaveToPrefs("wealthTransactions", transactionContainer);
        SaveToPrefs("saveInfo", saveState);
    }

    public IPaymentService PaymentService
    {
        get { return paymentService; }
        set { paymentService = value; }
    }

    /// <summary>
    /// Sends once, and sends again once if the first attempt fails. The callback receives the
    /// request after the retry whether or not the retry worked, so callbacks decode a response that
    /// may carry an exception.
    /// </summary>
    protected IEnumerator SendPostRequest(Request request, Action<WWWRequest> callback)
    {
        // A null request means there was no auth when it was built. Nothing is sent and the
        // callback never runs.
        if (request == null)
        {
            yield break;
        }
        // Encoding can yield null. Then nothing is sent and the callback is not called.
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
        if (www == null)
        {
            yield break;
        }
        www.www.Send
        (
            firstTry =>
            {
                if (firstTry.exception != null)
                {
                    Debug.Log("Failed to process request to " + request.url + " error:" + firstTry.exception);
                    www.www.Send
                    (
                        retry =>
                        {
                            if (retry.exception != null)
                            {
                                Debug.Log("Failed to re-process request to " + request.url + " error:" + retry.exception);
                                callback(www);
                            }
                            else
                            {
                                callback(www);
                            }
                        }
                    );
                }
                else
                {
                    callback(www);
                }
            }
        );

    }

    /// <summary>
    /// Success and failure go to separate callbacks here. The success callback runs only after a
    /// good response, and failed runs after two failed attempts, or with null when encoding failed.
    /// </summary>
    public IEnumerator SendPostRequestArray<T>(Request request, List<T> list, Action<WWWRequest> callback, Action<WWWRequest> failed)
    {
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPostArray(request, list);
        if (www == null)
        {
            failed(null);
            yield break;
        }
        www.www.Send
        (
            firstTry =>
            {
                if (firstTry.exception != null)
                {
                    // On the first failure this flips wwwFallback before the single retry, so the
                    // retry uses the other transport mode.
                    firstTry.wwwFallback = !firstTry.wwwFallback;
                    www.www.Send
                    (
                        retry =>
                        {
                            if (retry.exception != null)
                            {
                                Debug.Log("Failed to process request to " + request.url + " error:" + retry.exception);
                                failed(www);
                            }
                            else
                            {
                                callback(www);
                            }
                        }
                    );
                }
                else
                {
                    callback(www);
                }
            }
        );
    }

    /// <summary>
    /// The coroutine ends right after Send returns, so the result reaches the caller only through
    /// the callback.
    /// </summary>
    protected IEnumerator SendPostRequestBytes(Request request, ResponseCallback callback)
    {
        // Unlike SendPostRequest, this has no null check and no retry. On failure only a log line
        // is written and the callback is not called.
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);

        www.www.Send
        (
            firstTry =>
            {
                if (firstTry.exception != null)
                {
                    Debug.Log("Failed to process request to " + request.url + " error:" + firstTry.exception);
                }
                else
                {
                    callback(www);
                }
            }
        );
        yield break;
    }

    /// <summary>
    /// The target key depends on the current client uid. A write made before any uid is known lands
    /// under the bare key, which ReadPrefs also falls back to.
    /// </summary>
    private void SaveToPrefs<T>(string key, T data)
    {
        // Nothing is written to prefs while tampering is flagged, so tampered values are never
        // saved.
        if (GameLogic.WasHacked)
        {
            Debug.LogError("Cannot save " + typeof (T).Name + " while hacking");
        }
        else
        {
            // The wealth key is set as the seed before serializing. ReadPrefs sets the same key
            // before deserializing, and the two must match.
            JsonHelper.SaveRandom = GlobalSetup.WealthKey;
            string jsonData = Encryption.Serialize(data);
            // Encryption is a global switch that GlobalSetup.EncryptWealth controls.
            PlayerPrefs.SetString(GetPrefsKeyFor(key), GlobalSetup.EncryptWealth ? Encryption.Encrypt(jsonData) : jsonData);
        }
    }

    /// <summary>
    /// Starts the startup coroutine. Init and ReInitPayments call it after the payment service is
    /// set up.
    /// </summary>
    public void InitSystem()
    {
        StartCoroutine(InitSystemCoroutine());
    }

    /// <summary>
    /// Startup after Init. It waits for auth, switches partner if the stored auth says so, and
    /// loads the save hashes. It then fails, keeps the local save when auth is disabled, or asks
    /// the server for its save info and picks one of the save cases.
    /// </summary>
    private IEnumerator InitSystemCoroutine()
    {
        RealTimer authTimeout = new RealTimer(paymentService.GetAuthTimeout());
        // Waits until the payment service supplies auth or marks itself ready, or until the
        // partner's auth timeout runs out, whichever comes first.
        while (!authTimeout.IsEnded() && (currentAuth == null && !ready))
        {
            yield return null;
        }
        // If the player last signed in through a different partner, that partner's service is
        // swapped in and the auth wait starts again with its own timeout.
        if (HasLogedInWithPartner())
        {
            currentAuth = null;
            SwitchPaymentSystem(GetAuthorizationInfo().GetPartnerKind());
            authTimeout = new RealTimer(paymentService.GetAuthTimeout());
            while (!authTimeout.IsEnded() && (currentAuth == null && !ready))
            {
                yield return null;
            }
        }
        // Save hashes are read only after any partner switch, because the prefs key includes the
        // client uid, and the uid can change when the payment service changes.
        saveState = ReadPrefs<SaveProgressState>("saveInfo");
        // Partners with auth disabled skip the server, so a missing auth counts as a failure only
        // when auth is required.
        if (currentAuth == null && !PartnerSetup.CurrentPartnerConfig.AuthDisabled)
        {
            // Ready is set even on failure, so waiting code moves on. The callback learns of the
            // failure through OnConnectionFailed.
            Session.Log(Localization.Get("ServerAuthorizationFailed"));
            Ready = true;
            callback.OnConnectionFailed("Failed to authorize");
            StatisticCollector.Error(LogType.Warning, "FailedToAuthorize", null, true);
            yield break;
        }
        StatisticCollector.PlayerAuthorized(currentAuth, saveState, playerWealth.Get(WealthType.RUBIES), paymentService.GetPartnerName());
        // HasSave is checked before LoadSave runs, so OnFirstRun reflects the state from before
        // this start.
        if (!SessionPlayer.HasSave())
        {
            paymentService.OnFirstRun();
        }
        SessionPlayer localProgress = null;
        string localDescription = string.Empty;
        try
        {
            // LoadSave(true) loads the local save. A null result means none exists, and clearing
            // the hash moves the later decision into a no-local-save case.
            localProgress = Session.LoadSave(true);
            localDescription = SessionPlayer.LoadDescription();
            if (localProgress == null)
            {
                Session.Log("SAVE: Clearing local save");
                saveState.localSaveHash = null;
            }
        }
        catch (InvalidSaveException e)
        {
            // A corrupt local save is reported to the player and marked broken. Its hash is
            // cleared so that the server save, or the backup, is chosen below.
            Debug.LogError(e);
            Session.ShowMessageBox(Localization.Get(e.error));
            localSaveBroken = true;
            saveState.localSaveHash = null;
        }
        // Transaction reporting needs auth, so it runs only for partners that use the server.
        if (!PartnerSetup.CurrentPartnerConfig.AuthDisabled)
        {
            StartCoroutine(ReportPaymentsCoroutine());
        }
        if (PartnerSetup.CurrentPartnerConfig.AuthDisabled)
        {
            LoadLocalSave();
            callback.OnAuthorizationSuccessSaveReady();
            yield break;
        }
        // When no description was stored, one is packed from the loaded save instead.
        if (localDescription == null && localProgress != null)
        {
            localDescription = localProgress.GetPackedNiceDescription();
        }
        // The save info request goes out here. Every branch below runs inside its response
        // callback, after this coroutine has already finished.
        StartCoroutine
        (
            SendPostRequest(
                SaveInfoRequest(), 
                request =>
                {
                    try
                    {
                        // A server-side error comes out of the decoder as an Error, which the
                        // catch below handles. That is how NoSavesFound arrives.
                        SaveLogInfo remoteSaveInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);

                        string error;
                        string saveHash = remoteSaveInfo.saveHash;
                        bool goodVersion = SessionPlayer.IsValidSaveVersion(remoteSaveInfo.format, out error);
                        // A remote save in a format this build cannot read is treated as no remote
                        // save at all.
                        if (!goodVersion)
                        {
                            StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "invalid_save_version");
                            remoteSaveInfo = null;
                        }

                        Debug.LogWarning("SAVE: remoteSaveInfo (hash): " + remoteSaveInfo);
                        Debug.LogWarning("SAVE: localSaveHash:" + saveState.localSaveHash);
                        // Four cases follow. Both saves missing starts fresh or restores from
                        // backup. Only a remote save loads it. With both present, the hashes
                        // decide.
                        if ((string.IsNullOrEmpty(saveState.localSaveHash)) && (remoteSaveInfo == null))
                        {
                            if (localSaveBroken)
                            {
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "local_save_broken");
                                Session.Log("SAVE: Local save is broken and no remote save, lets try to load backup");
                                callback.OnLoadFromBackup();
                            }
                            else
                            {
                                Session.Log("SAVE: No saves at all, start from scrach");
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "no_both_saves");
                                LoadLocalSave();
                                callback.OnAuthorizationSuccessSaveReady();
                            }
                        }
                        else if ((string.IsNullOrEmpty(saveState.localSaveHash)) && (remoteSaveInfo != null))
                        {
                            Session.Log("SAVE: No local save - try to load Server save");
                            StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "no_local_save");
                            LoadServerSave(remoteSaveInfo);
                        }
                        else
                        {
                            // The server wins when it marks the save "overwrite", or when only the
                            // server has moved on since the last sync and nothing changed locally.
                            if (remoteSaveInfo != null && (remoteSaveInfo.saveHash == "overwrite" || (!HasLocalProgress && HasRemoteProgress(remoteSaveInfo))))
                            {
                                if (remoteSaveInfo.saveHash == "overwrite")
                                {
                                    Session.Log("SAVE: Server->Local (overwrite)");                                    
                                }
                                else
                                {
                                    Session.Log("SAVE: Server->Local");
                                    saveTransactions.LogTransactions();
                                    // A server hash that appears in this client's own save
                                    // transaction log is one this client already uploaded, so the
                                    // server is returning an older save and the local one is kept.
                                    if (saveTransactions.HasHash(saveHash))
                                    {
                                        Session.Log("SAVE: Server has old save - ignore it");
                                        StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "server_bug");
                                        Ready = true;
                                        callback.OnAuthorizationSuccessSaveReady();
                                        return;
                                    }                                    
                                }
                                // Example: local "A", last known server "A", server now "C". There
                                // is no local progress but there is remote progress, so the server
                                // save is loaded.
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "has_remote_progress");
                                LoadServerSave(remoteSaveInfo);
                            }
                            else if (remoteSaveInfo == null || ((saveState.remoteSaveHash != saveState.localSaveHash) && remoteSaveInfo.saveHash == saveState.remoteSaveHash))
                            {
                                // Upload case, taken when there is no valid server save, or when
                                // the local save changed while the server still holds the hash
                                // this client last knew. Example: local "B", known "A", server "A"
                                // uploads. SaveToServer gets true only when the server had no
                                // usable save.
                                Debug.Log("SAVE: Local->Server");
                                Session.LoadSave(true);
                                Session.SaveToServer(remoteSaveInfo == null);
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "save_local_progress");
                                Ready = true;
                                callback.OnAuthorizationSuccessSaveReady();
                            }
                            else if (!HasRemoteProgress(remoteSaveInfo))
                            {
                                // Nothing new on the server. Example: local "A", known "A", server
                                // "A" keeps the local save as it is.
                                Debug.Log("SAVE: Use Local save (no newer save on server)");
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "no_changes");
                                LoadLocalSave();
                                callback.OnAuthorizationSuccessSaveReady();
                            }
                            else if (HasLocalProgress && HasRemoteProgress(remoteSaveInfo))
                            {
                                // Both sides moved. Example: local "B", known "A", server "C". The
                                // player chooses in the merge dialog, and resolving it sets Ready
                                // and calls the callback.
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "merge_dialog");
                                Debug.LogError("SAVE: Local save hash: " + saveState.localSaveHash + "(" + localDescription + ") "
                                               + "Remote server hash: " + remoteSaveInfo.saveHash + " (" + remoteSaveInfo.description + ") "
                                               + "last known server hash: " + saveState.remoteSaveHash);
                                ShowMergeDialog(localProgress, localDescription, remoteSaveInfo);
                            }
                            else
                            {
                                StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, saveHash, localDescription, "unknown_case");
                                Session.LogError("SAVE: Unknown case");
                            }
                        }
                    }
                    catch (Error e)
                    {
                        // "NoSavesFound" means the account has never saved on the server. The
                        // local save stays in use and startup continues.
                        if (e.error == "NoSavesFound")
                        {
                            Ready = true;
                            StatisticCollector.SaveInfo(saveState.localSaveHash, saveState.remoteSaveHash, string.Empty, localDescription, "no_remote_save");
                            callback.OnAuthorizationSuccessSaveReady();
                        }
                        else
                        {
                            // Any other server error is logged, and startup continues with the
                            // local save.
                            Debug.LogError("SAVE: Error while checking current save info:" + e);
                            Ready = true;
                            callback.OnAuthorizationSuccessSaveReady();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("SAVE: Exception:" + e);
                        Ready = true;
                        // Ready is set before rethrowing so that the rest of the game is not left
                        // waiting for a save decision that will never arrive.
                        throw;
                    }                    
                }
                )            
            );
    }

    public void StartFriendsRequest()
    {
        // Replaces the friend list with the server's list through UpdateFriends, which also tells
        // the callback.
        StartCoroutine(SendPostRequest(GetGetFriendsRequest(), request =>
        {
            try
            {
                GetFriendsResponse friendsResponse = (GetFriendsResponse)WWWRequestEncoder.DecodeResponse<GetFriendsResponse>(request);
                foreach (FriendInfo friend in friendsResponse.friends)
                {
                    Debug.Log("Friend:" + friend);
                }
                UpdateFriends(friendsResponse.friends);
            }
            catch (Exception)
            {
                throw;
            }
        }));
    }

    /// <summary>
    /// Sends one gift request covering all the given friends. The response is ignored.
    /// </summary>
    public void GiveGiftRequest(List<FriendInfo> friends, GiftType giftType)
    {
        StartCoroutine(SendPostRequest(GetGiftRequest(friends, giftType), request => { }));
        Debug.Log("AFTER GIFT SENT: " + RubySetup.GiftsInterval);
        // The gift cooldown starts as soon as the request is sent, without waiting for the
        // server's answer.
        LoginData.giftTimer = new Timer(RubySetup.GiftsInterval);
    }

    /// <summary>
    /// A response that decodes to null still reaches responseCallback. An Error response is only
    /// logged, and responseCallback is not called then.
    /// </summary>
    public void GetFriendInfo(FriendInfo friend, Action<FriendInfoResponse> responseCallback)
    {
        Debug.Log("Requesting info response for friend: " + friend + " " + paymentService.GetPartnerName());
        StartCoroutine(SendPostRequest(GetGetFriendInfoRequest(friend.uid, paymentService.GetPartnerName()), request =>
        {
            try
            {
                FriendInfoResponse response = (FriendInfoResponse)WWWRequestEncoder.DecodeResponse<FriendInfoResponse>(request);
                if (response != null)
                {
                    GotAtLeastOneFriendInfo = true;
                }
                responseCallback(response);
            }
            catch (Error e)
            {
                Debug.LogError("Failed to receive friend info: " + friend + " error:" + e);
            }
        }));
    }

    /// <summary>
    /// Like most builders here, it returns null without auth, so SendPostRequest sends nothing.
    /// Otherwise the request is wrapped with the auth data before it is returned.
    /// </summary>
    private Request GetGetFriendInfoRequest(string uid, string source)
    {
        if (currentAuth == null)
        {
            return null;
        }
        GetFriendInfoRequest value = new GetFriendInfoRequest(uid, source);
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// A completed bonus joins the pending list, and the popup chain starts. ReportBonusResponse
    /// runs once any decoded response arrives.
    /// </summary>
    public void ReportBonus(string bonusId)
    {
        StartCoroutine(SendPostRequest(GetBonusRequest(bonusId), www =>
        {
            BonusResponse bonusResponse = (BonusResponse)WWWRequestEncoder.DecodeResponse<BonusResponse>(www);
            if (bonusResponse.completed)
            {
                LoginData.bonuses.Add(bonusResponse);
                ShowGiftsAndBonusesPopup();
            }
            ReportBonusResponse();
        }));
    }

    private Request CreateDuelRequest(string friendUid)
    {
        if (currentAuth == null)
        {
            return null;
        }
        Debug.LogWarning("Sending request to id: " + friendUid);
        DuelRequest value = new DuelRequest(friendUid, GlobalSetup.NetworkProtocolVersion);
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// On success, the friend is remembered as the duel partner in the GUI. A failure is only
    /// logged.
    /// </summary>
    public void CreateDuel(string friendUid)
    {
        StartCoroutine(SendPostRequest(CreateDuelRequest(friendUid), request =>
        {
            DuelCreateResponse duelCreateResponse = (DuelCreateResponse)WWWRequestEncoder.DecodeResponse<DuelCreateResponse>(request);
            if (duelCreateResponse.success)
            {
                Debug.Log("Duel created with friend: " + friendUid);
                GuiBase.SetDuelFriendUid(friendUid);
            }
            else
            {
                Debug.LogWarning("Problem with Duel response" + request);
            }
        }));
    }

    private Request GetDuelInvite()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelGetInvite value = new DuelGetInvite();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// action receives the decoded invite. Error responses are only logged, and action is not
    /// called for them.
    /// </summary>
    public void GetDuelInvite(Action<DuelInvite> action)
    {
        StartCoroutine(SendPostRequest(GetDuelInvite(), request =>
        {
            try
            {
                DuelInvite response = (DuelInvite)WWWRequestEncoder.DecodeResponse<DuelInvite>(request);
                action(response);
            }
            catch (Error e)
            {
                Debug.LogError("Failed to get duel invite, error:" + e);
            }
        }));
    }

    private Request DuelAccept()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelAccept value = new DuelAccept(GlobalSetup.NetworkProtocolVersion);
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// The invitation is cleared in the GUI when the response arrives, whatever it says.
    /// </summary>
    public void AcceptDuelRequest()
    {
        StartCoroutine
        (
            SendPostRequest
            (
                DuelAccept(),
                delegate
                {
                    Debug.Log("Sent duel accept");
                    GuiBase.SetDuelInvitationFriendUid(null); 
                }
            )
        );
    }

    private Request DuelStart()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelStart value = new DuelStart();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Hands the raw response to the caller, which decodes it itself.
    /// </summary>
    public void DuelStartRequest(Action<WWWRequest> callback)
    {
        StartCoroutine(SendPostRequest(DuelStart(), callback));
    }

    private Request DuelDeny()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelDeny value = new DuelDeny();
        WrapRequest(value);
        return value;
    }

    public void DuelDenyRequest()
    {
        StartCoroutine
        (
            SendPostRequest
            (
                DuelDeny(),
                delegate
                {
                    Debug.Log("Sent duel deny");
                    GuiBase.SetDuelInvitationFriendUid(null);
                }
            )
        );
    }

    private Request DuelFinish()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelFinish value = new DuelFinish();
        WrapRequest(value);
        return value;
    }

    public void DuelFinishRequest()
    {
        StartCoroutine
        (
            SendPostRequest
            (
                DuelFinish(),
                delegate { Debug.Log("Sent duel finish"); }
            )
        );
    }

    private Request DuelCancel()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelCancel value = new DuelCancel();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Clears the duel partner in the GUI when the response arrives.
    /// </summary>
    public void DuelCancelRequest()
    {
        StartCoroutine
        (
            SendPostRequest
            (
                DuelCancel(),
                delegate
                {
                    Debug.Log("Sent duel cancel");
                    GuiBase.SetDuelFriendUid(null);
                }
            )
        );
    }

    /// <summary>
    /// Removes the bonus from the pending list only when ApplyBonusOnStartup reports it applied.
    /// Otherwise it stays in the list.
    /// </summary>
    static void OnCollectBonusResponse(BonusResponse bonusResponse)
    {
        if (ApplyBonusOnStartup(bonusResponse))
        {
            Session.IntegrationService.LoginData.bonuses.Remove(bonusResponse);
        }
    }

    /// <summary>
    /// Shows at most one popup per call, in this order: the first pending bonus, else the first
    /// gift, else the one-time mass gift prompt. Does nothing until Ready.
    /// </summary>
    internal void ShowGiftsAndBonusesPopup(IngamePopup prevPopupTransform = null)
    {
        if (!Ready)
        {
            Debug.Log("ShowGiftsAndBonusesPopup not ready");
            return;
        }
        // Every popup in this method gets this action as its close action. It clears
        // shownGiftPopup before re-entering, so the next popup in the chain can set it again.
        Action recheckGiftsAndBonuses = () =>
        {
            shownGiftPopup = false;
            ShowGiftsAndBonusesPopup();
        };

        // Popups are held back during a match. The next Ready call or ping shows them afterwards.
        if (The.gameLogic != null && The.gameLogic.GameStarted)
        {
            return;
        }

        if (Session.IntegrationService.LoginData.bonuses.Count > 0)
        {
            Debug.Log("Found bonuses:");
            Debug.Log(Session.IntegrationService.LoginData.bonuses.Count);
            foreach (BonusResponse response in Session.IntegrationService.LoginData.bonuses)
            {
                Debug.Log("Bonus: " + response);
            }
            // Shows only the first pending item. Closing its popup calls recheck, which shows the
            // next one, so the popups form a chain.
            BonusResponse bonusResponse = Session.IntegrationService.LoginData.bonuses[0];
            switch (bonusResponse.bonusType)
            {
                case BonusType.PER_DAY_CHAINED:
                    shownGiftPopup = true;
                    GuiBase.ShowDailyPopup
                    (
                        bonusResponse,
                        () =>
                        {
                            OnCollectBonusResponse(bonusResponse);
                            recheckGiftsAndBonuses();
                        }
                    );
                    // This entry leaves the list now, which prevents showing it twice. The reward
                    // itself is applied when the daily popup is collected.
                    Session.IntegrationService.LoginData.bonuses.Remove(bonusResponse);
                    break;
                case BonusType.PER_DAY:
                case BonusType.ONE_TIME:
                case BonusType.REFERRAL:
                case BonusType.VIP:
                    // These bonus types are shown and applied at once by ShowPopupAndApplyBonus.
                    // Their removal from the list depends on the reward type.
                    ShowPopupAndApplyBonus(recheckGiftsAndBonuses, bonusResponse);
                       
                    break;
            }
        }        
        else if (CurrentGifts.Count > 0)
        {            
            // Gifts are shown one at a time from the front of the list, and each is removed as
            // soon as its popup opens.
            GiftResponse response = CurrentGifts[0];
            shownGiftPopup = true;
            GuiBase.ShowReceivedGiftPopup(response, recheckGiftsAndBonuses);
            Session.IntegrationService.CurrentGifts.RemoveAt(0);                   
        }
        else if (LoginData.CanGiftsBeSentNow && !shownMassGiftRequest)
        {
            // The mass-gift prompt is static, so it shows at most once for each app run.
            shownMassGiftRequest = true;
            shownGiftPopup = true;
            GuiBase.SendMassGift(recheckGiftsAndBonuses);
        }
    }

    /// <summary>
    /// Shows the popup for the reward type. Except for rubies, the reward is applied right away
    /// through OnCollectBonusResponse, not when the popup closes.
    /// </summary>
    private void ShowPopupAndApplyBonus(System.Action recheckGiftsAndBonuses, BonusResponse bonusResponse)
    {
        switch (bonusResponse.rewardType)
        {
            case RewardType.RUBIES:
                shownGiftPopup = true;
                GuiBase.ShowBonusRubyPopup(bonusResponse, recheckGiftsAndBonuses);
                // Rubies are not applied on the client (ApplyBonusOnStartup ignores them): the lobby
                // keeps them, so its balance is fetched, and the entry is removed after showing it.
                paymentService.SyncWealth();
                Session.IntegrationService.LoginData.bonuses.Remove(bonusResponse);
                break;
            case RewardType.STARS:
                shownGiftPopup = true;
                GuiBase.ShowBonusStarsPopup(bonusResponse, recheckGiftsAndBonuses);
                OnCollectBonusResponse(bonusResponse);
                break;
            case RewardType.GOLD:
                shownGiftPopup = true;
                GuiBase.ShowBonusGoldPopup(bonusResponse, recheckGiftsAndBonuses);
                OnCollectBonusResponse(bonusResponse);
                break;
            case RewardType.LIFE:
                shownGiftPopup = true;
                GuiBase.ShowBonusLifePopup(bonusResponse, recheckGiftsAndBonuses);
                OnCollectBonusResponse(bonusResponse);
                break;
            case RewardType.ITEM:
                shownGiftPopup = true;
                GuiBase.ShowBonusArtifactPopup(bonusResponse, recheckGiftsAndBonuses);
                OnCollectBonusResponse(bonusResponse);
                break;
        }
    }

    public void ReportBonusResponse()
    {
        // Runs the ReportBonusResponse function of the hosting web page through
        // Application.ExternalEval.
        Application.ExternalEval("ReportBonusResponse(\"OK\");");
    }

    private Request GetBonusRequest(string bonusId)
    {
        if (currentAuth == null)
        {
            return null;
        }
        Request request = new BonusRequest(bonusId);
        WrapRequest(request);
        return request;
    }

    /// <summary>
    /// Collects the friends' uids into one request. This builder calls WrapRequest without a
    /// currentAuth check, so it needs auth.
    /// </summary>
    private Request GetGiftRequest(List<FriendInfo> friends, GiftType giftType)
    {
        List<string> allFriendUid = new List<string>();
        foreach (FriendInfo info in friends)
        {
            allFriendUid.Add(info.uid);
        }
        Request request = new GiftRequest(allFriendUid, paymentService.GetPartnerName(), giftType);
        WrapRequest(request);
        return request;
    }

    private Request GetGetFriendsRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        GetFriendsRequest value = new GetFriendsRequest();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Starts the merge dialog coroutine, which InitSystemCoroutine uses when both saves have
    /// moved.
    /// </summary>
    public void ShowMergeDialog(SessionPlayer localProgress, string localDescr, SaveLogInfo remoteSaveInfo)
    {
        StartCoroutine(ShowMergeDialogCoroutine(localProgress, localDescr, remoteSaveInfo));
    }

    private IEnumerator ShowMergeDialogCoroutine(SessionPlayer localProgress, string localDescr, SaveLogInfo remoteSaveInfo)
    {
        Debug.Log("MergeDialog start");
        // Waits for any scene load to finish before deciding whether a switch to the main menu is
        // needed.
        while (!Session.IsSceneLoaded())
        {
            yield return null;
        }
        // The merge dialog is only attached under the main menu, so the main menu is loaded first
        // if another scene is active.
        if (Session.GetCurrentScene() != "MainMenu")
        {
            Debug.Log("MergeDialog Load main menu");
            Session.LoadScene("MainMenu", false, null);
        }
        while (Application.loadedLevelName != "MainMenu")
        {
            Debug.Log("MergeDialog wait for MainMenu");
            yield return null;
        }
        Debug.Log("MergeDialog show");
        // The prefab instance goes under GuiBase.PanelCenter at z -100. Button1 stands for the
        // local save and Button2 for the server save.
        Transform popup = NGUITools.AddChild(GuiBase.PanelCenter, MergeDialog).transform;
        popup.localPosition = new Vector3(0, 0, -100);
        popup.FindChild("Button1").FindChild("Label").GetComponent<UILabel>().text = localProgress.GetNiceDescription(SessionPlayer.GetDescriptionFromText(localDescr));
        // Until the server save is downloaded, the second button shows a loading label. Developer
        // builds show the raw server description instead.
        popup.FindChild("Button2").FindChild("Label").GetComponent<UILabel>().text = (GlobalSetup.Developer ? remoteSaveInfo.description : Localization.Get("Loading"));
        SessionPlayer serverProgress = null;
        // The server save downloads while the dialog is up. The clicks below are wired right away,
        // so the player may choose before the download ends.
        StartCoroutine(SendPostRequestBytes(LoadSaveRequest(), new ResponseCallback
        (
            responseData =>
            {
                string saveHash;
                // The hashes and protected texts here feed only the error log. The auto-resolve
                // below compares plain texts, not hashes.
                string currentPlainAndProtectedSave = localProgress.GetSaveTextAndHash(out saveHash);
                string currentPlainSaveText = localProgress.GetPlainSaceText();
                Debug.LogError("SAVE: Real local save hash = " + saveHash + ". Text = " + currentPlainSaveText + "\nProtected text: " + currentPlainAndProtectedSave);

                // LoadProgressFromBytes receives the expected hash along with the bytes. A null
                // result leaves the loading label in place, and no auto-resolve happens.
                serverProgress = SessionPlayer.LoadProgressFromBytes(remoteSaveInfo.saveHash, responseData.www.ResponseBytes());

                if (serverProgress != null)
                {
                    string serverSaveHash;
                    string serverPlainAndProtectedText = serverProgress.GetSaveTextAndHash(out serverSaveHash);
                    string serverPlainText = serverProgress.GetPlainSaceText();
                    Debug.LogError("SAVE: Real server save hash = " + serverSaveHash + ". Plain Text = " + serverPlainText + "\nProtected text: " + serverPlainAndProtectedText);

                    popup.FindChild("Button2").FindChild("Label").GetComponent<UILabel>().text = serverProgress.GetNiceDescription(SessionPlayer.GetDescriptionFromText(remoteSaveInfo.description));

                    // Both texts are equal, so there is nothing to choose between and the dialog
                    // resolves itself as local.
                    if (currentPlainSaveText == serverPlainText)
                    {
                        Debug.LogError("SAVE: Auto merge because of equal hash");
                        ResolveMergeDialogAsLocal(remoteSaveInfo, popup);
                    }
                }
            }
        )));

        UIEventListener.Get(popup.FindChild("Button1").gameObject).onClick = delegate
        {
            ResolveMergeDialogAsLocal(remoteSaveInfo, popup);
        };
        UIEventListener.Get(popup.FindChild("Button2").gameObject).onClick = delegate
        {
            ResolveMergeDialogAsServer(remoteSaveInfo, popup);
        };
    }

    /// <summary>
    /// Starts loading the server save, whose download finishes later. It marks Ready, calls the
    /// callback and removes the dialog at once.
    /// </summary>
    private void ResolveMergeDialogAsServer(SaveLogInfo remoteSaveInfo, Transform popup)
    {
        LoadServerSave(remoteSaveInfo);
        Ready = true;
        callback.OnAuthorizationSuccessSaveReady();
        NGUITools.DestroyImmediate(popup.gameObject);
    }

    /// <summary>
    /// Keeps the local save and uploads it against the server's current hash, then finishes the
    /// same way as the server choice.
    /// </summary>
    private void ResolveMergeDialogAsLocal(SaveLogInfo remoteSaveInfo, Transform popup)
    {
        UseLocalSave(remoteSaveInfo);
        Ready = true;
        callback.OnAuthorizationSuccessSaveReady();
        NGUITools.DestroyImmediate(popup.gameObject);
    }

    private void UseLocalSave(SaveLogInfo remoteSaveInfo)
    {
        // Keeping the local save means recording the server's current hash as the base, so the
        // following upload is accepted as its successor.
        saveState.remoteSaveHash = remoteSaveInfo.saveHash;
        Session.LoadSave(false);
        Session.SaveToServer(true);
        Ready = true;
    }

    /// <summary>
    /// Without auth it returns quietly and touches neither Ready nor the callback. On a response, a
    /// valid save replaces Session.Save and is stored locally, a null save leads to the backup or a
    /// fresh start, and a parse error falls back to the local save.
    /// </summary>
    private void LoadServerSave(SaveLogInfo remoteSaveInfo)
    {
        Request loadSaveRequest = LoadSaveRequest();
        if (loadSaveRequest == null)
        {
            Debug.Log("loadSaveRequest == null");
            return;
        }
        StartCoroutine(SendPostRequestBytes (
            loadSaveRequest, new ResponseCallback
            (
                delegate(WWWRequest responseData)
                {
                    Debug.Log("SAVE: LoadServerSave");
                    try
                    {
                        SessionPlayer serverProgress = SessionPlayer.LoadProgressFromBytes(remoteSaveInfo.saveHash, responseData.www.ResponseBytes());
                        // The server hash is recorded as the known base even when the bytes do not
                        // yield a save.
                        saveState.remoteSaveHash = remoteSaveInfo.saveHash;
                        if (serverProgress != null)
                        {
                            Session.Save = serverProgress;
                            Session.Log("SAVE: Server->Local");
                            serverProgress.SaveProgress(false, false, true);
                            Ready = true;
                            callback.OnAuthorizationSuccessSaveReady();
                        }
                        else
                        {
                            Ready = true;
                            if (localSaveBroken)
                            {
                                callback.OnLoadFromBackup();
                            }
                            else
                            {
                                Session.Log("SAVE: No Server and Local save");
                                // With neither a server save nor a local one, local progress is
                                // wiped and the game starts from a fresh save.
                                SessionPlayer.DeleteLocalProgress();
                                callback.OnAuthorizationSuccessSaveReady();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // If the server save cannot be parsed, the local save is used and
                        // uploaded. When the local save is broken too, the backup is used instead.
                        if (localSaveBroken)
                        {
                            Debug.LogError("SAVE: Loading from backup. Exception while reading save from server:" + e);
                            callback.OnLoadFromBackup();
                        }
                        else
                        {
                            Debug.LogError("SAVE: Loading local progress, since server progress is broken:" + e);
                            Session.LoadSave(false);
                            Session.SaveToServer(true);
                            callback.OnAuthorizationSuccessSaveReady();
                        }
                    }
                }
            )));
    }

    /// <summary>
    /// Remote progress exists when the server's current hash differs from the last server hash this
    /// client saw, meaning another device or session saved since then.
    /// </summary>
    private bool HasRemoteProgress(SaveLogInfo remoteSaveInfo)
    {
        return remoteSaveInfo.saveHash != saveState.remoteSaveHash;
    }

    /// <summary>
    /// Local progress exists when the last local save hash differs from the last server hash this
    /// client knows of, meaning edits were made since the last sync.
    /// </summary>
    private bool HasLocalProgress
    {
        get { return saveState.localSaveHash != saveState.remoteSaveHash; }
    }

    /// <summary>
    /// Matchmaking queue size from the latest lobby poll. It is 0 outside matchmaking.
    /// </summary>
    public long QueueSize
    {
        get { return multiplayerState != null ? multiplayerState.queueSize : 0; }
    }

    /// <summary>
    /// The local save was already loaded earlier in InitSystemCoroutine, so choosing it only needs
    /// Ready set.
    /// </summary>
    private void LoadLocalSave()
    {
        Ready = true;
    }

    private Request LoadSaveRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        LoadSaveRequest value = new LoadSaveRequest();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Reads the suffixed key, falls back to the bare key, decrypts, then deserializes. A missing
    /// key, bad format, failed decryption, null or tampered payload, or thrown exception gives a
    /// fresh or default T instead of null.
    /// </summary>
    private T ReadPrefs<T>(string key) where T : new()
    {
        string text2;
        try
        {
            string prefsKey = GetPrefsKeyFor(key);

            string text = PlayerPrefs.GetString(prefsKey);
            if (string.IsNullOrEmpty(text))
            {
                // Falls back to the key without the uid suffix when nothing is stored under the
                // suffixed key.
                text = PlayerPrefs.GetString(key, null);
            }

            text2 = Encryption.AutoDecryptJson(text);
            if (text2 == null)
            {
                // default(T) is null for reference types, so this returns a fresh empty T. That
                // way callers always get a non-null object back.
                return default(T) != null ? default(T) : new T();
            }
        }
        catch (FormatException ex)
        {
            Debug.Log("Wrong Prefs format " + ex);
            return default(T) != null ? default(T) : new T();
        }
        // The seed must equal the one SaveToPrefs used. CheckSave is turned on for this read, and
        // JsonHelper.WasHacked is checked after deserializing.
        JsonHelper.SaveRandom = GlobalSetup.WealthKey;
        JsonHelper.CheckSave = true;
        try
        {
            // The hacking flag is sampled before deserializing, so a flag raised only by this read
            // can be cleared here while one raised earlier is kept.
            bool wasHacked = JsonHelper.WasHacked;
            T val = (T)JsonReader.Deserialize<T>(text2);
            // A payload that fails its integrity check is thrown away and replaced with a fresh
            // empty object.
            if (val == null || JsonHelper.WasHacked)
            {
                if (!wasHacked && JsonHelper.WasHacked)
                {
                    JsonHelper.ClearHacking();
                }
                return default(T) != null ? default(T) : new T();
            }
            return val;
        }
        catch (Exception data)
        {
            Debug.LogWarning(data);
            // On a parse exception, the helper's path state is cleared and a fresh T is returned
            // below.
            JsonHelper.ClearPath();
        }
        return default(T) != null ? default(T) : new T();
    }

    static internal string GetPrefsKeyFor(string key)
    {
        // Prefs keys carry the client uid as a suffix, which keeps wealth and save state apart for
        // each account on one device. For example, "wealth" with uid "42" becomes "wealth42".
        return string.Format("{0}{1}", key, Session.IntegrationService.GetClientUid());
    }

    private IEnumerator ReportPaymentsCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(10f);
            // Runs every 10 seconds and skips the round when the queue is empty or the device has
            // no network.
            if (transactionContainer.transactionQueue.Count == 0)
            {
                continue;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                continue;
            }
            // Sends a snapshot of the queue. On success only those entries are removed, so
            // transactions added while the request was in flight stay queued for the next round.
            List<Transaction> transactionsCopy = new List<Transaction>(transactionContainer.transactionQueue);
            var request1 = GetReportTransactionsRequest(transactionsCopy);
            yield return StartCoroutine(SendPostRequestArray(
                request1, 
                transactionsCopy, delegate
                {
                    foreach (Transaction t in transactionsCopy)
                    {
                        transactionContainer.transactionQueue.Remove(t);
                    }
                    // Persisting right after removal keeps reported entries from being sent again
                    // after a restart.
                    SaveCurrentState();
                },
                (wwwRequest) => Debug.LogError("Request:" + wwwRequest + " error: [" + (wwwRequest != null ? wwwRequest.www.exception : null) + "]")
                ));
        }
    }

    private ReportTransactionsRequest GetReportTransactionsRequest(List<Transaction> transactionsCopy)
    {
        if (currentAuth == null)
        {
            return null;
        }
        ReportTransactionsRequest value = new ReportTransactionsRequest(transactionsCopy);
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Builds one transaction and sends it at once when the device is online. Example: consuming 5
    /// rubies from 20 reports value -5 and balance 15. When offline, or after a failed send, it is
    /// queued only when allowQueue is set.
    /// </summary>
    public void ReportConsume(WealthType resourceType, int value, int balance, TransactionType txType, Action successCallback = null, bool allowQueue = true)
    {
        Transaction transaction = new Transaction(resourceType, value, balance, txType);

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            List<Transaction> transactionList = new List<Transaction>();
            transactionList.Add(transaction);
            var request = GetReportTransactionsRequest(transactionList);
            StartCoroutine(SendPostRequestArray(
                request, 
                transactionList, (wwwRequest) =>
                {
                    // successCallback runs only after the server accepted the report, never for
                    // queued transactions.
                    if (null != successCallback)
                    {
                        successCallback();
                    }
                },
                (wwwRequest) =>
                {
                    // A single report that fails is queued for the periodic retry only when
                    // allowQueue is set. Otherwise it is dropped.
                    if (allowQueue)
                    {
                        transactionContainer.transactionQueue.Add(transaction);
                        Session.IntegrationService.SaveCurrentState();
                    }
                }));
        }
        else
        {
            if (allowQueue)
            {
                transactionContainer.transactionQueue.Add(transaction);
                Session.IntegrationService.SaveCurrentState();
            }
        }
    }

    public bool Fits(WealthType resourceType, int value)
    {
        return playerWealth.Fits(resourceType, value);
    }
    
    /// <summary>
    /// On success the order is: wealth, the ruby hook on the session player, the payment service,
    /// statistics, the server report, then the UI callback. A refused Consume changes and reports
    /// nothing.
    /// </summary>
    public bool Consume(WealthType resourceType, int value, TransactionType txType)
    {
        // Zero and negative amounts are refused, so Consume can never add wealth.
        if (value <= 0)
        {
            return false;
        }
        if (playerWealth == null)
        {
            Debug.LogWarning("Player walth is null, while consuming " + resourceType + ": " + value);
            return false;
        }
        if (playerWealth.Consume(resourceType, value, txType))
        {
            if (resourceType == WealthType.RUBIES)
            {
                if (Session.sessionPlayer != null)
                {
                    Session.sessionPlayer.OnRubiesConsumed(value);
                }
            }
            // The service receives the new balance, the signed change and the current UTC time.
            paymentService.OnWealthChanged(resourceType, playerWealth.Get(resourceType), -value, txType, DateTime.UtcNow);
            StatisticCollector.ReportConsume(resourceType, -value, playerWealth.Get(resourceType), txType);
            // The reported amount is negative, because consumption is sent to the server as a
            // signed change.
            ReportConsume(resourceType, -value, playerWealth.Get(resourceType), txType);
            OnRubiesChanged();
            return true;
        }
        return false;
    }

    public DateTime LastHeartIncrease
    {
        get { return playerWealth.LastHeartIncrease; }
        set { playerWealth.LastHeartIncrease = value; }
    }

    /// <summary>
    /// Returns 0, not an error, while wealth is missing.
    /// </summary>
    public int Get(WealthType resourceType)
    {
        if (playerWealth == null)
        {
            Debug.LogWarning("playerWealth = null, while Getting " + resourceType);
            return 0;
        }
        return playerWealth.Get(resourceType);
    }

    /// <summary>
    /// Removes locally and refreshes the UI without reporting a transaction, unlike GiveEnchant.
    /// </summary>
    public void RemoveEnchant(WealthType itemType)
    {
        playerWealth.RemoveEnchant(itemType);
        OnRubiesChanged();
    }

    /// <summary>
    /// Reported with value 1 and balance 1 under TransactionType.PurchaseLives, the same type used
    /// for life purchases.
    /// </summary>
    public void GiveEnchant(WealthType itemType)
    {
        playerWealth.GiveEnchant(itemType);
        ReportConsume(itemType, 1, 1, TransactionType.PurchaseLives);
        OnRubiesChanged();
    }

    public bool HasEnchant(WealthType itemType)
    {
        if (playerWealth == null)
        {
            Debug.LogWarning("playerWealth = null, while checking Enchant " + itemType);
            return false;
        }
        return playerWealth.HasEnchant(itemType);
    }

    /// <summary>
    /// Overwrites a value locally, with no server report and no statistic. Example: with a maximum
    /// of 5 lives, Set(LIVES, 7) stores 5.
    /// </summary>
    public void Set(WealthType resourceType, int amount)
    {
        if (resourceType == WealthType.LIVES)
        {
            // Lives are capped at the maximum allowed.
            amount = Math.Min(amount, RubySetup.MaxLives);
        }
        if (resourceType == WealthType.PREMIUM_ACCOUNT)
        {
            // The premium account is a flag, not a count. Any positive amount turns it on, and
            // zero or less turns it off.
            if (amount > 0)
            {
                playerWealth.GiveEnchant(WealthType.PREMIUM_ACCOUNT);
            }
            else
            {
                playerWealth.RemoveEnchant(WealthType.PREMIUM_ACCOUNT);
            }
        }
        else
        {
            playerWealth.Set(resourceType, amount);
        }
        OnRubiesChanged();
    }

    /// <summary>
    /// Adds without any server report or statistic, but the payment service learns of the change
    /// with the given time. Update and life bonuses use this path.
    /// </summary>
    public void AddLocally(WealthType resourceType, int amount, TransactionType txType, DateTime updateTime)
    {
        playerWealth.AddLocally(resourceType, amount, txType, updateTime);
        paymentService.OnWealthChanged(resourceType, playerWealth.Get(resourceType), amount, txType, updateTime);
        OnRubiesChanged();
    }

    /// <summary>
    /// Adds, records statistics and reports the signed amount to the server. Unlike AddLocally, the
    /// payment service is not told of the change.
    /// </summary>
    public void Add(WealthType resourceType, int amount, TransactionType txType)
    {
        if (playerWealth == null)
        {
            Debug.LogWarning("Player walth is null!");
            return;
        }
        playerWealth.AddLocally(resourceType, amount, txType, DateTime.UtcNow);
        StatisticCollector.ReportConsume(resourceType, amount, playerWealth.Get(resourceType), txType);
        ReportConsume(resourceType, amount, playerWealth.Get(resourceType), txType);
        OnRubiesChanged();
    }

    public void SaveProgress(string saveText, string desc, string currentHash, bool overwrite, int format)
    {
        // Runs one upload. The coroutine below orders uploads through saveTimer and the token.
        StartCoroutine(SaveProgressCoroutine(saveText, desc, currentHash, overwrite, format));
    }

    /// <summary>
    /// A token matches only while no newer top-level save has begun. Example: save 1 hangs past 300
    /// seconds, save 2 starts with token 2, and save 1's late response, carrying token 1, is then
    /// dropped.
    /// </summary>
    private bool FitToken(int localToken)
    {
        if (localToken == globalToken)
            return true;
        Debug.LogError("SAVE: save token "+localToken +" is old");
        return false;
    }

    /// <summary>
    /// The callback runs only for a good response. On a network error nothing is called, so an
    /// overwrite proceeds with the remote hash it already had.
    /// </summary>
    private IEnumerator GetServerInfo(Action<SaveLogInfo> callback)
    {
        var request = SaveInfoRequest();
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
        yield return StartCoroutine(www.www.WaitForResponse());
        if (www.www.exception != null)
        {
            Debug.Log("Error while processing request:" + www.www.exception + " request:" + www.www.InfoString(true));
        }
        else
        {
            SaveLogInfo info = (SaveLogInfo)WWWRequestEncoder.DecodeResponse<SaveLogInfo>(www);
            callback(info);
        }
    }

    /// <summary>
    /// Uploads saveText with its hash and the last known server hash. deep counts retries after
    /// NewerSaveExists and is never above 1, because only deep 0 starts a retry.
    /// </summary>
    private IEnumerator SaveProgressCoroutine(string saveText, string desc, string currentHash, bool overwrite, int format, int deep = 0)
    {
        if (currentAuth == null)
        {
            yield break;
        }
        // Only the first call in a chain waits out a save that is still in flight. Retries (deep >
        // 0) are already inside that chain. The 300-second timer also ends a wait whose response
        // never arrives.
        while (deep == 0 && saveTimer != null && !saveTimer.IsEnded())
        {
            yield return null;
        }
        // Every attempt, retries included, restarts the 300-second timer.
        saveTimer = new RealTimer(300f);
        if (deep == 0)
        {
            // Each new top-level save takes a new token. A response that comes back after a newer
            // save has started no longer matches FitToken and is dropped.
            globalToken++;
        }
        int localToken = globalToken;

        // Save text that is still in plain form is Base64-encoded before upload.
        if (Encryption.IsDecrypted(saveText))
        {
            saveText = Convert.ToBase64String(Encoding.UTF8.GetBytes(saveText));
        }

        if (overwrite)
        {
            // For an overwrite, the server's current hash is fetched first and sent as
            // lastSaveHash, so the server accepts the overwrite instead of rejecting it as stale.
            yield return StartCoroutine(GetServerInfo(delegate(SaveLogInfo info)
            {
                // The fetched hash is applied only while this save is still the current one.
                if (info != null && FitToken(localToken))
                    saveState.remoteSaveHash = info.saveHash;
            }));
            // If a newer save began during the fetch, this one stops here.
            if (!FitToken(localToken))
            {
                StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, string.Empty, desc, "timout_on_get_server_hash");
                yield break;
            }
        }
        Debug.Log("SAVE: Start saving to server, currentHash:" + currentHash + " lastKnownRemoteSave:" + saveState.remoteSaveHash + " token " + localToken);
        StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, string.Empty, desc, "start_saving");
        // Recording the hashes before sending is what lets HasHash later recognize a server hash
        // as one this client uploaded.
        SaveTransaction saveTransaction = new SaveTransaction();
        saveTransaction.LocalSaveHash = currentHash;
        saveTransaction.RemoteSaveHash = saveState.remoteSaveHash;
        saveTransaction.LocalDescription = desc;
        
        saveTransactions.StartTransaction(saveTransaction);
        Request saveProgressRequest = SaveProgressRequest(saveText, desc, currentHash, saveState.remoteSaveHash, format);
        StartCoroutine(SendPostRequest(saveProgressRequest, request =>
        {
            // A stale response is dropped without touching saveTimer, which now belongs to the
            // newer save.
            if (!FitToken(localToken))
            {
                StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, string.Empty, desc, "timout_on_request");
                return;
            }
            try
            {
                SaveLogInfo logInfo = (SaveLogInfo)WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);
                if (logInfo != null)
                {
                    StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, logInfo.saveHash, desc, "saved");
                    Debug.Log("SAVE: Saved to server hash: " + logInfo.saveHash);
                    // The server's new hash becomes the known base and is persisted, so the next
                    // upload names it as lastSaveHash.
                    saveState.remoteSaveHash = logInfo.saveHash;
                    SaveCurrentState();
                    // Clearing the timer lets the next queued save start right away, without
                    // waiting out the 300 seconds.
                    saveTimer = null;
                }
                else
                {
                    StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "empty", desc, "not_saved_null_response");
                    saveTimer = null;
                }
            }
            catch (Error e)
            {
                // "NewerSaveExists" means the server moved past our lastSaveHash. If its hash is
                // one this client uploaded itself, the save is retried once against that hash.
                if (e.error == "NewerSaveExists")
                {
                    StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", desc, "newer_save_exist");
                    Debug.Log("SAVE: Newer save exists");
                    // Only the top-level attempt tries to recover. A NewerSaveExists on the retry
                    // is recorded and nothing more happens, so saveTimer stays set until its 300
                    // seconds end.
                    if (deep == 0)
                    {
                        StartCoroutine(SendPostRequest(SaveInfoRequest(), delegate(WWWRequest www)
                        {
                            if (!FitToken(localToken))
                                return;
                            var resp = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(www);
                            Debug.Log("SAVE: Remote save info:" + resp.saveHash + " but expected " + saveState.remoteSaveHash + " TODO:offer to choose between local/remote");
                            if (saveTransactions.HasHash(resp.saveHash))
                            {
                                saveState.remoteSaveHash = resp.saveHash;
                                Debug.Log("SAVE: Remembered save hash! " + resp.saveHash + ". Restart saving process.");
                                StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", desc, "remember_server_hash");
                                // The retry passes deep + 1, which skips the timer wait and keeps
                                // the same token, so the retry is never seen as stale.
                                StartCoroutine(SaveProgressCoroutine(saveText, desc, currentHash, overwrite, format, deep + 1));
                            }
                            else
                            {
                                // A server hash this client never uploaded cannot be taken as a
                                // base, so this upload is abandoned and the timer is cleared.
                                saveTimer = null;
                                StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", desc, "cannot_remember");
                                Debug.Log("SAVE: nothing we can do.");
                            }
                        }));
                    }
                }
                else 
                {
                    StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", e.ToString(), "unknown_error");
                    Debug.Log("SAVE: Error: " + e);
                    saveTimer = null;
                }
            }
            catch (Exception e)
            {
                Session.LogFatal("SAVE: " + e);
                StatisticCollector.SaveInfo(currentHash, saveState.remoteSaveHash, "unknown", e.ToString(), "fatal_error");
                saveTimer = null;
            }
        }));
    }
    
    /// <summary>
    /// lastSaveHash names the server save this upload follows. When the server holds something
    /// else, the NewerSaveExists error handled above comes back.
    /// </summary>
    private Request SaveProgressRequest(string aData, string aDesc, string currentHash, string lastSaveHash, int format)
    {
        if (currentAuth == null)
        {
            return null;
        }
        SaveProgressRequest request = new SaveProgressRequest();
        request.data = aData;
        request.desc = aDesc;
        request.currentSaveHash = currentHash;
        request.lastSaveHash = lastSaveHash;
        request.format = format;
        WrapRequest(request);
        return request;
    }

    public Request SaveInfoRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        SaveInfoRequest request = new SaveInfoRequest();
        WrapRequest(request);
        return request;
    }

    public GetWealthRequest GetWealthRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        GetWealthRequest getWealthRequest = new GetWealthRequest();
        WrapRequest(getWealthRequest);
        return getWealthRequest;
    }

    /// <summary>
    /// Replaces myInfo with a fresh record holding only name, photo and uid, so any
    /// friendInfoResponse merged earlier is dropped.
    /// </summary>
    public SyncMyInfoRequest SyncMyInfoRequest(string name, string photo, string gender, int age, string lang)
    {
        if (currentAuth == null)
        {
            return null;
        }
        myInfo = new FriendInfo();
        myInfo.name = name;
        myInfo.photo = photo;
        myInfo.uid = GetClientUid();
        SyncMyInfoRequest syncMyInfoRequest = new SyncMyInfoRequest(name, photo, gender, age, lang);
        WrapRequest(syncMyInfoRequest);
        return syncMyInfoRequest;
    }

    public IsFriendsRegisteredRequest IsFriendsRegisteredRequest(List<string> uids)
    {
        if (currentAuth == null)
        {
            return null;
        }
        IsFriendsRegisteredRequest value = new IsFriendsRegisteredRequest(uids);
        WrapRequest(value);
        return value;
    }

    public IsFriendsOnlineRequest IsFriendsOnlineRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        IsFriendsOnlineRequest value = new IsFriendsOnlineRequest();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Updates the nick on the existing player info in place, or creates a record that holds only
    /// the nick.
    /// </summary>
    public void SetPlayerInfo(PrefsString playerName)
    {
        if (myPlayerInfo != null)
        {
            myPlayerInfo.nick = (string)playerName;
            SetPlayerInfo(myPlayerInfo);
        }
        else
        {
            SetPlayerInfo(new PlayerInfoResponse
            {
                nick = (string)playerName,
            });
        }
    }

    public void SetPlayerInfo(PlayerInfoResponse response)
    {
        if (myPlayerInfo != response)
        {
            myPlayerInfo = response;
        }
    }

    /// <summary>
    /// Built once, the first time a payment service exists, and later calls return the cached
    /// object. It starts from the friend list entry for the own uid, or else from the service's
    /// client name with an empty photo.
    /// </summary>
    public FriendInfo GetMyInfo()
    {
        if (Session.PaymentServiceExists() && myInfo == null)
        {
            string clientUid = GetClientUid();
            if (FriendExists(clientUid))
            {
                myInfo = GetFriendInfo(clientUid);
            }
            else
            {
                myInfo = new FriendInfo();
                myInfo.name = paymentService.GetClientName();
                myInfo.photo = string.Empty;
                myInfo.uid = clientUid;
            }
            if (myPlayerInfo == null)
            {
                // The answer arrives later through SetPlayerInfo. This call's result does not get
                // those fields filled in.
                RequestPlayerInfo();
            }
            else
            {
                if (string.IsNullOrEmpty(myInfo.photo))
                {
                    myInfo.photo = myPlayerInfo.photo;
                }
                if (string.IsNullOrEmpty(myInfo.name))
                {
                    myInfo.name = myPlayerInfo.nick;
                }
                if (myInfo.friendInfoResponse == null)
                {
                    myInfo.friendInfoResponse = new FriendInfoResponse();
                }
                // Each field is filled from the player info only when still empty or zero, so
                // values that came from the friend list win.
                if (myInfo.friendInfoResponse.rating == 0)
                {
                    myInfo.friendInfoResponse.rating = (int)myPlayerInfo.rating;
                }
                if (string.IsNullOrEmpty(myInfo.friendInfoResponse.name))
                {
                    myInfo.friendInfoResponse.name = myInfo.name;
                }
            }

            // An empty name gets a generated one as a last resort.
            if (myInfo.name == string.Empty)
            {
                myInfo.name = SdUtils.GenerateMyName();
            }
        }
        return myInfo;
    }

    public LevelDoneRequest GetLevelDoneRequest(int level, Campaign campaign, bool win)
    {
        if (currentAuth == null)
        {
            return null;
        }
        LevelDoneRequest value = new LevelDoneRequest(level, campaign, win);
        WrapRequest(value);
        return value;
    }

    public DuelGetInvite DuelGetInvite()
    {
        if (currentAuth == null)
        {
            return null;
        }
        DuelGetInvite value = new DuelGetInvite();
        WrapRequest(value);
        return value;
    }

    public PingRequest GetPingRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        PingRequest value = new PingRequest();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Started by name from OnAuthorizationSuccessSaveReady, so a restart replaces the running
    /// loop. Each round waits 1 second, pings, then waits 20 seconds, or 120 in light mode, so a
    /// normal round takes about 21 seconds.
    /// </summary>
    private IEnumerator PingCoroutine()
    {
        Timer lightModetimer = null;
        while (true)
        {
            yield return new WaitForSeconds(1f);
            PingRequest pingRequest = GetPingRequest();

            yield return StartCoroutine(SendPostRequest(pingRequest, request =>
            {
                try
                {
                    // Decoded fields are applied in turn: new bonuses, then the statistics
                    // setting, gifts and any attached command.
                    P pingResponse = WWWRequestEncoder.DecodeResponse<P>(request);
                    if (pingResponse != null)
                    {
                        if (pingResponse.bonuses != null && pingResponse.bonuses.Count > 0)
                        {
                            LoginData.bonuses.AddRange(pingResponse.bonuses);
                            ShowGiftsAndBonusesPopup();
                        }
                        // A statistics level of 10 also turns on verbose logging of all HTTP
                        // requests.
                        if (pingResponse.sl != 0)
                        {
                            GlobalSetup.LevelOfStatistic = pingResponse.sl;
                            if (pingResponse.sl == 10)
                            {
                                HTTP.Request.LogAllRequests = true;
                                HTTP.Request.VerboseLogging = true;
                            }
                        }
                        if (pingResponse.gifts != null && pingResponse.gifts.Count > 0)
                        {
                            AddGifts(pingResponse.gifts);
                        }
                        if (pingResponse.command != null)
                        {
                            pingResponse.command.DoCommand();
                        }
                    }
                }
                catch (Error e)
                {
                    if (e.error == "ServerOverloaded")
                    {
                        Debug.Log("LightMode active");
                        lightMode = true;
                        // The timer is replaced on each overload reply, so light mode lasts until
                        // 600 seconds after the last such reply.
                        lightModetimer = new Timer(600);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }));
            // While the server reports overload, pings slow to one every 120 seconds and chat
            // polling stops. After 600 seconds the normal 20-second interval resumes.
            if (lightMode)
            {
                if (lightModetimer != null && lightModetimer.IsEnded())
                {
                    Debug.Log("LightMode inactive");
                    lightMode = false;
                    yield return new WaitForSeconds(20f);
                }
                else
                {
                    yield return new WaitForSeconds(120f);
                }
            }
            else
            {
                yield return new WaitForSeconds(20f);
            }
            
        }
    }

    /// <summary>
    /// Gifts are queued in arrival order and the popup chain is started. Nothing shows before
    /// Ready.
    /// </summary>
    internal void AddGifts(List<GiftResponse> gifts)
    {
        if (currentGifts == null)
        {
            currentGifts = new List<GiftResponse>();
        }
        currentGifts.AddRange(gifts);
        ShowGiftsAndBonusesPopup();
    }

    /// <summary>
    /// Reports the level to the service and posts a share request with an empty message. The
    /// response is ignored.
    /// </summary>
    public void OnLevelUp(MonsterKind monsterKind, int newLevel)
    {
        paymentService.ReportHeroLevelUp(monsterKind, newLevel);
        StartCoroutine(SendPostRequest(ShareLevelRequest(newLevel, paymentService.GetPartnerName(), null), request => { }));
    }

    public void ReportCampaignCompleted(Campaign campaign)
    {
        paymentService.ReportCampaignCompleted(campaign);
    }

    /// <summary>
    /// The message is empty when no share object is given.
    /// </summary>
    public ShareLevelRequest ShareLevelRequest(int level, string source, ShareObject data = null)
    {
        if (currentAuth == null)
        {
            return null;
        }
        string msg = string.Empty;
        if (data != null)
        {
            msg = data.message;
        }
        ShareLevelRequest shareLevelRequest = new ShareLevelRequest(level, source, msg);
        WrapRequest(shareLevelRequest);
        return shareLevelRequest;
    }

    public ShareUnlockRequest ShareUnlockRequest(string source, ShareObject data)
    {
        if (currentAuth == null)
        {
            return null;
        }
        ShareUnlockRequest request = new ShareUnlockRequest(source, data.message);
        WrapRequest(request);
        return request;
    }

    public void ChangeUid(string uid, string data, Action<ChangeUidResponse> callback)
    {
        // callback receives the decoded response, which may be null.
        StartCoroutine(SendPostRequest(ChangeUidRequest(uid, data), www =>
        {
            callback(WWWRequestEncoder.DecodeResponse<ChangeUidResponse>(www));
        }));
    }

    public void ReportRefererRequest(string uid)
    {
        StartCoroutine(SendPostRequest(ReportReferer(uid), request => { }));
    }

    public ChangeUidRequest ChangeUidRequest(string uid, string data)
    {
        if (currentAuth == null)
        {
            return null;
        }
        ChangeUidRequest request = new ChangeUidRequest(uid, data);
        WrapRequest(request);
        Debug.Log("Uid: " + uid + ", data: " + data);
        return request;
    }

    public ReferralRequest ReportReferer(string uid)
    {
        if (currentAuth == null)
        {
            return null;
        }
        ReferralRequest request = new ReferralRequest(uid);
        WrapRequest(request);
        return request;
    }

    public SyncFriendsRequest SyncFriendsRequest(List<SyncFriend> friends)
    {
        if (currentAuth == null)
        {
            return null;
        }
        SyncFriendsRequest request = new SyncFriendsRequest(friends);
        WrapRequest(request);
        return request;
    }

    /// <summary>
    /// Cancels any earlier matchmaking run and starts PlayGame with a fresh state set to Waiting.
    /// </summary>
    public void PlayMultiplayerGame(MultiplayerGameType type, MultiplayerCallback multiplayerCallback)
    {
        // The coroutine is started by name so that StopCoroutine("PlayGame") can cancel an earlier
        // matchmaking run.
        StopCoroutine("PlayGame");
        multiplayerState = new MultiplayerState(type, multiplayerCallback);
        multiplayerState.gameState = GameState.Waiting;
        StartCoroutine("PlayGame");
    }

    /// <summary>
    /// Only prepares state for a duel. No matchmaking runs, and the game id arrives later through
    /// the Register methods.
    /// </summary>
    public void WaitDuel(MultiplayerCallback multiplayerCallback)
    {
        multiplayerState = new MultiplayerState(MultiplayerGameType.Duel, multiplayerCallback);
    }

    /// <summary>
    /// Restarts matchmaking with the current state, which keeps its type and callback.
    /// </summary>
    public void FailedToConnectMultiplayerGame()
    {
        StopCoroutine("PlayGame");
        StartCoroutine("PlayGame");
    }

    /// <summary>
    /// Does nothing outside a match. It marks the state Stopping and tells the callback before the
    /// finish report is sent.
    /// </summary>
    public void FinishMultiplayerGame(bool winner)
    {
        if (multiplayerState != null)
        {
            multiplayerState.gameState = GameState.Stopping;
            multiplayerState.multiplayerCallback.OnMultiplayerEnded();
            StartCoroutine(StopGameCoroutine(winner));
        }
    }

    private IEnumerator StopGameCoroutine(bool winner)
    {
        // The request is built first because it reads the game id from the state that is cleared
        // next.
        GameStatusUpdateRequest value = GetGameStatusUpdateRequest(multiplayerState.gameId, winner, "COMPLETE", "finished");
        // State is cleared before the request is sent, so a new game can start while the finish
        // report is still on its way.
        multiplayerState = null;
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(value);
        // The finish report is awaited before the cached ratings are dropped.
        yield return StartCoroutine(www.www.WaitForResponse());
        // The game moved the ratings: the lobby's data kept of the player and the friends is fetched again.
        foreach (FriendInfo info in new List<FriendInfo>(ourFriends.Values) { myInfo })
        {
            if (info != null)
            {
                info.friendInfoResponse = null;
            }
        }
    }

    private GameStatusUpdateRequest GetGameStatusUpdateRequest(string gameId, bool isWinner, string status, string urlStatus)
    {
        if (currentAuth == null)
        {
            return null;
        }
        GameStatusUpdateRequest request = new GameStatusUpdateRequest(gameId, isWinner, status, urlStatus);
        WrapRequest(request);
        return request;
    }

    public void CancelGame()
    {
        StartCoroutine(CancelGameCoroutine());
    }

    /// <summary>
    /// Without auth no cancel request is sent, but matchmaking stops and the state is still
    /// cleared.
    /// </summary>
    private IEnumerator CancelGameCoroutine()
    {
        if (multiplayerState != null)
        {
            StopCoroutine("PlayGame");
            if (currentAuth != null)
            {
                CancelGameRequest cancel = new CancelGameRequest(multiplayerState.playerToken);
                WrapRequest(cancel);
                WWWRequest cancelRequest = WWWRequestEncoder.EncodeRequestWWWPost(cancel);
                yield return StartCoroutine(cancelRequest.www.WaitForResponse());
            }
            multiplayerState = null;
        }
    }

    /// <summary>
    /// Asks the lobby for a game of the "RANKED" type and keeps the player token. It then polls
    /// CheckGame until matched and tells the callback whether this client hosts or connects.
    /// </summary>
    private IEnumerator PlayGame()
    {
        if (currentAuth == null)
        {
            multiplayerState.multiplayerCallback.OnMultiplayerCancel();
            yield break;
        }
        Debug.Log("AskForGame");
        StatisticCollector.NetworkEvent("AskForGame", string.Empty);
        AskForGameRequest askForGameRequest = new AskForGameRequest("RANKED", "player@mail.example", Network.player.ipAddress, GlobalSetup.NetworkProtocolVersion);
        WrapRequest(askForGameRequest);
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(askForGameRequest);
        yield return StartCoroutine(www.www.WaitForResponse());
        // A null token resets the game type to None and cancels.
        PlayerToken playerTocken =  (PlayerToken)WWWRequestEncoder.DecodeResponse<PlayerToken>(www);
        if (playerTocken == null)
        {
            multiplayerState.GameType = MultiplayerGameType.None;
            multiplayerState.multiplayerCallback.OnMultiplayerCancel();
            yield break;
        }
        Debug.Log("game player token:" + playerTocken);
        multiplayerState.playerToken = playerTocken.playerToken;
        CheckGame checkGame = GetCheckGameRequest(playerTocken);
        LobbyStatus lobbyStatus = null;
        Timer timer = new Timer(90f);
        // Polls once a second until the lobby reports MATCHED_READY. After 90 seconds the callback
        // decides whether to give up. If it returns false, polling goes on.
        while (lobbyStatus == null || lobbyStatus.state != "MATCHED_READY")
        {
            yield return new WaitForSeconds(1f);
            WWWRequest encodeRequestWww = WWWRequestEncoder.EncodeRequestWWWPost(checkGame);
            yield return StartCoroutine(encodeRequestWww.www.WaitForResponse());
            lobbyStatus = (LobbyStatus)WWWRequestEncoder.DecodeResponse<LobbyStatus>(encodeRequestWww);
            Debug.LogWarning(lobbyStatus);
            if (lobbyStatus != null)
            {
                // The queue size is refreshed on each reply, and QueueSize reads it.
                multiplayerState.queueSize = lobbyStatus.queueSize;
            }
            if (timer.IsEnded())
            {
                // Once 90 seconds have passed, the callback is asked every second. A true answer
                // ends matchmaking without OnMultiplayerCancel.
                if (multiplayerState.multiplayerCallback.OnTimeoutCallback())
                {
                    yield break;
                }
            }
        }
        if (lobbyStatus == null || lobbyStatus.state != "MATCHED_READY")
        {
            multiplayerState.GameType = MultiplayerGameType.None;
            multiplayerState.multiplayerCallback.OnMultiplayerCancel();
            Debug.Log("Failed to match");
            if (lobbyStatus != null)
            {
                Debug.Log("Lobby status:" + lobbyStatus);
            }
            yield break;
        }
        Debug.Log("Lobby status:" + lobbyStatus);
        multiplayerState.gameId = lobbyStatus.gameId;
        Debug.Log("lobbyStatus.opponentInfo = " + lobbyStatus.opponentInfo);
        // The opponent record is built from the lobby's opponent info, and the whole status is
        // kept on Session.
        multiplayerState.opponentInfo = new FriendInfo(lobbyStatus.opponentInfo);
        Session.QuickPlayLobbyStatus = lobbyStatus;
        if (lobbyStatus.isHost)
        {
            multiplayerState.multiplayerCallback.OnRegisterGameServerMode(lobbyStatus.gameId);
        }
        else
        {
            multiplayerState.multiplayerCallback.OnRegisterConnectedClientMode(lobbyStatus.gameId);
        }
    }

    private CheckGame GetCheckGameRequest(PlayerToken playerToken)
    {
        if (currentAuth == null)
        {
            return null;
        }
        CheckGame value = new CheckGame
        {
            playerToken = playerToken.playerToken
        };
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Reports STARTED for the current game. ConnectedToServer sends the same status.
    /// </summary>
    public void PlayerConnected()
    {
        if (multiplayerState != null)
        {
            StartCoroutine(SendPostRequest(GetGameStatusUpdateRequest(multiplayerState.gameId, false, "STARTED", "started"), a => { }));
        }
    }

    /// <summary>
    /// Reports FAILED with the "finished" url status.
    /// </summary>
    public void FailedToConnect()
    {
        if (multiplayerState != null)
        {
            StartCoroutine(SendPostRequest(GetGameStatusUpdateRequest(multiplayerState.gameId, false, "FAILED", "finished"), a => { }));
        }
    }

    public void ConnectedToServer()
    {
        if (multiplayerState != null)
        {
            StartCoroutine(SendPostRequest(GetGameStatusUpdateRequest(multiplayerState.gameId, false, "STARTED", "started"), a => { }));
        }
    }

    public void Register(string username, string password, Action onRegister, Action<string> onFail)
    {
        StartCoroutine(RegisterCoroutine(username, password, onRegister, onFail));
    }

    /// <summary>
    /// The password is hashed and Base64-encoded before it leaves the device, and that encoded hash
    /// is what gets stored in prefs.
    /// </summary>
    private IEnumerator RegisterCoroutine(string username, string password, Action onRegister, Action<string> onFail)
    {
        byte[] passBytes = Encryption.Hash(password);
        string base64pass = Convert.ToBase64String(passBytes);
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(GetRegisterRequest(username, base64pass));
        yield return StartCoroutine(www.www.WaitForResponse());
        try
        {
            LoginToken loginToken = WWWRequestEncoder.DecodeResponse<LoginToken>(www);
            if (loginToken != null)
            {
                CurrentAuth = new AuthData(loginToken.loginToken);
                PlayerPrefs.SetString("login", username);
                PlayerPrefs.SetString("password", base64pass);
                onRegister();
            }
            else if (www.www.exception != null)
            {
                // A network failure is only logged here. onFail runs only when a response came
                // back without a token.
                Session.LogError("Cannot register: " + www.www.exception);
            }
            else
            {
                onFail(www.www.ResponseText());
            }
        }
        catch (Error e)
        {
            switch (e.error)
            {
                // Wrong credentials also remove the stored login and password, so they are not
                // reused.
                case "LoginCredentialsWrong":
                    PlayerPrefs.DeleteKey("login");
                    PlayerPrefs.DeleteKey("password");
                    break;
            }
            onFail(e.ToString());
        }
        catch (Exception e)
        {
            Session.LogWarning(e.ToString());
            onFail(e.ToString());
        }
    }

    private Request GetRegisterRequest(string username, string passBytes)
    {
        if (currentAuth == null)
        {
            return null;
        }
        RegisterRequest registerRequest = new RegisterRequest(username, passBytes);
        WrapRequest(registerRequest);
        return registerRequest;
    }

    /// <summary>
    /// Uploads current progress if needed and drops the session save before switching accounts. The
    /// new credentials are stored before authentication starts.
    /// </summary>
    public void Login(string playerName, string password, Action onSuccess, Action<string> onFail)
    {

        Session.SaveProgressToServerIfNeeded();
        Session.sessionPlayer = null;
        Session.Save = null;
        byte[] passBytes = Encryption.Hash(password);
        string base64pass = Convert.ToBase64String(passBytes);
        PlayerPrefs.SetString("login", playerName);
        PlayerPrefs.SetString("password", base64pass);

        // Login does not ignore a missing server save: a "NoSavesFound" error shows a message box.
        StartCoroutine(LoginCoroutine(onSuccess, onFail, false));
    }

    /// <summary>
    /// Authenticates through the payment service, then fetches save info. With ignoreSave the
    /// server save is not loaded, and with ignoreNoSaveError a missing server save counts as
    /// success.
    /// </summary>
    private IEnumerator LoginCoroutine(Action onSuccess, Action<string> onFail, bool ignoreNoSaveError, bool ignoreSave = false)
    {
        AuthRequest request = PaymentService.GetAuthRequest();
        // A service that has no auth request counts as success right away.
        if (request == null)
        {
            onSuccess();
            yield break;
        }

        yield return StartCoroutine(PaymentService.RequestAuthCoroutine(request));

        Request saveInfoRequest = SaveInfoRequest();
        // If auth did not succeed, SaveInfoRequest is null and the coroutine ends without calling
        // either callback.
        if (saveInfoRequest == null)
        {
            yield break;
        }
        StartCoroutine(SendPostRequest(saveInfoRequest, delegate(WWWRequest request1)
        {
            try
            {
                SaveLogInfo logInfo = (SaveLogInfo) WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request1);
                string err;
                // A save in a format this build cannot read is treated as absent.
                if (!SessionPlayer.IsValidSaveVersion(logInfo.format, out err))
                {
                    logInfo = null;
                }

                Debug.Log("Log info: " + logInfo);
                if (!ignoreSave)
                {
                    LoadServerSave(logInfo);
                }
                onSuccess();
            }
            catch (Error error)
            {
                // Without the ignore flag, any Error, including NoSavesFound, shows a message box
                // and calls neither onSuccess nor onFail.
                if (!(error.error == "NoSavesFound" && ignoreNoSaveError))
                {
                    Debug.Log("No saves on server: " + error);
                    Session.ShowMessageBox(error.ToString());
                }
                else
                {
                    onSuccess();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to access account, error: " + ex);
                Session.ShowMessageBox("Failed to access account, error: " + ex);
                onFail(ex.ToString());
            }
        }));
    }

    public bool IsAuthorized()
    {
        return currentAuth != null;
    }

    public bool HasCredintials()
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("login"));
    }

    /// <summary>
    /// Logged in means auth plus stored credentials. IsAuthorized checks auth only.
    /// </summary>
    public bool IsLoggedIn()
    {
        return currentAuth != null && !string.IsNullOrEmpty(PlayerPrefs.GetString("login"));
    }

    /// <summary>
    /// Uploads and drops the current account's progress, forgets the credentials and resets the
    /// hashes, then signs in anonymously.
    /// </summary>
    public void Logout()
    {
        Session.SaveProgressToServerIfNeeded();
        
        Session.sessionPlayer = null;
        Session.Save = null;
        
        PlayerPrefs.DeleteKey("login");
        PlayerPrefs.DeleteKey("password");
        saveState = new SaveProgressState();

        // After logout, an anonymous login runs with the save ignored. It creates a default save
        // in the first campaign that is unlocked by default and uploads it.
        StartCoroutine(LoginCoroutine(
                           delegate
                               {
                                   CampaignConfig campaign = null;
                                   // The loop only takes the first campaign from the sequence.
                                   foreach (var defaultCampaign in CampaignSetup.GetUnlockedByDefaultCampaigns())
                                   {
                                       campaign = defaultCampaign;
                                       break;
                                   }
                                   SessionPlayer player = SessionPlayer.CreateDefaultSave(campaign.Campaign);
                                   player.SaveProgress(postOnServer: true, overwrite: true);
                               },
                           delegate
                           {
                           },
                           true, true
                           ));
    }

    public int GetUnreportedTransactionsCount()
    {
        return transactionContainer.GetUnreportedTransactionsCount();
    }

    /// <summary>
    /// Rubies must be positive and affordable. Example: with a ratio of 100, converting 3 rubies
    /// adds 300 gold, and the save is then sent to the server.
    /// </summary>
    public bool ConvertRubies(int rubyCount)
    {
        if (rubyCount > 0 && Consume(WealthType.RUBIES, rubyCount, TransactionType.ConvertRubies))
        {
            Session.Save.AddGold(rubyCount*RubySetup.RubiesToGoldRatio);
            Session.SaveToServer(false, true, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The pack's config gives both the ruby cost and the gold amount. An unknown pack, or too few
    /// rubies, changes nothing.
    /// </summary>
    public bool ConvertRubiesToGold(GoldPack goldKey)
    {
        GoldPackConfig goldCost;
        if(RubySetup.GoldExchangeRatesDict.TryGetValue(goldKey, out goldCost) &&  Consume(WealthType.RUBIES, goldCost.Ruby, TransactionType.ConvertRubiesWithBonus))
        {
            Session.Save.AddGold(goldCost.Gold);
            Session.SaveToServer(false, true, false);
            return true;
        }
        return false;
    }

    public bool ConvertRubiestoStarsWithBonus(int starKey)
    {
        int rewardStars;
        // The value found in the table is spent in rubies, while starKey is what the player is
        // credited with as stars.
        if (RubySetup.StarsExchangeRatesDict.TryGetValue(starKey, out rewardStars) && Consume(WealthType.RUBIES, rewardStars, TransactionType.PurchaseStars))
        {
            Session.Save.AssignBoughtStars(starKey);
            Session.SaveToServer(false, true, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: with a ratio of 10, converting 25 rubies spends all 25 and assigns 2 stars.
    /// </summary>
    public bool ConvertRubiesToStars(int rubyCount)
    {
        if (rubyCount > 0 && Consume(WealthType.RUBIES, rubyCount, TransactionType.PurchaseStars))
        {
            // Integer division drops any rubies left over past a whole star.
            Session.Save.AssignBoughtStars(rubyCount / RubySetup.StarToRubyRatio);
            Session.SaveToServer(false, true, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Empty without a payment service, which makes prefs keys fall back to the bare key.
    /// </summary>
    public string GetClientUid()
    {
        if (!Session.PaymentServiceExists())
        {
            Debug.Log("Payment service = NULL while getting client Uid");
            return string.Empty;
        }
        return paymentService.GetClientId();
    }

    /// <summary>
    /// An empty nick gets a generated one before the response is stored. It is stored even when
    /// responseCallback is null.
    /// </summary>
    public void RequestPlayerInfo(Action<PlayerInfoResponse> responseCallback = null)
    {
        StartCoroutine(SendPostRequest(GetPlayerInfoRequest(), 
            request =>
            {
                PlayerInfoResponse response = (PlayerInfoResponse)
                       WWWRequestEncoder.DecodeResponse<PlayerInfoResponse>(request);
                if (string.IsNullOrEmpty(response.nick))
                {
                    response.nick = SdUtils.GenerateMyName();
                }
                SetPlayerInfo(response);
                if (null != responseCallback)
                {
                    responseCallback(response);
                }
            }
            ));
    }

    private Request GetPlayerInfoRequest()
    {
        if (currentAuth == null)
        {
            return null;
        }
        PlayerInfoRequest value = new PlayerInfoRequest();
        WrapRequest(value);
        return value;
    }

    public static int GetGoldCostInRubies(int upgradeCost)
    {
        // Rounds up, so a partial ruby counts as a whole one. For example, cost 250 at a ratio of
        // 100 needs 3 rubies.
        return Convert.ToInt32(Mathf.Ceil((upgradeCost*1f/RubySetup.RubiesToGoldRatio)));
    }

    /// <summary>
    /// The share info popup opens only during a running match that the player has not paused by
    /// hand.
    /// </summary>
    public void PopupOpened(string browserName = "")
    {
        Debug.Log("Message from JS: PopupOpened! Need to PAUSE game? Browser:" + browserName);
        if (The.gameLogic != null && The.gameLogic.GameStarted)
        {
            if (!The.gameLogic.IsPausedManual())
            {
                GuiBase.OpenShareInfoPopup();
            }
        }
    }

    public void PopupClosed(string browserName = "")
    {
        Debug.Log("Message from JS: PopupClosed! Need to unpause game? Browser:" + browserName);
        GuiBase.CloseShareInfoPopup();
    }

    public void PopupNotOpened(string browserName = "")
    {
        {
            Debug.Log("Message from JS: PopupNotOpened! Need to show popup unblock!  Browser:" + browserName);
            GuiBase.OpenPopupUnblockPopup(browserName);
        }
    }

    public void OpenPaymentWindow()
    {
        Debug.Log("Message from JS: OpenPaymentWindow");
        GuiBase.OpenPaymentWindow(null);
    }

    /// <summary>
    /// Regular messages get the sender's name in front, as in "Player: hello". Other types are sent
    /// unchanged. Sending also returns newer messages to action.
    /// </summary>
    public void SendChat(string text, MsgType type, Action<List<ChatMsg>> action, string roomName)
    {
        string msg;
        if(type == MsgType.Msg)
            msg = Session.IntegrationService.GetMyInfo().name + ": " + text;
        else
            msg =  text;
        StartChat(msg, type, action, roomName);
    }

    public void StartChat(string msg, MsgType type, Action<List<ChatMsg>> action, string roomName)
    {
        StartCoroutine(SendPostRequest(GetChatMessage(lastChatPos, msg, roomName, type), 
            request =>
                {
                        // The reply lists messages after lastChatPos. When it is empty, the
                        // position stays where it was.
                        var resp = WWWRequestEncoder.DecodeResponseArray<ChatMsg>(request);
                    if (resp.Count > 0)
                    {
                        // The last message's id becomes the position for the next poll, so only
                        // newer messages come back.
                        var msgSend = resp[resp.Count - 1];
                        lastChatPos = msgSend.id;
                    }
                    action(resp);
                }
            ));
    }

    /// <summary>
    /// Polls new messages for the room named by the current language. It is skipped entirely in
    /// light mode.
    /// </summary>
    public void GetChat(Action<List<ChatMsg>> action)
    {
        if (lightMode)
        {
            return;
        }
        StartCoroutine(SendPostRequest(GetChatRequest(lastChatPos, Localization.language),
                request =>
                {
                    var resp = WWWRequestEncoder.DecodeResponseArray<ChatMsg>(request);
                    if (resp.Count > 0)
                    {
                        var msgSend = resp[resp.Count - 1];
                        lastChatPos = msgSend.id;
                    }
                    action(resp);
                }
            ));
    }

    private Request GetChatRequest(int lastPos, string room)
    {
        if (currentAuth == null)
        {
            return null;
        }
        Request request = new GetChatRequest(lastPos, room);

        WrapRequest(request);
        return request;
    }

    private Request GetChatMessage(int pos, string msg, string rmNm, MsgType type)
    {
        if (currentAuth == null)
        {
            return null;
        }
        Request request = new SendMessageRequest(pos, msg, rmNm, type);
        WrapRequest(request);
        return request;
    }

    public void ReceiveResult(string receiveResult)
    {
            Debug.Log("ReceiveResult");
            Debug.Log(receiveResult);
    }

    /// <summary>
    /// Runs each frame. It grants lives for ended timers, then tells the service which timers
    /// ended.
    /// </summary>
    void Update()
    {
        List<WealthType> wealthToRemove = new List<WealthType>();
        // Iterates over a copy, because AddLocally and IncomeTimerEnded can change incomeMap while
        // the loop runs.
        var safeIncomeMap = new List<KeyValuePair<WealthType, DateTimeTimer>>(incomeMap);
        foreach (KeyValuePair<WealthType, DateTimeTimer> wealth in safeIncomeMap)
        {
            // Only LIVES are granted by timer. Each ended timer adds one life, stamped with the
            // timer's end time rather than the current time.
            if (wealth.Key != WealthType.LIVES || !wealth.Value.IsEnded())
            {
                continue;
            }
            wealthToRemove.Add(wealth.Key);
            AddLocally(wealth.Key, 1, TransactionType.LifeIncomeByTimer, wealth.Value.endTime);
        }
        // The map entries are not removed here. If an ended timer is not replaced or removed
        // through SetSecondsTilNextIncome or RemoveNextIncome, the next frame adds another life.
        foreach (WealthType type in wealthToRemove)
        {
            paymentService.IncomeTimerEnded(type);
        }
        // Clears all pending local notifications on every frame.
        Notifications.RemoveAllLocalNotifications();
    }

    /// <summary>
    /// Seconds left on the type's income timer, or 0 when none is set.
    /// </summary>
    public float GetNextWealthUpdateDelay(WealthType type)
    {
        DateTimeTimer value;
        if (incomeMap.TryGetValue(type, out value))
        {
            return value.Left();
        }
        return 0f;
    }

    /// <returns>Returns whether Transaction was successful</returns>
    public bool ConvertRubiesToLives(int rubyCount)
    {
        if (rubyCount > 0 && Consume(WealthType.RUBIES, rubyCount, TransactionType.PurchaseLives))
        {
            AddLocally(WealthType.LIVES, rubyCount/RubySetup.LifeToRubyRatio, TransactionType.PurchaseLives,
                       DateTime.UtcNow);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 	Amount of seconds till next wealth income
    /// </summary>
    public void SetSecondsTilNextIncome(WealthType resourceType, long secondsTillNext)
    {
        Debug.Log("Seconds till next:" + secondsTillNext +
                  " res:" + resourceType);
        incomeMap[resourceType] = new DateTimeTimer((float)secondsTillNext);
    }

    public void RemoveNextIncome(WealthType wealthType)
    {
        incomeMap.Remove(wealthType);
    }

    public void ReturnLife()
    {
        // Premium accounts never use lives, so nothing is returned to them.
        if (!IsPremiumAccount())
        {
            Add(WealthType.LIVES, 1, TransactionType.ReturnLife);
        }
    }

    public void OnLoginFailed(string message)
    {
        callback.OnLoginFailed(message);
    }

    public void OnConnectionFailed(string errorMessage)
    {
        callback.OnConnectionFailed(errorMessage);
    }    

    /// <summary>
    /// This class's own handler. Restarting the ping loop by name keeps only one running.
    /// </summary>
    public void OnAuthorizationSuccessSaveReady()
    {
        StopCoroutine("PingCoroutine");
        StartCoroutine("PingCoroutine");
    }

    /// <summary>
    /// True when the bonus was applied and can leave the pending list. Rubies give false, star,
    /// gold and item bonuses need a loadable save, and an unlisted reward type throws.
    /// </summary>
    private static bool ApplyBonusOnStartup(BonusResponse bonus)
    {
        switch (bonus.rewardType)
        {
            case RewardType.RUBIES:
                //Don't do anything, shown in popup
                break;
            case RewardType.STARS:
                SessionPlayer sessionPlayer = Session.LoadSave(false);
                if (sessionPlayer != null)
                {
                    sessionPlayer.AssignBoughtStars(bonus.amount);
                    Session.SoftSave();
                    return true;
                }
                return false;
            case RewardType.GOLD:
                SessionPlayer sessionPlayer2 = Session.LoadSave(false);
                if (sessionPlayer2 != null)
                {
                    sessionPlayer2.AddBonusGold(bonus.amount);
                    Session.SoftSave();
                    return true;
                }
                return false;
            case RewardType.LIFE:
                Session.IntegrationService.AddLocally(WealthType.LIVES, bonus.amount, TransactionType.ReturnLife, DateTime.UtcNow);
                return true;
            case RewardType.ITEM:
                try
                {
                    SessionPlayer player = Session.LoadSave(false);
                    if (player != null)
                    {
                        // The bonus name must match an ArtifactKind member, or Enum.Parse throws
                        // into the catch below.
                        ArtifactKind artifactKind = (ArtifactKind)Enum.Parse(typeof(ArtifactKind), bonus.name);
                        // A bonus amount of 0 or below still grants 1.
                        Artifact artifact = player.CreateArtifact(artifactKind, Mathf.Max(1, bonus.amount));
                        player.CollectArtifact(artifact, ArtifactCollectType.GotAsGift, true);
                        Session.SoftSave();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Wrong artifact name in bonus:" + bonus.name + " exception:" + e);
                }
                // An item bonus whose artifact name cannot be parsed still returns true, so the
                // bonus is removed from the list instead of failing again on every check.
                return true;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return false;
    }
    #region Callback

    /// <summary>
    /// Unlike the other forwarders, this one tolerates a missing callback.
    /// </summary>
    public void OnRubiesChanged()
    {
        if (callback != null)
        {
            callback.OnRubiesChanged();
        }
    }

    public void OnLoadFromBackup()
    {
        callback.OnLoadFromBackup();
    }

    public void OnFriendsReceived()
    {
        callback.OnFriendsReceived();
    }

    public void OnPaymentSystemInit()
    {
        callback.OnPaymentSystemInit();
    }

    #endregion

    #region FriendManagement

    /// <summary>
    /// Returns a copy, so callers can change it without touching the dictionary.
    /// </summary>
    public List<FriendInfo> GetFriends()
    {
        if (ourFriends == null)
        {
            return new List<FriendInfo>();
        }
        return new List<FriendInfo>(ourFriends.Values);
    }

    public int GetFriendsCount()
    {
        if (ourFriends != null)
        {
            return ourFriends.Count;
        }
        return 0;
    }

    public bool FriendExists(string friendUid)
    {
        if (string.IsNullOrEmpty(friendUid))
        {
            Debug.Log("Trying to search for empty friend!");
            return false;
        }
        if (ourFriends != null && ourFriends.ContainsKey(friendUid))
        {
            return true;
        }
        return false;
    }

    public FriendInfo GetFriendInfo(string friendUid)
    {
        if (FriendExists(friendUid))
        {
            return ourFriends[friendUid];
        }
        return null;
    }

    /// <summary>
    /// Example: holding {a, b} and receiving [b, c] removes a, keeps the existing b object and adds
    /// c. A null list removes every friend.
    /// </summary>
    public void UpdateFriends(List<FriendInfo> friends)
    {
        if (ourFriends == null)
        {
            ourFriends = new Dictionary<string, FriendInfo>();
        }
        List<FriendInfo> listForDelete = new List<FriendInfo>();
        // Friends missing from the new list are removed first. Then new ones are added, and
        // entries that already exist keep their current object and state.
        foreach (KeyValuePair<string, FriendInfo> info in ourFriends)
        {
            bool stillExists = false;
            foreach (FriendInfo friend in friends ?? new List<FriendInfo>())
            {
                if (friend.uid == info.Key)
                {
                    stillExists = true;
                    break;
                }
            }
            if (!stillExists)
            {
                listForDelete.Add(info.Value);
            }
        }
        foreach (FriendInfo staleFriend in listForDelete)
        {
            Debug.LogWarning("Removing friend:" + staleFriend.name);
            ourFriends.Remove(staleFriend.uid);
        }
        if (friends != null)
        {
            Debug.LogWarning("Adding new friends:" + friends.Count);
            foreach (FriendInfo newFriend in friends)
            {
                if (!FriendExists(newFriend.uid))
                {
                    ourFriends.Add(newFriend.uid, newFriend);
                }
            }
        }
        else
        {
            Debug.LogWarning("No new friends found, NRE");
        }
        OnFriendsReceived();
    }

    /// <summary>
    /// Builds bare records with uid, name, last name and photo, then merges them like the list
    /// above, so existing friends keep their current object.
    /// </summary>
    public void UpdateFriends(List<SyncFriend> syncFriends)
    {
        List<FriendInfo> responses = new List<FriendInfo>();
        foreach (SyncFriend syncFriend in syncFriends)
        {
            FriendInfo info = new FriendInfo();
            info.uid = syncFriend.uid;
            info.name = syncFriend.name;
            info.lastName = syncFriend.lastName;
            info.photo = syncFriend.photo;
            responses.Add(info);
        }
        UpdateFriends(responses);
    }

    /// <summary>
    /// Marks the listed friends as online. Friends not in the reply keep whatever online value they
    /// had.
    /// </summary>
    public void UpdateFriendsOnlineStatus()
    {
        StartCoroutine(SendPostRequest(IsFriendsOnlineRequest(), www =>
        {
            IsFriendsRegisteredResponse response = WWWRequestEncoder.DecodeResponse<IsFriendsRegisteredResponse>(www);
            foreach (string uid in response.uids)
            {
                if (FriendExists(uid))
                {
                    FriendInfo info = GetFriendInfo(uid);
                    info.online = true;
                }
            }
        }
        ));
    }  

    #endregion

    public void InviteFriends()
    {
        paymentService.InviteFriends();
    }

    public void InventoryGive(Artifact artifact)
    {
        // Sends the artifact kind name and its expiry. The response is ignored.
        StartCoroutine(SendPostRequest(GetInventoryGiveRequest(artifact.ArtifactKind.ToString(), artifact.expireDate), request => { }));
    }

    private Request GetInventoryGiveRequest(string itemName, DateTime? duration)
    {
        if (currentAuth == null)
        {
            return null;
        }
        InventoryGiveRequest request = new InventoryGiveRequest(itemName, duration);
        WrapRequest(request);
        return request;
    }

    public void StartSystem(IntegrationCallback aCallback)
    {
        StartCoroutine(StartSystemCoroutine(aCallback));
    }

    public IEnumerator StartSystemCoroutine(IntegrationCallback aCallback)
    {
        // Every path ends in Init. A failed fetch of the lobby list keeps the default lobby
        // address.
        Debug.Log("Starting integration system...");
        if (PartnerSetup.CurrentPartnerConfig.AuthDisabled)
        {
            Session.IntegrationService.Init(aCallback);
            yield break;
        }
        // The random query string keeps the lobby list from being served out of a cache.
        string url = GlobalSetup.LobbyServersUrl + "?" + UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        WWW lobbies = new WWW(url);
        yield return lobbies;
        if (!string.IsNullOrEmpty(lobbies.error))
        {
            Debug.LogError("Failed to fetch list of lobbies, using default");
            Session.IntegrationService.Init(aCallback);
            yield break;
        }
        JsonReaderSettings settings = new JsonReaderSettings();
        settings.AllowUnquotedObjectKeys = true;
        JsonReader reader = new JsonReader(lobbies.text, settings);
        Debug.Log(lobbies.text);
        LInfo lobbyInfo = (LInfo)reader.Deserialize(typeof(LInfo));
        // A parsed list with no hosts leaves the address unchanged but still copies it to the
        // payments address.
        if (lobbyInfo != null)
        {
            List<HostInfo> hosts = lobbyInfo.s;
            if (hosts.Count > 0)
            {
                // The lobby host is picked from a hash of the device ID, so each device keeps
                // getting the same host while the list stays the same. For example, hash 7 with 3
                // hosts picks index 1.
                GlobalSetup.LobbyServerAddress = hosts[Mathf.Abs(Encryption.HashInt(GlobalSetup.DeviceID)) % hosts.Count].url + "/rest/";
            }
            GlobalSetup.LobbyServerAddressPayments = GlobalSetup.LobbyServerAddress;
            Debug.LogWarning("Choosed lobby:" + GlobalSetup.LobbyServerAddress);
        }
        else
        {
            Debug.LogError("Failed to fetch list of lobbies at " + GlobalSetup.LobbyServersUrl);
        }
        Session.IntegrationService.Init(aCallback);
    }

    /// <summary>
    /// All the share methods below build a share object and publish it through the payment service,
    /// passing automatic through unchanged.
    /// </summary>
    public void ShareLevelUp(int level, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectLevelUp(level), automatic);
    }

    public void ShareBonus(BonusResponse bonusResponse, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectBonus(bonusResponse), automatic);
    }

    public void ShareWin(int starsCount, DifficultyLevel difficultyLevel, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectWin(starsCount, difficultyLevel), automatic);
    }

    public void ShareCollectArtifact(Artifact artifact, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectCollectArtifact(artifact), automatic);
    }

    public void ShareUnlock(MonsterKind monsterKind, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUnlockMonster(monsterKind), automatic);
    }

    public void ShareUpgrade(MonsterKind monsterKind, int level, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUpgradeMonster(monsterKind, level), automatic);
    }

    public void ShareUnlock(SpellKind spellKind, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUnlockSpell(spellKind), automatic);
    }

    public void ShareUpgrade(SpellKind spellKind, int level, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUpgradeSpell(spellKind, level), automatic);
    }

    public void ShareUnlock(BuildingKind buildingKind, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUnlockBuilding(buildingKind), automatic);
    }

    public void ShareUpgrade(BuildingKind buildingKind, int level, bool automatic)
    {
        paymentService.CallStreamPublish(ShareFunctions.GetShareObjectUpgradeBuilding(buildingKind, level), automatic);
    }

    public void UpdateLastLevel(int index, Campaign currentCampaign, bool win)
    {
        StartCoroutine(SendPostRequest(GetLevelDoneRequest(index, currentCampaign, win), request => { }));
    }

    /// <summary>
    /// Going to the background schedules the lives notification with onlyWhenEmpty set.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            NotifyWhenLivesFull(onlyWhenEmpty: true);
        }
    }

    // The game quits: the last statistics event, with who was signed in.
    void OnApplicationQuit()
    {
        StatisticCollector.ApplicationQuit(currentAuth);
    }

    /// <summary>
    /// Does nothing without a payment service.
    /// </summary>
    public void NotifyWhenLivesFull(bool onlyWhenEmpty)
    {
        if (Session.PaymentServiceExists())
        {
            paymentService.NotifyWhenLivesFull(onlyWhenEmpty);
        }
    }

    /// <summary>
    /// Needs a current multiplayer state. The game id is stored before the callback is told.
    /// </summary>
    public void RegisterMultiplayerGameServer(string gameId)
    {
        multiplayerState.gameId = gameId;
        multiplayerState.multiplayerCallback.OnRegisterGameServerMode(gameId);
    }

    public void RegisterConnectClientMode(string gameId)
    {
        multiplayerState.gameId = gameId;
        multiplayerState.multiplayerCallback.OnRegisterConnectedClientMode(gameId);
    }

    public void ReceivedMemoryWarning(string message)
    {
        SdUtils.SoftMemoryClean();
    }

    /// <summary>
    /// These three read one field of the partner's price entry, and give 0 with a warning when the
    /// type has no price.
    /// </summary>
    static internal int GetItemValue(ItemType type)
    {
        if (PartnerSetup.CurrentPartnerConfig.Prices.ContainsKey(type))
        {
            return PartnerSetup.CurrentPartnerConfig.Prices[type].GetValue();
        }
        Debug.LogWarning("Unable to find currentParter config price for " + type + " while getting Item Value");
        return 0;
    }

    static internal int GetItemBonusValue(ItemType type)
    {
        if (PartnerSetup.CurrentPartnerConfig.Prices.ContainsKey(type))
        {
            return PartnerSetup.CurrentPartnerConfig.Prices[type].bonusRubies;
        }
        Debug.LogWarning("Unable to find currentParter config price for " + type + " while getting Bonus Ruby Value");
        return 0;
    }

    static internal int GetItemBaseValue(ItemType type)
    {
        if (PartnerSetup.CurrentPartnerConfig.Prices.ContainsKey(type))
        {
            return PartnerSetup.CurrentPartnerConfig.Prices[type].baseRubies;
        }
        Debug.LogWarning("Unable to find currentParter config price for " + type + " while getting Base Ruby Value");
        return 0;
    }

    /// <summary>
    /// Replaces the payment service for another partner. For the two kinds that keep the old
    /// service, that service is handed to the new one along with the local save, its description
    /// and hash. Unlike Init, the game callback is passed instead of this instance. Unlisted kinds
    /// throw.
    /// </summary>
    public void SwitchPaymentSystem(PartnerKind partnerKind)
    {
        Debug.Log("Switching payment system to: " + partnerKind);  
        switch (partnerKind)
        {
            case PartnerKind.OkAndroid:
                IPaymentService defaultPaymentService = paymentService;
                SessionPlayer localProgress = Session.LoadSave(false);
                // The current progress and its hash are handed to the new partner service so that
                // it can handle them once the partner has signed in.
                string description = SessionPlayer.LoadDescription();
                string saveHash;
                localProgress.GetSaveTextAndHash(out saveHash);
                paymentService = gameObject.AddComponent<OkAndroidPaymentService>();
                ((OkAndroidPaymentService) paymentService).localProgress = localProgress;
                ((OkAndroidPaymentService)paymentService).localDescription = description;
                ((OkAndroidPaymentService)paymentService).localHash = saveHash;
                ((OkAndroidPaymentService) paymentService).paymentService = (AbstractPaymentService) defaultPaymentService;
                paymentService.Init(defaultPurchaseCallback, callback, null);
                break;
            case PartnerKind.Facebook:
                IPaymentService defaultPaymentService2 = paymentService;
                SessionPlayer localProgress2 = Session.LoadSave(false);
                string description2 = SessionPlayer.LoadDescription();
                string saveHash2;
                localProgress2.GetSaveTextAndHash(out saveHash2);
                paymentService = gameObject.AddComponent<FacebookPlugin>();
                ((FacebookPlugin)paymentService).localProgress = localProgress2;
                ((FacebookPlugin)paymentService).localDescription = description2;
                ((FacebookPlugin)paymentService).localHash = saveHash2;
                ((FacebookPlugin)paymentService).paymentService = (AbstractPaymentService)defaultPaymentService2;
                paymentService.Init(defaultPurchaseCallback, callback, null);
                break;
            case PartnerKind.Soomla:
                // Soomla takes over completely: the previous service is destroyed instead of being
                // kept as a fallback.
                Destroy((UnityEngine.Object)paymentService);
                paymentService = gameObject.AddComponent<SoomlaPurchaseService>();
                paymentService.Init(defaultPurchaseCallback, callback, null);
                break;
            default:
                throw new NotImplementedException();
        }
    }

    public bool IsPremiumAccount()
    {
        return HasEnchant(WealthType.PREMIUM_ACCOUNT);
    }

    /// <summary>
    /// Only duel and ranked games have an opponent. Other types log and return null.
    /// </summary>
    public FriendInfo GetOpponentInfo()
    {
        if (multiplayerState != null)
        {
            if (multiplayerState.GameType == MultiplayerGameType.Duel)
            {
                return multiplayerState.opponentInfo;
            }
            if (multiplayerState.GameType == MultiplayerGameType.Ranked)
            {
                return multiplayerState.opponentInfo;
            }
            Debug.Log("Nety infi o sopernike: " + multiplayerState.GameType);
        }
        return null;
    }

    public void SetOpponentInfo(string friendUid)
    {
        // Null when the uid is not a friend. Needs a current multiplayer state.
        multiplayerState.opponentInfo = GetFriendInfo(friendUid);
    }

    /// <summary>
    /// Premium accounts can always play. Others need at least one life.
    /// </summary>
    public bool IsLivesOk()
    {
        Debug.Log("LIVES: " + Get(WealthType.LIVES));
        return IsPremiumAccount() || Get(WealthType.LIVES) > 0;
    }

    /// <summary>
    /// Calls WrapRequest without a currentAuth check, so it needs auth. The achievement builders
    /// below do the same.
    /// </summary>
    public Request GetListMyDivisionRequest()
    {
        ListMyDivisionRequest value = new ListMyDivisionRequest();
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Example: a kind name of 30 characters gives "unlock_" plus 30, 37 characters in all, cut to
    /// 32.
    /// </summary>
    public Request GetUnlockAchievementRequest(Artifact artifact)
    {
        string name = "unlock_" + artifact.ArtifactKind.ToString().ToLower();
        // Achievement names are cut to 32 characters.
        if (name.Length > 32)
        {
            name = name.Substring(0, 32);
        }
        UnlockAchievementRequest value = new UnlockAchievementRequest(name, 1);
        WrapRequest(value);
        return value;
    }

    public Request GetUnlockAchievementRequest(BuildingKind kind)
    {
        string name = "unlock_" + kind.ToString().ToLower();
        if (name.Length > 32)
        {
            name = name.Substring(0, 32);
        }
        UnlockAchievementRequest value = new UnlockAchievementRequest(name, 1);
        WrapRequest(value);
        return value;
    }

    public Request GetUnlockAchievementRequest(MonsterKind monster)
    {
        string name = "unlock_" + monster.ToString().ToLower();
        if (name.Length > 32)
        {
            name = name.Substring(0, 32);
        }
        UnlockAchievementRequest value = new UnlockAchievementRequest(name, 1);
        WrapRequest(value);
        return value;
    }

    public Request GetUnlockAchievementRequest(SpellKind spell)
    {
        string name = "unlock_" + spell.ToString().ToLower();
        if (name.Length > 32)
        {
            name = name.Substring(0, 32);
        }
        UnlockAchievementRequest value = new UnlockAchievementRequest(name, 1);
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Uses the campaign name followed by "_levels", and sends levelIndex as the value instead of
    /// 1.
    /// </summary>
    public Request GetUnlockAchievementRequest(Campaign currentCampaign, int levelIndex)
    {
        string name = currentCampaign.ToString().ToLower() + "_levels";
        if (name.Length > 32)
        {
            name = name.Substring(0, 32);
        }
        UnlockAchievementRequest value = new UnlockAchievementRequest(name, levelIndex);
        WrapRequest(value);
        return value;
    }

    /// <summary>
    /// Publishes as automatic shares: every non-neutral artifact plus UltimateRuby, each building
    /// role except None and Main for both races, and the spells and monsters that TiersSetup
    /// returns for both races with argument 4.
    /// </summary>
    public void CheatUnlockAllAchievements()
    {
        foreach (KeyValuePair<ArtifactKind, ArtifactsConfig> pair in ArtifactsSetup.Artifacts)
        {
            if (pair.Value.Race != Race.Neutral)
            {
                ShareCollectArtifact(new Artifact(pair.Key, 1, 1), true);
            }
        }
        ShareCollectArtifact(new Artifact(ArtifactKind.UltimateRuby, 1, 1), true);
        foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole)))
        {
            if (role != BuildingRole.None && role != BuildingRole.Main)
            {
                BuildingKind buildingKind = BuildingsSetup.GetBuildingKind(Race.Human, role);
                ShareUnlock(buildingKind, true);
                buildingKind = BuildingsSetup.GetBuildingKind(Race.Nature, role);
                ShareUnlock(buildingKind, true);
            }
        }
        foreach (SpellKind spell in TiersSetup.GetSpells(Race.Human, 4))
        {
            ShareUnlock(spell, true);
        }
        foreach (SpellKind spell in TiersSetup.GetSpells(Race.Nature, 4))
        {
            ShareUnlock(spell, true);
        }
        foreach (MonsterKind monster in TiersSetup.GetMonsters(Race.Human, 4))
        {
            ShareUnlock(monster, true);
        }
        foreach (MonsterKind monster in TiersSetup.GetMonsters(Race.Nature, 4))
        {
            ShareUnlock(monster, true);
        }
    }

    public bool CanLoginWithFacebook()
    {
        if (paymentService == null)
        {
            Debug.Log("No payments, CanLoginWithFacebook=false");
            return false;
        }
        return paymentService.CanLoginWithFacebook();
    }

    public bool CanLoginWithOk()
    {
        if (paymentService == null)
        {
            return false;
        }
        return paymentService.CanLoginWithOk();
    }

    /// <summary>
    /// 0 when own info is unknown.
    /// </summary>
    public int GetMyRank()
    {
        if (GetMyInfo() != null)
        {
            return GetMyInfo().GetRank();
        }
        return 0;
    }

    public string GetMyPhoto()
    {
        return Session.IntegrationService.GetMyInfo().photo;
    }

    /// <summary>
    /// Unknown own info gives rank 0, which ConvertRankToLeague turns into league 0.
    /// </summary>
    public League GetMyLeague()
    {
        int MyRank = GetMyRank();
        League MyLeague = ConvertRankToLeague(MyRank);
        return MyLeague;
    }

    static internal League ConvertRankToLeague(int rank)
    {
        // Each rank band is 200 points wide, starting at 1000, and the result is clamped to
        // leagues 0 to 5. For example, rank 1450 gives (450/200) = 2, and rank 900 gives 0.
        int league = (rank - 1000) / LeagueStep;
        int normilzedLeague = Math.Min(5, Math.Max(0, league));
        League myLeagueEnum = (League)normilzedLeague;
        return myLeagueEnum;
    }

    /// <summary>
    /// Example: league 1 gives "1200+" and league 0 gives "0+", matching the bands used by
    /// ConvertRankToLeague.
    /// </summary>
    static internal string ConvertLeagueToMinRank(League league)
    {
        int minRank = (int) league;
        if (minRank == 0)
        {
            return "0+";
        }
        // League n (n >= 1) starts at 1200 + (n - 1) * 200. For example, league 3 starts at
        // "1600+".
        return (StartLeagueRating + (minRank - 1)*LeagueStep) + "+";
    }

    /// <summary>
    /// Returns whatever the service's OnExit returns.
    /// </summary>
    public bool OnAppQuit()
    {
        return paymentService.OnExit();
    }

    public void CloseApplication(string dummy)
    {
        Application.Quit();
    }

    public string GetClientSystemUid()
    {
        return paymentService.GetClientSystemId();
    }

    public void ListMyDivisonMembers(Action<MemberListResponse> callback)
    {
        StartCoroutine(SendPostRequest(GetListMyDivisionRequest(), request =>
            {
                MemberListResponse response =
                    (MemberListResponse) WWWRequestEncoder.DecodeResponse<MemberListResponse>(request);
                callback(response);
            }
            ));
    }

    /// <summary>
    /// Wraps the request without an auth check, so it needs auth. A valid card becomes a one-time
    /// bonus shown through ShowPopupAndApplyBonus with a do-nothing close action, so no further
    /// popup follows. A null reply shows the invalid-card message.
    /// </summary>
    public void ActivateGiftCard(string cardid)
    {
        ActivateGiftRequest request = new ActivateGiftRequest(cardid);
        WrapRequest(request);
        StartCoroutine(SendPostRequest(request, response =>
            {
                ActivateGiftResponse giftResponse = WWWRequestEncoder.DecodeResponse<ActivateGiftResponse>(response);
                if (giftResponse != null)
                {
                    Reward reward = new Reward(giftResponse.rewardType, giftResponse.amount);
                    OneTimeBonus bonus = new OneTimeBonus(cardid, reward);
                    BonusResponse bonusR =  new BonusResponse(bonus, reward);
                    ShowPopupAndApplyBonus(() => { }, bonusR);
                }
                else
                {
                    GuiBase.ConfirmPopup(Localization.Get("InvalidCardNumber"));
                }
            }));
    }

}
