// A friend of the player at the partner, as handed to the lobby.
public class SyncFriend
{
    public string uid;
    public string name;
    public string photo;
    public string lastName;

    public SyncFriend()
    {
    }

    public SyncFriend(string uid, string name, string photo, string lastName)
    {
        this.uid = uid;
        this.name = name;
        this.photo = photo;
        this.lastName = lastName;
    }
}
