// Tells the lobby the player's duel is over.
public class DuelFinish : Request
{
}
