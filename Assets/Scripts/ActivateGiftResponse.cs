// What a redeemed gift card gives.
public class ActivateGiftResponse
{
    public RewardType rewardType;
    public int amount;
}
