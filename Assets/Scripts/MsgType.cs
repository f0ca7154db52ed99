// Kinds of chat message.
public enum MsgType
{
    Msg,
    Join,
    MGame,
}
