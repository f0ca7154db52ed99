// Base of the game's own components.
using UnityEngine;

public class Script : MonoBehaviour
{
    // Makes a copy of the named prefab (null, with a warning, when there is none).
    protected Transform InstantiatePrefab(string name)
    {
        GameObject prefab = Resources.Load(name, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogWarning("No prefab " + name);
            return null;
        }
        return ((GameObject)Instantiate(prefab)).transform;
    }
}

namespace Assets.Scripts.Common.Components
{
}
