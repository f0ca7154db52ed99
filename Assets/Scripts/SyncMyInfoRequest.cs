// Tells the lobby the player's name, photo and the like as the partner knows them.
public class SyncMyInfoRequest : Request
{
    public string name;
    public string photo;
    public string gender;
    public int age;
    public string lang;

    public SyncMyInfoRequest(string name, string photo, string gender, int age, string lang)
    {
        this.name = name;
        this.photo = photo;
        this.gender = gender;
        this.age = age;
        this.lang = lang;
    }
}
