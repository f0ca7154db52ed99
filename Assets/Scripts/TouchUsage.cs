// What a touch has been claimed for.
public enum TouchUsage
{
    Free,
    HeroMove,
    HeroShoot,
    Spell,
    CustomTouch,
}
