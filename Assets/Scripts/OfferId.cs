// Offers; each is a bit in SessionPlayer.ShowedOffers.
public enum OfferId
{
    None,
}
