// Asks the lobby what it knows of one friend (FriendInfoResponse).
public class GetFriendInfoRequest : Request
{
    public string uid;
    public string source;

    public GetFriendInfoRequest()
    {
    }

    public GetFriendInfoRequest(string uid, string source)
    {
        this.uid = uid;
        this.source = source;
    }
}
