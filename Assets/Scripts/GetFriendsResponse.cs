using System.Collections.Generic;

// The player's friends as the lobby knows them.
public class GetFriendsResponse
{
    public List<FriendInfo> friends = new List<FriendInfo>();
}
