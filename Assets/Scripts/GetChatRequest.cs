// Asks for a chat room's messages after the one with id lastPos (a list of ChatMsg).
public class GetChatRequest : Request
{
    public int lastPos;
    public string room;

    public GetChatRequest()
    {
    }

    public GetChatRequest(int lastPos, string room)
    {
        this.lastPos = lastPos;
        this.room = room;
    }
}
