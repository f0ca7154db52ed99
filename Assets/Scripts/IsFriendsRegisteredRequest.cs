using System.Collections.Generic;

// Asks the lobby which of these partner ids play the game (IsFriendsRegisteredResponse).
public class IsFriendsRegisteredRequest : Request
{
    public List<string> uids;

    public IsFriendsRegisteredRequest()
    {
    }

    public IsFriendsRegisteredRequest(List<string> uids)
    {
        this.uids = uids;
    }
}
