// Opens a payment order at the lobby for an item (type) bought through a partner; the answer
// (Payment) carries the order reference the partner's pay call takes.
public class InitPayment : Request
{
    public string partner;
    public string type;

    public InitPayment()
    {
    }

    public InitPayment(string partner)
    {
        this.partner = partner;
    }

    public override string url
    {
        get { return GlobalSetup.LobbyServerAddressPayments + GetType().Name; }
    }
}
