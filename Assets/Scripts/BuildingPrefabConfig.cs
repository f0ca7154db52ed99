// On a building's prefab: which kind it is and its hit sound.
using UnityEngine;

public class BuildingPrefabConfig : MonoBehaviour
{
    public BuildingKind BuildingKind;
    public SoundPool HitSound = new SoundPool();
}
