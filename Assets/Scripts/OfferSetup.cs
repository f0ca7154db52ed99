// Special offers: their kinds and how many 32-bit words SessionPlayer.ShowedOffers keeps per event.
public static class OfferSetup
{
    public const int OfferMaskCount = 1;

    public enum OfferKind
    {
        None,
    }

    public class Offer
    {
        public OfferKind OfferKind;
    }
}
