// What a paid purchase does: the premium account is switched on, or the rubies are added; both are
// reported to the lobby's ledger. With the partner's auto-share the purchase is shared.
public static class DefaultPurchaseCallback
{
    public static void PurchaseMade(ItemType type, int newAmount, int added)
    {
        IntegrationService service = Session.IntegrationService;
        if (type == ItemType.premium_account)
        {
            service.GiveEnchant(WealthType.PREMIUM_ACCOUNT);
        }
        else
        {
            service.Add(WealthType.RUBIES, added, TransactionType.PurchaseRubies);
        }
        service.SaveCurrentState();
        if (service.AutoShare())
        {
            service.PaymentService.CallStreamPublish(ShareFunctions.GetShareObjectBuyItem(type), true);
        }
    }
}
