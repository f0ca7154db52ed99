// Tells the lobby the player is online; the answer (P) brings new bonuses, gifts and commands.
public class PingRequest : Request
{
}
