// The buildable place of a building spawn: whether it is open, and for which building roles.
using System.Collections.Generic;
using UnityEngine;

public class Slot : MonoBehaviour
{
    public bool Enabled = true;
    // The roles that may be built here; empty: any role but the main building.
    public List<BuildingRole> AllowedRoles = new List<BuildingRole>();
    internal BuildingSpawn buildingSpawn;

    public bool Allows(BuildingRole role)
    {
        return AllowedRoles.Count == 0 ? role != BuildingRole.Main && role != BuildingRole.None : AllowedRoles.Contains(role);
    }

    // Whether the local side could build anything here now.
    public bool CanBuildOnSlotAny()
    {
        if (!Enabled || buildingSpawn == null || buildingSpawn.building != null)
            return false;
        foreach (BuildingRole role in System.Enum.GetValues(typeof(BuildingRole)))
        {
            if (Allows(role) && buildingSpawn.IsAllowedToBuidNow(role, The.Players.Local))
                return true;
        }
        return false;
    }
}
