// Keeps an object (an effect pinned to a unit) at its target's place.
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform target;

    private void LateUpdate()
    {
        if (target != null)
            transform.position = target.position;
    }
}
