/// <summary>
/// Record of one wealth change: the resource, its delta, the resulting balance, and the transaction
/// type stored as a string.
/// </summary>
public class Transaction
{
    public WealthType type;
    public int delta;
    public int balance;
    public string txType;

    public Transaction()
    {
    }

    public Transaction(WealthType type1, int value, int balance1, TransactionType txType)
    {
        type = type1;
        delta = value;
        balance = balance1;
        this.txType = txType.ToString();
    }
}
