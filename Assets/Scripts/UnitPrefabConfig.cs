// On a unit's prefab: which kind it is and its look and sounds (icon, face, hit sound, where it is hit).
using UnityEngine;

public class UnitPrefabConfig : MonoBehaviour
{
    public MonsterKind MonsterKind;
    public Texture2D Icon;
    public Texture2D Face;
    public SoundPool HitSound = new SoundPool();
    public float DamageZoneOffset = 0.5f;
}
