using UnityEngine;

// What the integration service tells the multiplayer side about a quick game or duel: which side
// to play (server or client of the game), and that it was cancelled, ended or timed out.
public abstract class MultiplayerCallback : MonoBehaviour
{
    public abstract void OnRegisterGameServerMode(string gameId);
    public abstract void OnRegisterConnectedClientMode(string gameId);
    public abstract void OnMultiplayerCancel();
    public abstract void OnMultiplayerEnded();

    // Called while pairing takes long: true gives up.
    public abstract bool OnTimeoutCallback();
}
