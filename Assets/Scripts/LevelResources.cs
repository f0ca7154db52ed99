// Match resources that grow with a level: Base at level 1 and PerLevel more for each level past it.
public class LevelResources
{
    public GameResources Base = new GameResources();
    public GameResources PerLevel = new GameResources();

    public GameResources MakeLevel(int level)
    {
        var result = new GameResources();
        foreach (ResourceType type in System.Enum.GetValues(typeof(ResourceType)))
        {
            int value = Base[type] + PerLevel[type] * (level - 1);
            if (value != 0)
            {
                result[type] = value;
            }
        }
        return result;
    }
}
