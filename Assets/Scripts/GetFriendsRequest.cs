// Asks the lobby for the player's friends (GetFriendsResponse).
public class GetFriendsRequest : Request
{
}
