// A bonus given once (a gift card): its id and its reward.
public class OneTimeBonus
{
    public string id;
    public Reward reward;

    public OneTimeBonus(string id, Reward reward)
    {
        this.id = id;
        this.reward = reward;
    }
}
