// Posts a message to a chat room; the answer is the room's messages after lastPos, this one included.
public class SendMessageRequest : Request
{
    public int lastPos;
    public string text;
    public string room;
    public MsgType type;

    public SendMessageRequest(int lastPos, string text, string room, MsgType type)
    {
        this.lastPos = lastPos;
        this.text = text;
        this.room = room;
        this.type = type;
    }
}
