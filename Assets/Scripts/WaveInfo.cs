// What a wave spawns: the unit kind, its player and where (null: the player's spawn).
public class WaveInfo
{
    public readonly MonsterKind Kind;
    internal readonly PlayerClass Player;
    internal readonly Node Node;

    internal WaveInfo(MonsterKind kind, PlayerClass player, Node node = null)
    {
        Kind = kind;
        Player = player;
        Node = node;
    }
}
