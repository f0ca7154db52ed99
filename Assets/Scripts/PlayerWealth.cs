// The player's rubies, lives and enchants (the premium account): the mark of what holds them.
public interface PlayerWealth
{
}
