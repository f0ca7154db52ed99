// How an item came to the player.
public enum ArtifactCollectType
{
    Found,
    Bought,
    GotAsGift,
    CollectedFromEquipScreen,
}
