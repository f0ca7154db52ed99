// A set of prefab configs shared by several scenes (a level's race packs).
using System.Collections.Generic;
using UnityEngine;

public class PrefabConfigList : MonoBehaviour
{
    public List<PrefabConfig> PrefabConfigs = new List<PrefabConfig>();
}
