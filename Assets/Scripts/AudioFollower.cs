// Keeps the match's listener (and its sound source) at the object the sound should follow: the
// local hero, or what a script points it at.
using UnityEngine;

public class AudioFollower : MonoBehaviour
{
    public GameObject TrackedObject;

    private void LateUpdate()
    {
        if (TrackedObject == null && The.Players != null && The.Players.Local.Hero != null)
            TrackedObject = The.Players.Local.Hero.gameObject;
        if (TrackedObject != null)
            transform.position = TrackedObject.transform.position;
    }
}
