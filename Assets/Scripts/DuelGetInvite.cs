// Asks the lobby for the duel invitation waiting for the player (DuelInvite).
public class DuelGetInvite : Request
{
}
