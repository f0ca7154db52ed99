// The lobby sign-in of this session: its token goes with every request.
public class AuthData
{
    public string loginToken;

    public AuthData(string loginToken)
    {
        this.loginToken = loginToken;
    }

    public void WrapRequest(Request request)
    {
        request.authToken = loginToken;
    }
}
