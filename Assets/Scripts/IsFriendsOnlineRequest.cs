// Asks the lobby which of the player's friends are online (IsFriendsRegisteredResponse).
public class IsFriendsOnlineRequest : Request
{
}
