// Moves the match camera along the level: following a unit or a place, or scrolled to an x,
// within the limits of the level's nodes (camera nodes included).
using UnityEngine;

public class CameraScroller : MonoBehaviour
{
    internal float LeftLimit;
    internal float SceneWidth = 1f;

    private Transform target;
    private float speed = 1f;
    private float power = 2f;
    private float? destinationX;

    public void RebuildGraph()
    {
        Node[] nodes = (Node[])FindObjectsOfType(typeof(Node));
        if (nodes.Length == 0)
            return;
        float min = float.PositiveInfinity, max = float.NegativeInfinity;
        foreach (Node n in nodes)
        {
            min = Mathf.Min(min, n.position.x);
            max = Mathf.Max(max, n.position.x);
        }
        LeftLimit = min;
        SceneWidth = Mathf.Max(1f, max - min);
    }

    // Follows a unit (the hero) until told otherwise.
    public void FollowHero(Monster hero, float flySpeed, float velocityPower)
    {
        Follow(hero != null ? hero.transform : null, flySpeed, velocityPower);
    }

    // Follows a transform: the speed scales how fast the camera closes in; power bends it (0 jumps there).
    public void Follow(Transform followed, float scrollSpeed, float velocityPower)
    {
        target = followed;
        speed = scrollSpeed;
        power = velocityPower;
        destinationX = null;
    }

    public void ScrollTo(float x)
    {
        target = null;
        destinationX = x;
    }

    private void LateUpdate()
    {
        Camera cam = The.camera;
        if (cam == null)
            return;
        float? goal = target != null ? target.position.x : destinationX;
        if (goal == null)
            return;
        Vector3 p = cam.transform.position;
        float to = Mathf.Clamp(goal.Value, LeftLimit, LeftLimit + SceneWidth);
        float dx = to - p.x;
        float move = power <= 0f ? dx : Mathf.Sign(dx) * Mathf.Min(Mathf.Abs(dx), speed * Time.deltaTime * Mathf.Max(1f, Mathf.Pow(Mathf.Abs(dx), power - 1f)) * 5f);
        p.x += move;
        cam.transform.position = p;
    }
}
