// Claims a bonus offered outside the game (a referral, a page); the answer is a BonusResponse.
public class BonusRequest : Request
{
    public string bonusId;

    public BonusRequest()
    {
    }

    public BonusRequest(string bonusId)
    {
        this.bonusId = bonusId;
    }
}
