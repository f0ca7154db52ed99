// A store item's price for a partner and the rubies it gives (base and bonus), with the store's
// product id.
public class ItemPrice
{
    public float price;
    public int baseRubies;
    public int bonusRubies;
    public string productId;

    public ItemPrice()
    {
    }

    public ItemPrice(float price, int baseRubies, int bonusRubies, string productId)
    {
        this.price = price;
        this.baseRubies = baseRubies;
        this.bonusRubies = bonusRubies;
        this.productId = productId;
    }

    public int GetValue()
    {
        return baseRubies + bonusRubies;
    }
}
