using System.Collections.Generic;

// Reports wealth changes to the lobby; the transactions go as the body (EncodeRequestWWWPostArray).
public class ReportTransactionsRequest : Request
{
    public ReportTransactionsRequest(List<Transaction> transactions)
    {
    }
}
