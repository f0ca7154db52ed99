// A duel between two players (the lobby's answer to DuelGetInvite).
public class DuelInvite
{
}
