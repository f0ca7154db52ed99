// Prices in rubies (the paid currency) and lives: exchange rates, backpack slots, resurrection.
using System.Collections.Generic;

public static class RubySetup
{
    public const int MaxLives = 5;
    public const int LifeToRubyRatio = 5;
    public const int RubiesToGoldRatio = 100;
    public const int StarToRubyRatio = 10;
    public const int ResurrectPriceRuby = 10;
    public const float GiftsInterval = 24 * 60 * 60;

    // Rubies paid -> gold given: bigger packs give more per ruby.
    public static readonly Dictionary<GoldPack, GoldPackConfig> GoldExchangeRatesDict = new Dictionary<GoldPack, GoldPackConfig>
    {
        { GoldPack.Small, new GoldPackConfig { Ruby = 10, Gold = 1000 } },
        { GoldPack.Medium, new GoldPackConfig { Ruby = 50, Gold = 5500 } },
        { GoldPack.Large, new GoldPackConfig { Ruby = 100, Gold = 12000 } },
    };

    // Stars bought -> rubies paid.
    public static readonly Dictionary<int, int> StarsExchangeRatesDict = new Dictionary<int, int>
    {
        { 1, StarToRubyRatio },
        { 5, 4 * StarToRubyRatio },
        { 10, 7 * StarToRubyRatio },
    };

    // Each extra backpack slot costs 10 rubies more than the one before.
    public static int GetSlotPrice(int currentSize)
    {
        return 10 * (currentSize - 2);
    }
}
