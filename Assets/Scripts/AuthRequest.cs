using UnityEngine;

// Signs in to the lobby as the account of a partner's user (email: the user's id there, type: the
// partner's sign-in kind). A login and password kept by Register or Login go along: the lobby then
// signs in to that account instead.
public class AuthRequest : Request
{
    public string email;
    public string type;
    public string login;
    public string password;

    public AuthRequest()
    {
    }

    public AuthRequest(string email, string type)
    {
        this.email = email;
        this.type = type;
        login = PlayerPrefs.GetString("login");
        password = PlayerPrefs.GetString("password");
    }

    public override string ToString()
    {
        return string.Format("{0} {1}:{2}", GetType().Name, type, email);
    }
}
