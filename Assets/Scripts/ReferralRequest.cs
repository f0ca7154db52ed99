// Tells the lobby which player brought this one in: the two become friends.
public class ReferralRequest : Request
{
    public string uid;

    public ReferralRequest(string uid)
    {
        this.uid = uid;
    }
}
