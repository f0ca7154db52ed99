// What a bonus gives; names are the server's.
public enum RewardType
{
    GOLD,
    RUBIES,
    STARS,
    ITEM,
    LIFE,
}
