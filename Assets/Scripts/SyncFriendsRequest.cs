using System.Collections.Generic;

// Hands the lobby the player's friends at the partner; the friends go as the body
// (EncodeRequestWWWPostArray) and the answer is those of them that play (GetFriendsResponse).
public class SyncFriendsRequest : Request
{
    public SyncFriendsRequest(List<SyncFriend> friends)
    {
    }
}
