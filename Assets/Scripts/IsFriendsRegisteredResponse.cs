using System.Collections.Generic;

// Partner ids the lobby picked out of a list (registered, or online).
public class IsFriendsRegisteredResponse
{
    public List<string> uids = new List<string>();
}
