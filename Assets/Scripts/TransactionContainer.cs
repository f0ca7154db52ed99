using System.Collections.Generic;

// Wealth changes not yet reported to the lobby (kept in prefs, "wealthTransactions").
public class TransactionContainer
{
    public List<Transaction> transactionQueue = new List<Transaction>();

    public int GetUnreportedTransactionsCount()
    {
        return transactionQueue.Count;
    }
}
