// Where a campaign starts the player: race, hero and what is researched (levels in SessionProgress).
public class InitialProgress
{
    public Race Race;
    public MonsterKind HeroMonster;
    public SessionProgress SessionProgress = new SessionProgress();
}
