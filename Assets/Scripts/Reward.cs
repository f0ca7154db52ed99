// What a bonus gives: a kind and an amount.
public class Reward
{
    public RewardType rewardType;
    public int amount;

    public Reward()
    {
    }

    public Reward(RewardType rewardType, int amount)
    {
        this.rewardType = rewardType;
        this.amount = amount;
    }
}
