// A partner sign-in laid over the running store service (paymentService): the sign-in and friends
// are the partner's, purchases and the rest go to the store.
public abstract class ProxyPaymentService : AbstractPaymentService
{
    public AbstractPaymentService paymentService;

    public override void Auth(string userID)
    {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    public override string GetClientId()
    {
        return GetAuthRequest().email;
    }

    public override void Purchase(ItemType type)
    {
        paymentService.Purchase(type);
    }

    public override string GetItemPrice(ItemType type)
    {
        return paymentService.GetItemPrice(type);
    }

    public override void ParseParams(string userid = "")
    {
        paymentService.ParseParams(userid);
    }

    public override void OverwriteUserId(string userid)
    {
        paymentService.OverwriteUserId(userid);
    }

    public override void OnFirstRun()
    {
        paymentService.OnFirstRun();
    }

    public override Language GetDefaultLanguage()
    {
        return paymentService.GetDefaultLanguage();
    }
}
