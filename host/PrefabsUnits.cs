// The match prefabs: units, heroes and buildings by kind.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class HostTables
{
    static void UnitPrefabs()
    {
    }
}
