// Store items; names are the store product ids.
public enum ItemType
{
    purchase_rubies,
    purchase_25_rubies,
    purchase_30_rubies,
    purchase_55_rubies,
    purchase_120_rubies,
    purchase_260_rubies,
    purchase_700_rubies,
    purchase_1500_rubies,
    premium_account,
}
