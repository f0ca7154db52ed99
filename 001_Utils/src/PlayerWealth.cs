using System;

// The player's rubies, lives and enchants (the premium account).
public interface PlayerWealth
{
    bool Fits(WealthType resourceType, int value);
    bool Consume(WealthType resourceType, int value, TransactionType txType);
    int Get(WealthType resourceType);
    void Set(WealthType resourceType, int amount);
    bool HasEnchant(WealthType itemType);
    void GiveEnchant(WealthType itemType);
    void RemoveEnchant(WealthType itemType);
    DateTime LastHeartIncrease { get; set; }
    void AddLocally(WealthType resourceType, int amount, TransactionType txType, DateTime updateTime);
}
