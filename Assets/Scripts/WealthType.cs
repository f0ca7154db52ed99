// Wealth kept on the server; names are the server's.
public enum WealthType
{
    RUBIES,
    LIVES,
    PREMIUM_ACCOUNT,
}
