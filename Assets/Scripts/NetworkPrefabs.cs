using System.Collections.Generic;
using UnityEngine;

// The network match's own prefabs besides the buildings and units of the prefab configs: NetworkLogic
// numbers them by their place in this list and sends the number to instantiate one on the other peer.
public class NetworkPrefabs : MonoBehaviour
{
    public List<Transform> prefabLibrary = new List<Transform>();
}
