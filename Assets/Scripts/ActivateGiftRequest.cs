// Redeems a gift card; the answer (ActivateGiftResponse) says what it gives.
public class ActivateGiftRequest : Request
{
    public string cardId;

    public ActivateGiftRequest()
    {
    }

    public ActivateGiftRequest(string cardId)
    {
        this.cardId = cardId;
    }
}
