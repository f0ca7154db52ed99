/*
 * Connects the game to an Android login and payment SDK, and to the game's backend through
 * AbstractPaymentService. The public static methods each pass their own name and arguments to one
 * Java class through callSdkApi. The SDK answers with JSON strings, which OnUCGameSdkCallback
 * decodes and routes by callbackType to one handler per operation. Init runs the init and login
 * strings held by UCLoader through that dispatcher, reads the session id, and starts backend auth
 * with it. OnAuthorized then takes the backend id and starts a periodic wealth sync. Purchase asks
 * the backend for a payment first and calls the SDK's pay only when the backend returns external
 * info.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

class UCPaymentService : AbstractPaymentService
{
    /// <summary>
    /// callSdkApi and getSid resolve this class name on every call, so every static entry point
    /// used here must exist on this one Java class.
    /// </summary>
    private const string SDK_JAVA_CLASS = "cn.uc.gamesdk.unity3d.UCGameSdk";

    /// <summary>
    /// Sent as the first initSDK argument; the other init flags follow it in a fixed positional
    /// order.
    /// </summary>
    private static bool debugMode = false;
    /// <summary>
    /// Log level codes for setLogLevel and initSDK; logLevel uses LOGLEVEL_DEBUG (2).
    /// </summary>
    private const int LOGLEVEL_ERROR = 0;
    private const int LOGLEVEL_WARN = 1;
    private const int LOGLEVEL_DEBUG = 2;

    /// <summary>
    /// Orientation codes for setOrientation; this service sends ORIENTATION_LANDSCAPE (1).
    /// </summary>
    private const int ORIENTATION_PORTRAIT = 0;
    private const int ORIENTATION_LANDSCAPE = 1;

    /// <summary>
    /// Both flags go only into the last two initSDK arguments.
    /// </summary>
    private static bool enablePayHistory = false;
    private static bool enableLogout = false;

    // 默认方式
    private const int DEFAULT = 0;
    // 工具条横向展开
    private const int USE_WIDGET = 1;
    // 标准形式
    private const int USE_STANDARD = 2;

    /// <summary>
    /// These strings must match the callbackType field of the SDK's JSON exactly; any other value
    /// matches no case in OnUCGameSdkCallback and is dropped.
    /// </summary>
    private const string CALLBACKTYPE_InitSDK = "InitSDK";
    private const string CALLBACKTYPE_Login = "Login";
    private const string CALLBACKTYPE_Logout = "Logout";
    private const string CALLBACKTYPE_FloatMenu = "FloatMenu";
    private const string CALLBACKTYPE_UserCenter = "UserCenter";
    private const string CALLBACKTYPE_EnterUI = "EnterUI";
    private const string CALLBACKTYPE_Pay = "Pay";
    private const string CALLBACKTYPE_UPointCharge = "UPointCharge";
    private const string CALLBACKTYPE_IsUCVip = "IsUCVip";
    private const string CALLBACKTYPE_GetUCVipInfo = "GetUCVipInfo";

    // 成功
    private const int SUCCESS = 0;
    // 未知失败
    private const int FAIL = -2;
    // 未初始化
    private const int NO_INIT = -10;
    // 未登录
    private const int NO_LOGIN = -11;
    // 网络不可用
    private const int NO_NETWORK = -12;
    // 初始化失败
    private const int INIT_FAIL = -100;
    // 登录失败
    private const int LOGIN_FAIL = -200;
    // 登录请求缺少游戏方Alpha通行证标识
    private const int LOGIN_ALPHA_CODE_MISSING = -201;
    // 游戏方请求SDK获取登录状态：游戏方服务器通过游戏方Alpha通行证标识，至UC登录状态校验接口，校验用户的登录合法性时，授权失败
    // （一般来说该错误不会出现，SDK不会把这种错误状态值返回给游戏接口。如果游戏方收到这种错误值，请联系UC解决）
    private const int LOGIN_GAME_USER_AUTH_FAIL = -201;
    // 游戏方请求SDK获取登录状态：游戏方服务器通过游戏方Alpha通行证标识，至UC登录状态校验接口，校验用户的登录合法性时，网络访问失败
    private const int LOGIN_GAME_USER_NETWORK_FAIL = -202;
    // 游戏方请求SDK获取登录状态：游戏方服务器通过游戏方Alpha通行证标识，至UC登录状态校验接口，校验用户的登录合法性时，发生其他失败的情况（游戏服务器、游戏方网络出现异常、通信数据异常等）
    private const int LOGIN_GAME_USER_OTHER_FAIL = -203;
    // 游戏获取好友关系失败
    private const int GETFRINDS_FAIL = -300;
    // 会员接口调用失败
    private const int VIP_FAIL = -400;
    // 会员信息查询失败
    private const int VIPINFO_FAIL = -401;
    // 用户点击返回退出支付界面（pay接口异常返回码）
    private const int PAY_USER_EXIT = -500;
    // 用户点返回退出登录界面
    private const int LOGIN_EXIT = -600;
    // SDK悬浮按钮菜单被打开
    private const int SDK_OPEN = -700;
    // SDK悬浮按钮菜单被关闭
    private const int SDK_CLOSE = -701;
    // 游客账号
    private const int GUEST = -800;
    // UC账号
    private const int UC_ACCOUNT = -801;
    // 用户点击返回退出切换账号界面
    private const int BIND_EXIT = -900;

    /// <summary>
    /// Starts as the device id. CanReadPrefs treats any other value as signed in, and the value
    /// changes only in OnAuthorized or OverwriteUserId.
    /// </summary>
    private string uid = GlobalSetup.DeviceID;
    private static bool inited = false;
    private static int initRetryTimes = 0;
    private static bool logined = false;

    // 1、传入在UC开放平台上创建的游戏的cpId、gameId、serverId，若根据cpId和gameId没有找到对应游戏信息，则不能初始化成功
    private static int cpid = 0;      // 不要改为String
    /// <summary>
    /// AndroidJavaClass picks the Java method from the runtime types of the arguments, so these
    /// must stay boxed ints to match the initSDK signature.
    /// </summary>
    private static int gameid = 0;     // 不要改为String
    /// <summary>
    /// serverid is also the server argument of every pay call made in Purchase.
    /// </summary>
    private static int serverid = 2882;       // 不要改为String
    private static string servername = "test1";
    // 2、SDK的日志级别，该项可选，不设置时默认级别为Debug
    private static int logLevel = LOGLEVEL_DEBUG;
    // 3、SDK启动后的游戏界面方向，该项可选，不设置时默认为竖屏
    private static int orientation = ORIENTATION_LANDSCAPE;
    // 4、设置SDK的登录界面入口，该项可选，不设置时默认使用工具条的横向展开方式（选项：USE_WIDGET 或USE_STANDARD）
    private static int loginUISwitch = USE_WIDGET;

    /// <summary>
    /// Set once in Init from getSid and sent as auth data by GetAuthRequest; a later login callback
    /// does not update it.
    /// </summary>
    private string sessionid;

    #region Unity Java method anchors
    /// <summary>
    /// Sends log level, orientation and login UI mode before initSDK, so the SDK has these settings
    /// when it starts. The result comes back later as an InitSDK callback.
    /// </summary>
    public static void InitSDK()
    {
        Debug.Log("InitSDK() called");

        // 设置输出日志的级别
        setLogLevel(logLevel);

        // 设置SDK启动后的游戏界面方向
        setOrientation(orientation);

        // 设置SDK的登录界面入口
        setLoginUISwitch(loginUISwitch);

        // The arguments are matched to the Java initSDK parameters by position, so their order
        // here must follow that signature.
        callSdkApi("initSDK", debugMode, logLevel, cpid, gameid, serverid, servername, enablePayHistory,enableLogout);
    }

    public static void setLogLevel(int logLevel)
    {
        callSdkApi("setLogLevel", logLevel);
    }

    public static void setOrientation(int orientation)
    {
        callSdkApi("setOrientation", orientation);
    }

    public static void setLoginUISwitch(int loginUISwitch)
    {
        callSdkApi("setLoginUISwitch", loginUISwitch);
    }

    public static void login()
    {
        // The outcome arrives later as a Login callback and is handled by OnLoginResult.
        callSdkApi("login", false, string.Empty);
    }

    public static void setGameUserLoginResult(int loginResultCode, string sid)
    {
        callSdkApi("setGameUserLoginResult", loginResultCode, sid);
    }


    // get session id( per user, per game login sucess )
    public static string getSid()
    {
        // getSid needs a return value, so it calls CallStatic<string> directly instead of going
        // through callSdkApi, which discards results.
        Debug.Log("Unity3D getSid calling...");
        using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            return jc.CallStatic<string>("getSid");
        }
    }

    public static void logout()
    {
        callSdkApi("logout");
    }

    public static void createFloatButton()
    {
        callSdkApi("createFloatButton");
    }

    public static void showFloatButton(float x, float y, bool visible)
    {
        // Callers pass (100, 20) on the menu, (0, half the screen height) on the campaign map, and
        // visible=false in missions.
        callSdkApi("showFloatButton", x, y, visible);
    }

    public static void destroyFloatButton()
    {
        callSdkApi("destroyFloatButton");
    }

    public static void notifyZone(string zoneName, string roleId, string roleName)
    {
        callSdkApi("notifyZone", zoneName, roleId, roleName);
    }

    public static void uPointCharge()
    {
        callSdkApi("uPointCharge");
    }

    public static void enterUserCenter()
    {
        callSdkApi("enterUserCenter");
    }

    public static void enterUI(string business)
    {
        callSdkApi("enterUI", business);
    }

    public static void submitExtendData(string dataType, string dataStr)
    {
        callSdkApi("submitExtendData", dataType, dataStr);
    }

    /*
     * 由于有些游戏需要知道个平台用户是不是UC会员，如果是还有判断UC会员的等级。
     * 甚至游戏会在用户第一次登录或接收付款回调以后，会加上一些优惠的逻辑，
     * 但是现有接口只能在用户登陆的时候判断，在付款完成后，去异步返回去获取vip信息。
     * 在区分游戏用户vip等级基础上，进一步区分游戏联运平台的用户等级，让互动联运平台强大的会员体系，在联运游戏也能体验到。
     */

    public static void isUCVip()
    {
        callSdkApi("isUCVip");
    }

    public static void getUCVipInfo()
    {
        callSdkApi("getUCVipInfo");
    }

    public static void exitSDK()
    {
        callSdkApi("exitSDK");
    }
    #endregion

    private static void callSdkApi(string apiName, params object[] args)
    {
        // Each call creates and disposes its own AndroidJavaClass. The params array boxes every
        // argument, and the Java overload is chosen from those boxed types, so an int and a string
        // select different methods. Return values are dropped.
        Debug.Log("Unity3D " + apiName + " calling...");
        using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            jc.CallStatic(apiName, args);
        }
    }

    public override void IncomeTimerEnded(WealthType wealthType)
    {
        // Removes the scheduled income for this wealth type once its timer has run out.
        Session.IntegrationService.RemoveNextIncome(wealthType);
    }

    public override bool OnExit()
    {
        // Shuts the SDK down first, then returns whatever the base exit logic returns.
        exitSDK();
        return base.OnExit();
    }

    public void OnUCGameSdkCallback(string jsonstr)
    {
        // Expects a JSON object with callbackType, code and data. code must decode as a boxed int,
        // and data must have the type each handler casts it to (string, Hashtable or bool);
        // otherwise the cast throws before any handler runs.
        Debug.Log("UCCallbackMessage - OnUCGameSdkCallback message: jsonstr=" + jsonstr);

        // 把收到的JSONString转为Hashtable
        var msg = (Hashtable)JSON.JsonDecode(jsonstr);
        var callbackType = (string)msg["callbackType"];
        var code = (int)msg["code"];

        switch (callbackType)
        {
            case CALLBACKTYPE_InitSDK:        // 标志是初始化SDK接口的回调
                OnInitResult(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_Login:        // 标志是登录接口的回调
                OnLoginResult(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_Logout:        // 标志是注销接口的回调
                OnLogout(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_FloatMenu:     // 这个code是悬浮窗状态被触发后返回的结果，游戏方可以不关心
                OnFloatMenu(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_UserCenter:    // 标志是打开SDK个人中心的回调
                OnUserCenter(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_EnterUI:
                OnEnterUI(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_Pay:          // 标志是支付接口的回调
                // For Pay, data is a JSON object, not a string, so it is cast to Hashtable.
                OnPayCallback(code, (Hashtable)msg["data"]);
                break;

            case CALLBACKTYPE_UPointCharge:    // 标志是U点充值接口的回调
                OnUPointCharge(code, (string)msg["data"]);
                break;

            case CALLBACKTYPE_IsUCVip:          // 标志是判断当前登录用户是不是UC会员界面的回调
                // For IsUCVip, data is a JSON boolean.
                OnIsUCVipResult(code, (bool)msg["data"]);
                break;

            case CALLBACKTYPE_GetUCVipInfo:    // 会员信息查询成功后的回调接口
                OnGetUCVipInfoResult(code, (Hashtable)msg["data"]);
                break;
        }
    }

    /**
    * 初始化SDK的回调
    */
    private void OnInitResult(int code, string msg)
    {
        // Logs the result and also sends the same text, through Unity SendMessage, to any
        // component on this GameObject that has a setMessage method. SUCCESS (0) creates the float
        // button; any other code is only logged.
        Debug.Log(string.Format("UCCallbackMessage - OnInitResult: code={0}, msg={1}", code, msg));
        SendMessage("setMessage", string.Format("UCCallbackMessage - OnInitResult: code={0}, msg={1}", code, msg));

        if (code == SUCCESS)
        {   // 初始化成功
            // 参考接入文档中的 '3.以下初始化接口必须调用'
            Debug.Log("init succeeded");
            // The float button is created only here, after a successful init. OnLoginResult only
            // shows it and OnLogout destroys it.
            createFloatButton();
        }
        else
        {   // 初始化失败，返回错误码
            // 参考接入文档中的 '3.SDK错误码含义和解决方案'
            Debug.Log(string.Format("Failed initing UC game sdk, code={0}, msg={1}", code, msg));
        }
    }

    /**
    * SDK登录回调
    */
    private void OnLoginResult(int code, string msg)
    {
        // There are three outcomes. SUCCESS reads the sid, sets logined, shows the float button at
        // (100, 20) and calls notifyZone. LOGIN_EXIT (-600) means the user left the login UI.
        // Every other code is logged as a failed login.
        Debug.Log(string.Format("UCCallbackMessage - OnLoginResult: code={0}, msg={1}", code, msg));
        if (code == SUCCESS)
        {   // 登录成功
            // This sid is only logged; backend auth uses the copy that Init stores in sessionid.
            string sid = getSid(); // 通过getSid()接口返回的sid是登录身份校验标识，游戏方可到UC平台进行登录合法性校验
            Debug.Log("login succeeded: sid=" + sid);

            logined = true;
            showFloatButton(100, 20, true);
            notifyZone("66区-风起云涌", "R29924", "Role-大漠孤烟");
        }
        else if (code == LOGIN_EXIT)
        {   // 退出登录界面
            Debug.Log("login UI exit, back to game UI");
        }
        else
        {   // 登录失败
            Debug.Log(string.Format("Failed login, code={0}, msg={1}", code, msg));
        }
    }

    /**
    * SDK登出回调
    */
    private void OnLogout(int code, string msg)
    {
        // SUCCESS clears logined and destroys the float button; any other code is only logged.
        Debug.Log(string.Format("UCCallbackMessage - OnLogout: code={0}, msg={1}", code, msg));
        if (code == SUCCESS)
        {	// 注销成功
            logined = false;
            destroyFloatButton();
        }
        else
        {   // 未知错误 -2
            Debug.Log(string.Format("unknown error: code={0}, msg={1}", code, msg));
        }
    }

    /**
    * SDK悬浮窗状态回调
    */
    private void OnFloatMenu(int code, string msg)
    {
        // Only SDK_OPEN (-700) and SDK_CLOSE (-701) are logged; any other code does nothing.
        Debug.Log(string.Format("UCCallbackMessage - OnFloatMenu: code={0}, msg={1}", code, msg));
        if (code == SDK_OPEN)
        {   // 打开了SDK界面
            Debug.Log("user opened the SDK UI");
        }
        else if (code == SDK_CLOSE)
        {   // 关闭了SDK界面
            Debug.Log("user closed the SDK UI, backed to game UI");
        }
    }

    /**
    * 支付回调
    */
    private void OnPayCallback(int code, Hashtable jsonOrder)
    {
        // Only SUCCESS reads the order. Every other code, PAY_USER_EXIT (-500) included, produces
        // only this log line, and nothing is credited here on any code.
        Debug.Log(string.Format("UCCallbackMessage - OnPayCallback: code={0}", code));
        if (code == SUCCESS)
        { // 成功返回
            var orderId = (string)jsonOrder["orderId"];          // 订单号
            // payWayId must decode as a boxed int, or this cast throws before the amount is read.
            var payWayId = (int)jsonOrder["payWayId"];           // 支付方式Id
            var payWayName = (string)jsonOrder["payWayName"];    // 支付方式名称
            float orderAmount = 0;
            try
            {
                // The amount is parsed from its string form, so a decoded number and a decoded
                // string both work. For example, 12.5 is logged as 12.50. If parsing fails, the
                // exception is logged and the amount stays 0.
                orderAmount = float.Parse(jsonOrder["orderAmount"].ToString()); // 支付金额
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            Debug.Log(string.Format("UCCallbackMessage - received order info: code={0}, orderId={1}, orderAmount={2:0.00}, payWayId={3}, payWayName={4}", code, orderId, orderAmount, payWayId, payWayName));
        }
    }

    /**
    * 
    * 账户中心回调
    */
    private void OnUserCenter(int code, string msg)
    {
        // SUCCESS means the user closed the account center; any other code is logged as unknown.
        Debug.Log(string.Format("UCCallbackMessage - OnUserCenter: code={0}, msg={1}", code, msg));
        if (code == SUCCESS)
        { // 用户关闭了个人中心界面
            Debug.Log("user closed the user center UI, backed to game UI");
        }
        else
        { // unknown error
            Debug.Log(string.Format("unknown error: code={0}, msg={1}", code, msg));
        }
    }

    /**
    * U点充值回调
    */
    private void OnUPointCharge(int code, string msg)
    {
        // Here SDK_CLOSE (-701), not SUCCESS, is the normal close code. NO_INIT (-10) and NO_LOGIN
        // (-11) get their own logs, and every other code, SUCCESS included, is logged as unknown.
        Debug.Log(string.Format("UCCallbackMessage - OnUPointCharge: code={0}, msg={1}", code, msg));
        if (code == SDK_CLOSE)
        {	// 用户关闭了个人中心界面
            Debug.Log("user closed the user center UI, backed to game UI");
        }
        else if (code == NO_INIT)
        { // not inited
            Debug.Log("not inited");
        }
        else if (code == NO_LOGIN)
        { // not logined
            Debug.Log("not logined");
        }
        else
        {   // unknown error
            Debug.Log(string.Format("unknown error: code={0}, msg={1}", code, msg));
        }
    }

    /**
    * 进入UI界面后的回调
    */
    private void OnEnterUI(int code, string msg)
    {
        // Only logs the code and message.
        Debug.Log(string.Format("UCCallbackMessage - OnEnterUI: code={0}, msg={1}", code, msg));
        // 参考接入文档中的 '进入充值、账号管理等界面后的回调-进入UI界面后的回调'
    }

    /*
    * 获取用户是否是UC会员的回调，根据这个判断，可以区分是游客账户、UC账户
    */
    private void OnIsUCVipResult(int code, bool isUCVip)
    {
        // The isUCVip value is used only in this log line, whatever the code.
        Debug.Log(string.Format("UCCallbackMessage - OnIsUCVipResult: code={0}, isUCVip={1}", code, isUCVip));
        if (code == SUCCESS)
        {
        }
        else
        {	// unknown error
            Debug.Log(string.Format("failed get whether or not current user is a UC VIP member: code={0}", code));
        }
    }

    /*
    * 区分会登录方式之后，显示当前用户会员信息
    */
    private void OnGetUCVipInfoResult(int code, Hashtable jsonUCVipInfo)
    {
        // On SUCCESS, reads status and grade as ints and the validity dates as strings, then logs
        // each privilege entry. Every one of these casts throws if the decoded type differs.
        Debug.Log(string.Format("UCCallbackMessage - OnGetUCVipInfoResult: code={0}, data={1}", code, jsonUCVipInfo));
        if (code == SUCCESS)
        {	// get VIP info succeeded
            var status = (int)jsonUCVipInfo["status"];
            var grade = (int)jsonUCVipInfo["grade"];
            var validFrom = (string)jsonUCVipInfo["validFrom"];
            var validTo = (string)jsonUCVipInfo["validTo"];
            Debug.Log(string.Format("status={0}, grade={1}, validFrom={2}, validTo={3}", status, grade, validFrom, validTo));

            // get UC VIP privilege list
            if (jsonUCVipInfo["privilegeList"] is ArrayList)
            {
                var jsonArray = jsonUCVipInfo["privilegeList"] as ArrayList;
                var count = jsonArray.Count;

                // @OjectName for example: privilegeList[0]={'enjoy':0,'pId':208}
                Hashtable jsonPrivilege;
                var enjoy = 0;
                var pId = 0;
                for (int i = 0; i < count; i++)
                {   // 访问ArrayList需要先取出对应的Object，然后强制类型转换为ArrayList中存储array的种类
                    // Each element must decode as a Hashtable whose enjoy and pId values are boxed
                    // ints.
                    jsonPrivilege = (Hashtable)jsonArray[i];
                    enjoy = (int)jsonPrivilege["enjoy"];
                    pId = (int)jsonPrivilege["pId"];
                    Debug.Log(string.Format("privilege list[{0}]: enjoy={1}, pId={2}", i, enjoy, pId));
                }
            }
        }
        else
        {	// get VIP info failed
            Debug.Log(string.Format("failed get current user's UC VIP member info: code={0}", code));
        }
    }

    #region Service
    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        // The userid argument is ignored; uid is reset to the device id before the base init.
        uid = GlobalSetup.DeviceID;
        base.Init(anPurchaseCallback, aCallback, uid);
        // The stored init and login strings go through the normal dispatcher, so OnInitResult and
        // OnLoginResult run as if the SDK had just answered.
        OnUCGameSdkCallback(UCLoader.initData);
        OnUCGameSdkCallback(UCLoader.loginData);
        // The sid is read after those handlers have run, and Auth then sends it to the backend.
        sessionid = getSid();
        // Auth ignores its argument, so the value passed here has no effect.
        Auth(uid);
        WeChatShare.Init();
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic = false)
    {
        // Only the message text is shared, and the automatic flag is ignored.
        Share(shareObject);
    }

    private void Share(ShareObject shareObject)
    {
        WeChatShare.Share(shareObject.message);
    }

    public override bool CanReadPrefs()
    {
        // Prefs are readable only once uid is no longer the device id.
        return uid != GlobalSetup.DeviceID;
    }

    public override AuthRequest GetAuthRequest()
    {
        // Sends the literal "not_known" as the id and "uc" as the partner tag, so the session id
        // is the only per-user value in the request.
        return new AuthRequestWithData("not_known", "uc", sessionid);
    }

    public override void Auth(string userID)
    {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    public override void Purchase(ItemType type)
    {
        // The price is read before any request, so the partner's price table must have an entry
        // for this type.
        ItemPrice price = PartnerSetup.CurrentPartnerConfig.Prices[type];
        InitPayment payment = InitPaymentRequest();

        // If wrapping the request failed, the method returns here, before fullscreen is changed.
        if (payment == null)
        {
            return;
        }

        payment.type = type.ToString();
        Utils.SetFullscreen(false);

        // The SDK pay call happens only inside this success callback, after the backend has
        // created the payment and returned its external info.
        ProcessPayment(payment, delegate(string externalInfo)
        {
            if (externalInfo != null)
            {
                SessionPlayer player = Session.GetPlayer();
                MonsterKind mk = Session.GetMyMonsterKind();
                // Stays 0 when there is no session player; otherwise it is the hero level for the
                // current monster kind.
                int heroLevel = 0;
                if (player != null)
                {
                    heroLevel = player.HeroLevel[mk].GetValue();
                }
                // Positional pay arguments: false, the price, the fixed serverid, the monster kind
                // string twice, the hero level as a string, and the backend's external info last.
                callSdkApi("pay", false, price.price, serverid, mk.ToString(), mk.ToString(), heroLevel.ToString(), externalInfo);
            }
        });
    }

    public InitPayment InitPaymentRequest()
    {
        // Returns the wrapped request. If WrapRequest throws, it logs the error and returns null,
        // which callers must check for.
        InitPayment initPayment = new InitPayment("UC");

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

    protected void ProcessPayment(InitPayment payment, Action<string> onSuccess)
    {
        // Posts the payment in a coroutine and decodes the reply as a Payment. A non-null result
        // passes its externalLink, which may be null, to onSuccess. A null result is only logged.
        // Only Error exceptions are caught, and they log the response text as well.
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

    public override void OnFirstRun()
    {
    }

    public override void SyncFriends(string data)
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

    public override void OnAuthorized()
    {
        // Replaces uid with the backend login id, which makes CanReadPrefs true. It then signals
        // that prefs are readable and starts the wealth sync loop.
        Debug.Log("Authorized!");
        uid = Session.IntegrationService.LoginData.data;
        Session.IntegrationService.OnCanReadPrefs();
        StartCoroutine(SyncWealthCoroutine());
    }

    private IEnumerator SyncWealthCoroutine()
    {
        // Waits 1 s, syncs, then waits 20 s, so a sync runs every 21 s starting 1 s after
        // authorization, for as long as this component keeps running coroutines.
        while (true)
        {
            yield return new WaitForSeconds(1);
            SyncWealth();
            yield return new WaitForSeconds(20);
        }
    }

    public override Language GetDefaultLanguage()
    {
        return Language.Chinese;
    }

    public override string GetPartnerName()
    {
        return "UC";
    }

    public override void OverwriteUserId(string userid)
    {
        uid = userid;
    }

    public override void InviteFriends()
    {
    }
    #endregion

    #region Gui

    public override string GetItemPrice(ItemType type)
    {
        // Fills the localized "sod_item_name_template" with the float price from the integration
        // service.
        return string.Format(Localization.Get("sod_item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }

    public override void OnEnteredMenu()
    {
        showFloatButton(100, 20, true);
    }

    public override void OnEnteredCampaignMap()
    {
        // Places the button at the left edge, halfway down: a 720-pixel-tall screen gives y = 360.
        showFloatButton(0, Screen.height / 2, true);
    }

    public override void OnEnteredMission()
    {
        // Hides the button during missions; the coordinates are passed only because the call
        // requires them.
        showFloatButton(0, 0, false);
    }

    public override void OnLeftCampaignMap()
    {
    }
    #endregion

    public override string GetClientSystemId()
    {
        // Returns the backend login id directly, while GetClientId returns the current uid.
        return Session.IntegrationService.LoginData.data;
    }
}
