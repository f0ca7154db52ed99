// Gives the signed-in account a login and password (hashed); the answer is a LoginToken.
public class RegisterRequest : Request
{
    public string login;
    public string password;

    public RegisterRequest(string login, string password)
    {
        this.login = login;
        this.password = password;
    }
}
