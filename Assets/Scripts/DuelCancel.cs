// Takes back the duel invitation the player sent.
public class DuelCancel : Request
{
}
