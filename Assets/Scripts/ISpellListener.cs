// Told by a spell when its state changes (the action-bar button).
public interface ISpellListener
{
    void SpellStateChanged(SpellState oldState, SpellState newState);
}
