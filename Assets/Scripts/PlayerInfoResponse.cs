// The player's own nick, photo and rating at the lobby.
public class PlayerInfoResponse
{
    public string nick;
    public string photo;
    public long rating;

    public override string ToString()
    {
        return string.Format("PlayerInfo {0} rating {1}", nick, rating);
    }
}
