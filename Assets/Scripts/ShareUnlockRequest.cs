// Reports a shared unlock.
public class ShareUnlockRequest : Request
{
    public string source;
    public string message;

    /// <summary>
    /// Both values are stored as given, with no null or empty check.
    /// </summary>
    public ShareUnlockRequest(string source, string message)
    {
        this.source = source;
        this.message = message;
    }
}
