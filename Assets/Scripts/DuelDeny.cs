// Turns down the duel invitation waiting for the player.
public class DuelDeny : Request
{
}
