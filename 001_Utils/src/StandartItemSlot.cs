/// <summary>
/// The same slot as ArtifactItemSlot under its other name (SessionPlayer and EquipButton reach the
/// slot mode and the dragged artifact through it).
/// </summary>
public class StandartItemSlot : ArtifactItemSlot
{
}
