using System;

// Reports an item given to the player (name and expiry).
public class InventoryGiveRequest : Request
{
    public string itemName;
    public DateTime? expires;

    public InventoryGiveRequest()
    {
    }

    public InventoryGiveRequest(string itemName, DateTime? expires)
    {
        this.itemName = itemName;
        this.expires = expires;
    }
}
