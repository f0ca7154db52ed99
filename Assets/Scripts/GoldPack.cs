// The gold packs sold for rubies, smallest first.
public enum GoldPack
{
    Small,
    Medium,
    Large,
}
