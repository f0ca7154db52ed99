using System.Collections.Generic;

// What the lobby knows of a friend: names, online state, rating, lives and furthest level of each
// campaign (by campaign name).
public class FriendInfoResponse
{
    public string name;
    public string lastName;
    public bool online;
    public int rating;
    public int livesAmount;
    public Dictionary<string, int> campaigns;
}
