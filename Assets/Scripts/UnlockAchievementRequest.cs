// Reports an achievement and its value.
public class UnlockAchievementRequest : Request
{
    public string name;
    public int value;

    public UnlockAchievementRequest(string name, int value)
    {
        this.name = name;
        this.value = value;
    }
}
