/*
 * Sends the player to the Multiplayer scene unless the session's game type is Network or Skirmish.
 */
using UnityEngine;

public class RedirectToMultiplayer : MonoBehaviour {
    public RedirectToMultiplayer()
    {
    }

    private void Start()
    {
        if ((Session.GameType != GameType.Network) && (Session.GameType != GameType.Skirmish))
        {
            Session.LoadScene("Multiplayer", false);
        }
    }
}
