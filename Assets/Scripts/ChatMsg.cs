// A chat message: time in milliseconds since 1970 (UTC).
public class ChatMsg
{
    public int id;
    public MsgType type;
    public string text;
    public long time;
}
