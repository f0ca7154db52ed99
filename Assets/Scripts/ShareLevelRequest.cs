// Reports a hero level reached (and the message shared about it).
public class ShareLevelRequest : Request
{
    public int level;
    public string source;
    public string message;

    public ShareLevelRequest(int level, string source, string message)
    {
        this.level = level;
        this.source = source;
        this.message = message;
    }
}
