/// <summary>
/// Soomla purchase service that authenticates by device ID under the "ANDROID" tag and formats
/// prices with the localized item-name template.
/// </summary>
public class SoomlaChinesePurchaseService : SoomlaPurchaseService
{
    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(GlobalSetup.DeviceID, "ANDROID");
    }

    public override string GetItemPrice(ItemType type)
    {
        return string.Format(Localization.Get("sod_item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }
}
