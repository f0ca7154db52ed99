// Moves the signed-in account to another partner id (data: that partner's proof).
public class ChangeUidRequest : Request
{
    public string uid;
    public string data;

    public ChangeUidRequest()
    {
    }

    public ChangeUidRequest(string uid, string data)
    {
        this.uid = uid;
        this.data = data;
    }
}
