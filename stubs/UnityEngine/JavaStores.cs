// Stands in for the Java side of the store, sign-in, share, notification and analytics SDKs that the
// game calls by Java class name (Soomla store, Samsung IAP, WildTangent, NetDragon, UC, Wandoujia,
// WeChat, Odnoklassniki, Facebook, the Qihoo 360 activity, Android share, local notifications,
// Umeng analytics). Sign-in answers a made-up user (or the host's setting: UserId, UserName), with
// the friends of the setting Friends (uids, none by default); every purchase answers unpaid (only a test's own
// call to PayPurchasesInThisTest makes them paid; store test modes set by the game are ignored);
// shares, invitations, notifications and analytics are accepted and logged. Answers come on the next
// frame, sent as UnitySendMessage would be to the game object whose component has the method.
// The partners' own adapters are registered by their simple class name (the bridge falls back to it).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public static class JavaStores
    {
        // The made-up user every sign-in answers with, unless the host sets another, and their friends' uids.
        public static string UserId = "100001";
        public static string UserName = "Alex";
        public const string UserLastName = "Sample";
        public static readonly List<string> Friends = new List<string>();

        private static readonly List<KeyValuePair<string, string>> answers = new List<KeyValuePair<string, string>>();
        private static bool paid;
        private static int orders;

        // For a test's own use: purchases made from now until the engine's Reset are paid.
        public static void PayPurchasesInThisTest()
        {
            paid = true;
        }

        internal static bool Paid { get { return paid; } }

        internal static string NextOrder()
        {
            return "order-" + (++orders);
        }

#pragma warning disable CA2255 // registered as the engine assembly loads, before any Java class is asked for
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            foreach (JavaSide side in new JavaSide[]
            {
                new SoomlaStore(), new SamsungStore(), new WildTangentStore(), new NetDragonSdk(), new UcSdk(),
                new WandoujiaSdk(), new WeChatSdk(), new OdnoklassnikiSdk(), new FacebookSdk(),
                new Accepted("com.game.share.ShareAdapter"), new Accepted("WeixinShareAdapter"),
                new Accepted("com.game.notifications.LocalNotifications"), new Accepted("com.umeng.analytics.MobclickAgent"),
            })
            {
                AndroidJavaObject.RegisterJavaClass(side);
            }
            new AndroidJavaClass("com.unity3d.player.UnityPlayer").SetStatic<JavaSide>("currentActivity", new QihooActivity());
            Engine.BeforeFrame += Deliver;
            Engine.Resetting += () =>
            {
                answers.Clear();
                paid = false;
                UserId = "100001";
                UserName = "Alex";
                Friends.Clear();
            };
        }

        internal static void Answer(string method, string message)
        {
            answers.Add(new KeyValuePair<string, string>(method, message));
        }

        private static void Deliver()
        {
            List<KeyValuePair<string, string>> due = new List<KeyValuePair<string, string>>(answers);
            answers.Clear();
            foreach (KeyValuePair<string, string> answer in due)
            {
                HashSet<GameObject> receivers = new HashSet<GameObject>();
                foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                {
                    MethodInfo m = behaviour.GetType().GetMethod(answer.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                    if (m != null && receivers.Add(behaviour.gameObject))
                    {
                        behaviour.gameObject.SendMessage(answer.Key, answer.Value, SendMessageOptions.DontRequireReceiver);
                    }
                }
                if (receivers.Count == 0)
                {
                    Debug.Log("[java] nobody receives " + answer.Key + "(" + answer.Value + ")");
                }
            }
        }

        // A JSON object of the given key/value pairs.
        internal static string Json(params object[] pairs) { return System.Text.Json.JsonSerializer.Serialize(Pairs(pairs)); }

        internal static Dictionary<string, object> Pairs(params object[] pairs)
        {
            Dictionary<string, object> o = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                o[(string)pairs[i]] = pairs[i + 1];
            return o;
        }

        internal static string Arg(object[] args, int i)
        {
            return args.Length > i && args[i] != null ? args[i].ToString() : string.Empty;
        }
    }

    // A Java class whose calls are all accepted: logged, no answer.
    internal class Accepted : JavaSide
    {
        public Accepted(string className) : base(className) { }
        public override JavaSide New(object[] args) { return this; }
    }

    // Soomla store: buyMarketItem(productId, payload).
    internal sealed class SoomlaStore : Accepted
    {
        public SoomlaStore() : base("com.soomla.store.unity.StoreController") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "buyMarketItem")
            {
                if (JavaStores.Paid)
                    JavaStores.Answer("onMarketPurchase", JavaStores.Json("productId", JavaStores.Arg(args, 0), "orderId", JavaStores.NextOrder(), "payload", JavaStores.Arg(args, 1)));
                else
                    JavaStores.Answer("onMarketPurchaseCancelled", JavaStores.Arg(args, 0));
            }
            return null;
        }
    }

    // Samsung IAP: purchaseItem(groupId, itemId); the "mode" field (test modes) is kept but changes nothing.
    internal sealed class SamsungStore : Accepted
    {
        public SamsungStore() : base("SamsungUnityAdapter") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "purchaseItem" && !JavaStores.Paid)
                Debug.Log("[java] Samsung payment for " + JavaStores.Arg(args, 1) + " not paid");
            if (method == "purchaseItem")
                JavaStores.Answer("SamsungUnityHelperPurchaseCallback", JavaStores.Paid
                    ? JavaStores.Json("errorCode", 0, "itemId", JavaStores.Arg(args, 1), "paymentId", JavaStores.NextOrder())
                    : JavaStores.Json("errorCode", 1, "errorString", "Payment cancelled", "itemId", JavaStores.Arg(args, 1)));
            return null;
        }
    }

    // WildTangent: processPayment(itemType, uid) answers only a paid payment.
    internal sealed class WildTangentStore : Accepted
    {
        public WildTangentStore() : base("WildTangentPaymentAdapter") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "processPayment")
            {
                if (JavaStores.Paid)
                    JavaStores.Answer("WildTangetUnityHelperPurchaseCallback", JavaStores.Arg(args, 0));
                else
                    Debug.Log("[java] WildTangent payment for " + JavaStores.Arg(args, 0) + " not paid");
            }
            return null;
        }
    }

    // NetDragon SDK: initSdk, sdkReady (sign-in: "code;uid;name"), purchase (an order, then paid or
    // dropped), checkPayment of a kept order, exitFromGame (the SDK's exit asks the game to close).
    internal sealed class NetDragonSdk : Accepted
    {
        public NetDragonSdk() : base("NdAdapter") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            switch (method)
            {
                case "initSdk":
                    JavaStores.Answer("InitCompleted", string.Empty);
                    break;
                case "sdkReady":
                    JavaStores.Answer("InitSdkCallback", "0;" + JavaStores.UserId + ";" + JavaStores.UserName);
                    break;
                case "purchase":
                    string serial = JavaStores.NextOrder();
                    JavaStores.Answer("AddOrder", JavaStores.Json("serial", serial, "itemType", JavaStores.Arg(args, 0)));
                    if (JavaStores.Paid)
                        JavaStores.Answer("OnPurchaseAndDeleteOrder", serial);
                    else
                    {
                        Debug.Log("[java] NetDragon payment for " + JavaStores.Arg(args, 0) + " not paid");
                        JavaStores.Answer("DeleteOrder", JavaStores.Json("serial", serial));
                    }
                    break;
                case "checkPayment":
                    JavaStores.Answer("DeleteOrder", JavaStores.Json("serial", JavaStores.Arg(args, 0)));
                    break;
                case "exitFromGame":
                    JavaStores.Answer("CloseApplication", string.Empty);
                    break;
            }
            return null;
        }
    }

    // UC game SDK: initSDK and login answer success, getSid the user's session, pay the user's exit
    // from the pay screen (or, paid, the order).
    internal sealed class UcSdk : Accepted
    {
        public UcSdk() : base("cn.uc.gamesdk.unity3d.UCGameSdk") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            switch (method)
            {
                case "initSDK":
                    JavaStores.Answer("OnInitCallback", JavaStores.Json("callbackType", "InitSDK", "code", 0, "data", "init succeeded"));
                    break;
                case "login":
                    JavaStores.Answer("OnLoginCallback", JavaStores.Json("callbackType", "Login", "code", 0, "data", "login succeeded"));
                    break;
                case "getSid":
                    return "uc-session-" + JavaStores.UserId;
                case "pay":
                    if (!JavaStores.Paid)
                        Debug.Log("[java] UC payment of " + JavaStores.Arg(args, 1) + " not paid");
                    JavaStores.Answer("OnUCGameSdkCallback", JavaStores.Paid
                        ? JavaStores.Json("callbackType", "Pay", "code", 0, "data", JavaStores.Pairs("orderId", JavaStores.NextOrder(), "payWayId", 1, "payWayName", "test", "orderAmount", JavaStores.Arg(args, 1)))
                        : JavaStores.Json("callbackType", "Pay", "code", -500, "data", null));
                    break;
            }
            return null;
        }
    }

    // Wandoujia: login answers the user with a session token; pay is not paid (nothing answers).
    internal sealed class WandoujiaSdk : Accepted
    {
        public WandoujiaSdk() : base("com.wandoujia.wdpaydemo2.wdj.WdPayAdapter") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "login")
                JavaStores.Answer("LoginCallback", JavaStores.Json("uid", JavaStores.UserId, "nick", JavaStores.UserName, "token", "wdj-token-" + JavaStores.UserId));
            else if (method == "pay" && !JavaStores.Paid)
                Debug.Log("[java] Wandoujia payment not paid");
            return null;
        }
    }

    // WeChat: login answers the user's name.
    internal sealed class WeChatSdk : Accepted
    {
        public WeChatSdk() : base("net.sourceforge.simcpux.WeChatAdapter") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "login")
                JavaStores.Answer("OnLoginSuccess", JavaStores.Json("name", JavaStores.UserName));
            return null;
        }
    }

    // Odnoklassniki: login answers an access token, the user's friends and the user.
    internal sealed class OdnoklassnikiSdk : Accepted
    {
        public OdnoklassnikiSdk() : base("OdnoklassnikiAdapter") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "login")
            {
                JavaStores.Answer("OkLoginCallback", "ok-token-" + JavaStores.UserId);
                JavaStores.Answer("OkFriendInfoCallback", System.Text.Json.JsonSerializer.Serialize(JavaStores.Friends.ConvertAll(f => JavaStores.Pairs("uid", f, "first_name", string.Empty, "last_name", string.Empty, "pic_5", string.Empty))));
                JavaStores.Answer("OkFriendsByDevicesCallback", "[]");
                JavaStores.Answer("OkMyInfoCallback", JavaStores.Json("uid", JavaStores.UserId, "first_name", JavaStores.UserName, "last_name", JavaStores.UserLastName,
                    "pic_5", string.Empty, "gender", "male", "age", "30"));
            }
            return null;
        }
    }

    // Facebook: Login answers the user and a token, GetFriends the user's friends.
    internal sealed class FacebookSdk : Accepted
    {
        public FacebookSdk() : base("com.facebook.unity.FB") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            if (method == "Login")
                JavaStores.Answer("OnFacebookLogin", JavaStores.Json("user_id", JavaStores.UserId, "access_token", "fb-token-" + JavaStores.UserId,
                    "first_name", JavaStores.UserName, "last_name", JavaStores.UserLastName));
            else if (method == "GetFriends")
                JavaStores.Answer("OnFacebookFriends", System.Text.Json.JsonSerializer.Serialize(JavaStores.Friends.ConvertAll(f => JavaStores.Pairs("uid", f))));
            return null;
        }
    }

    // The game's activity with the Qihoo 360 SDK in it: login answers the user, listFriends the friends,
    // purchase is not paid (or, paid, answers OnPurchased); runOnUiThread runs its runnable at once.
    internal sealed class QihooActivity : JavaSide
    {
        public QihooActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

        public override object Call(string method, object[] args)
        {
            base.Call(method, args);
            switch (method)
            {
                case "runOnUiThread":
                    AndroidJavaRunnable run = args.Length == 1 ? args[0] as AndroidJavaRunnable : null;
                    if (run != null)
                        run();
                    break;
                case "login":
                    JavaStores.Answer("OnLogin", JavaStores.Json("id", JavaStores.UserId, "nick", JavaStores.UserName, "name", JavaStores.UserName + " " + JavaStores.UserLastName, "avatar", string.Empty));
                    break;
                case "listFriends":
                    JavaStores.Answer("OnListFriends", JavaStores.Json("data", JavaStores.Friends.ConvertAll(f => JavaStores.Pairs("qid", f, "nick", string.Empty, "avatar", string.Empty))));
                    break;
                case "purchase":
                    if (JavaStores.Paid)
                        JavaStores.Answer("OnPurchased", JavaStores.Arg(args, 0));
                    else
                        Debug.Log("[java] Qihoo payment for " + JavaStores.Arg(args, 0) + " not paid");
                    break;
            }
            return null;
        }
    }
}
