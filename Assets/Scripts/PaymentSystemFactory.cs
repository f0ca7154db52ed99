/*
 * Adds to the given object the payment component matching the build's partner and returns it as an
 * IPaymentService. For OkAndroid, and for Facebook through the default branch, it also adds and
 * initialises a separate Soomla store component and hands it to the partner component as
 * paymentService. reinit only changes the log line.
 */
using UnityEngine;

// Makes the payment service of the build's partner (PartnerSetup.Partner) on the integration
// service's object.
public static class PaymentSystemFactory
{
    public static IPaymentService CreatePaymentService(GameObject owner, PurchaseCallback purchaseCallback, IntegrationCallback callback, string uid, bool reinit)
    {
        // The uid appears in the log only on a reinit.
        Debug.Log("Payment service for " + PartnerSetup.Partner + (reinit ? " (again, uid " + uid + ")" : string.Empty));
        switch (PartnerSetup.Partner)
        {
            case PartnerKind.Soomla:
                // For partners with their own case, the callbacks and uid are not passed to the
                // component here.
                return owner.AddComponent<SoomlaPurchaseService>();
            case PartnerKind.SoomlaChinese:
                return owner.AddComponent<SoomlaChinesePurchaseService>();
            case PartnerKind.Nopay:
                return owner.AddComponent<NopayPaymentService>();
            case PartnerKind.Samsung:
                return owner.AddComponent<SamsungPaymentService>();
            case PartnerKind.WildTangent:
                return owner.AddComponent<WildTangentPaymentService>();
            case PartnerKind.NetDragon:
                return owner.AddComponent<NetdragonPaymentService>();
            case PartnerKind.UC:
                return owner.AddComponent<UCPaymentService>();
            case PartnerKind.Wandoujia:
                return owner.AddComponent<WdPaymentService>();
            case PartnerKind.WeChat:
                return owner.AddComponent<WeChatPaymentService>();
            case PartnerKind.Bririrel:
                return owner.AddComponent<BririrelAndroidServiceChinaMobile>();
            case PartnerKind.OkAndroid:
                OkAndroidPaymentService ok = owner.AddComponent<OkAndroidPaymentService>();
                ok.paymentService = Store(owner, purchaseCallback, callback, uid);
                return ok;
            default:
                // Facebook is the only PartnerKind value without its own case, so it is the one
                // that reaches this branch.
                FacebookPlugin facebook = owner.AddComponent<FacebookPlugin>();
                facebook.paymentService = Store(owner, purchaseCallback, callback, uid);
                return facebook;
        }
    }

    // The store a partner sign-in is laid over, running on its own.
    private static AbstractPaymentService Store(GameObject owner, PurchaseCallback purchaseCallback, IntegrationCallback callback, string uid)
    {
        SoomlaPurchaseService store = owner.AddComponent<SoomlaPurchaseService>();
        // ParseParams runs on the uid before Init receives the same uid and both callbacks.
        store.ParseParams(uid);
        store.Init(purchaseCallback, callback, uid);
        return store;
    }
}
