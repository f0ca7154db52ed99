// Which partner account the player last signed in with (kept in prefs as JSON, "auth_info").
public class AuthorizationInfo
{
    public string uid;
    public string partner;

    public AuthorizationInfo()
    {
    }

    public AuthorizationInfo(string uid, string partner)
    {
        this.uid = uid;
        this.partner = partner;
    }

    public PartnerKind GetPartnerKind()
    {
        switch (partner)
        {
            case "ODNOKLASSNIKI_RU":
                return PartnerKind.OkAndroid;
            case "FACEBOOK":
                return PartnerKind.Facebook;
            default:
                return PartnerSetup.Partner;
        }
    }
}
