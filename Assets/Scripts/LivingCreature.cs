// Base of everything that lives in a match (Attackable): its owner, its place on the graph, its
// health bar and its renderers.
using System.Collections.Generic;
using UnityEngine;

public abstract class LivingCreature : MonoBehaviour
{
    internal PlayerClass player;
    internal GraphTraveler graphTraveler;
    internal HealthBar healthBar;
    private readonly List<Renderer> renderers = new List<Renderer>();

    public Vector3 Position
    {
        get { return graphTraveler != null ? graphTraveler.WorldPosition : transform.position; }
    }

    // The side that simulates this creature: every creature outside a network game, else the
    // peer that owns it.
    public bool IsOwner
    {
        get { return !NetworkLogic.IsNetworkGame() || IsNetworkOwner; }
    }

    public virtual bool IsNetworkOwner { get; set; }

    public abstract bool IsAlive();

    public abstract bool HasCategory(UnitCategory unitCategory);

    public void ManualAwake()
    {
        player = null;
        graphTraveler = GetComponent<GraphTraveler>();
        renderers.Clear();
    }

    public void ManualStart()
    {
        AddRenderer(transform);
    }

    // Takes in the renderers under a transform (effects pinned to the creature), so quality
    // changes reach them too.
    public void AddRenderer(Transform root)
    {
        foreach (Renderer r in root.GetComponentsInChildren<Renderer>(true))
        {
            if (!renderers.Contains(r))
                renderers.Add(r);
        }
    }

    // Hides the creature from sight (its renderers and health bar) until ClearVisibility.
    public void HideForced()
    {
        SetVisible(false);
    }

    public void ClearVisibility()
    {
        SetVisible(true);
    }

    private void SetVisible(bool visible)
    {
        renderers.RemoveAll(r => r == null);
        AddRenderer(transform);
        foreach (Renderer r in renderers)
            r.enabled = visible;
        if (healthBar != null)
            healthBar.SetVisible(visible);
    }

    // Puts the creature's renderers on the shaders the current quality level allows.
    public void FixRenreders()
    {
        if (The.ui == null)
            return;
        renderers.RemoveAll(r => r == null);
        foreach (Renderer r in renderers)
        {
            Material m = r.sharedMaterial;
            if (m == null || m.shader == null)
                continue;
            Shader swap;
            if (UI.UseMobileShader && The.ui.MobileMonsterShaders.TryGetValue(m.shader, out swap))
                m.shader = swap;
            else if (!UI.UseMobileShader && The.ui.MobileMonsterShadersInversed.TryGetValue(m.shader, out swap))
                m.shader = swap;
        }
    }

    protected void Update()
    {
        if (graphTraveler != null && graphTraveler.attached)
            transform.position = graphTraveler.WorldPosition;
    }
}
