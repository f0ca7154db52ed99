// Asks the lobby for the player's own nick, photo and rating (PlayerInfoResponse).
public class PlayerInfoRequest : Request
{
}
