// Whether the lobby passed a duel invitation on.
public class DuelCreateResponse
{
    public bool success;
}
