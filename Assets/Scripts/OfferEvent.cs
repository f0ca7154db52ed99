// Moments an offer may be shown; save keys.
public enum OfferEvent
{
    None,
}
