// A paid purchase: the item, the player's new amount of it and how much the purchase added.
public delegate void PurchaseCallback(ItemType type, int newAmount, int added);
