// A bonus the lobby grants: daily (day of the chain), one-time, referral or VIP; name is the
// artifact's kind for an ITEM reward.
public class BonusResponse
{
    public string id;
    public string name;
    public BonusType bonusType;
    public RewardType rewardType;
    public int amount;
    public int day;
    public bool completed;

    public BonusResponse()
    {
    }

    public BonusResponse(OneTimeBonus bonus, Reward reward)
    {
        id = bonus.id;
        name = bonus.id;
        bonusType = BonusType.ONE_TIME;
        rewardType = reward.rewardType;
        amount = reward.amount;
        completed = true;
    }

    public override string ToString()
    {
        return string.Format("Bonus {0} {1}: {2} {3} (day {4})", id, bonusType, amount, rewardType, day);
    }
}
