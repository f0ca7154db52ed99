// Signs in with what the partner's own sign-in handed over (a session or access token in data).
public class AuthRequestWithData : AuthRequest
{
    public string data;

    public AuthRequestWithData()
    {
    }

    public AuthRequestWithData(string uid, string type, string data) : base(uid, type)
    {
        this.data = data;
    }
}
