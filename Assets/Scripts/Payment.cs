// A payment order opened at the lobby: externalLink is its reference for the partner.
public class Payment
{
    public string externalLink;
}
