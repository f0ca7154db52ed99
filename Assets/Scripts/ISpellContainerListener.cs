// Told by a spell container when spells are added, removed or activated (the bottom panel).
public interface ISpellContainerListener
{
    void SpellAdded(Spell spell);
    void SpellRemoved(Spell spell);
    void ActivateSpellButton(Spell spell);
}
