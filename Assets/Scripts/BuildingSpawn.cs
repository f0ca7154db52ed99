// A place for a building along the lane. The scene sets which side it belongs to and what stands
// there at the start; its Slot says what may be built on it.
using UnityEngine;

public class BuildingSpawn : MonoBehaviour
{
    public BuildingKind InitialBuilding = BuildingKind.None;
    public Player InitialPlayer = Player.Human;
    public int InitialLevel = 1;
    public Slot slot;
    internal Building building;
    internal IBuildingStateListener slotListener;

    private void Awake()
    {
        if (slot == null)
            slot = GetComponent<Slot>() ?? gameObject.AddComponent<Slot>();
        slot.buildingSpawn = this;
    }

    // Whether the side may build here at all: the spawn is on its side and free, or holds its own
    // building.
    public bool IsAllowedToBuid(PlayerClass player)
    {
        if (player == null || !slot.Enabled)
            return false;
        if (building != null)
            return building.attackable.player == player;
        return The.Players.GetPlayer(InitialPlayer) == player;
    }

    // Whether the side may start a building of that role here now: free, open to the role,
    // unlocked and affordable.
    public bool IsAllowedToBuidNow(BuildingRole role, PlayerClass player)
    {
        if (building != null || !IsAllowedToBuid(player) || !slot.Allows(role))
            return false;
        BuildingKind kind = BuildingsSetup.GetBuildingKind(player.Race, role);
        return kind != BuildingKind.None && player.IsUnlocked(kind) && player.Fits(BuildingsSetup.GetBuildingConfig(kind).ConstructionCost);
    }

    // Pays the construction cost and starts the side's building of that role here.
    public bool Build(BuildingRole role, PlayerClass player)
    {
        if (!IsAllowedToBuidNow(role, player))
            return false;
        BuildingKind kind = BuildingsSetup.GetBuildingKind(player.Race, role);
        if (!player.Withdraw(BuildingsSetup.GetBuildingConfig(kind).ConstructionCost, null))
            return false;
        Create(kind, 1, player, false);
        return true;
    }

    // Puts a finished building here at once; a free place (no initial building) stays free.
    public Building ImmediateBuild(BuildingKind kind, PlayerClass player)
    {
        if (kind == BuildingKind.None)
            return null;
        return Create(kind, kind == InitialBuilding ? InitialLevel : 1, player, true);
    }

    private Building Create(BuildingKind kind, int level, PlayerClass player, bool immediate)
    {
        building = The.gameLogic.CreateBuilding(kind, level, player, this, immediate);
        return building;
    }
}
