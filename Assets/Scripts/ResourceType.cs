// Match resources: costs, drops, production.
public enum ResourceType
{
    Wood,
    Crystal,
    Gold,
    Energy,
}
