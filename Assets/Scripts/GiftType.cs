// What a gift to a friend holds.
public enum GiftType
{
    LIFE,
    GOLD,
}
