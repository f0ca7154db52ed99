// Tells the lobby the player starts the accepted duel; the answer is the duel (DuelInvite).
public class DuelStart : Request
{
}
