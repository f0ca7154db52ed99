using UnityEngine;

// A league's icon in the leagues popup; the player's own league is shown active.
public class LeagueIcon : MonoBehaviour
{
    public League league;
    public TextureStates icon;

    public void SetState(WidgetState state)
    {
        icon.SetState(state, true);
    }
}
