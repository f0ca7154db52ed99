// Signs in with the device (or store) id alone: the lobby makes the account on first sight.
public class DeviceAuthRequest : AuthRequest
{
    public DeviceAuthRequest()
    {
    }

    public DeviceAuthRequest(string uid, string type) : base(uid, type)
    {
    }
}
