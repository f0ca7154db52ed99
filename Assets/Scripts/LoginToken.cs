// The lobby's answer to RegisterRequest: the token of the registered account.
public class LoginToken
{
    public string loginToken;
}
