using JsonFx.Json;
using UnityEngine;

// One hosted game in the game list: the server's name, its player and map (from the description the
// host registered as its comment), and a Join button that connects with the name and race picked in the list.
public class GameListTableRow : MonoBehaviour
{
    public UILabel serverNameLabel;
    public UILabel playerLabel;
    public UILabel mapLabel;
    public UIButton joinButton;

    private HostData hostData;
    private GameListPopup popup;
    private bool rowEnabled;

    internal void SetHostData(HostData data, GameListPopup listPopup)
    {
        hostData = data;
        popup = listPopup;
        GameServerDescription info = string.IsNullOrEmpty(data.comment) ? null : JsonReader.Deserialize<GameServerDescription>(data.comment);
        serverNameLabel.text = data.gameName;
        playerLabel.text = info != null ? info.ServerPlayerName : string.Empty;
        mapLabel.text = info != null ? info.Scene : string.Empty;
        UIEventListener.Get(joinButton.gameObject).onClick = _ => Join();
    }

    private void Join()
    {
        if (rowEnabled && Multiplayer.ConnectToGame(hostData, popup.nameSelector.GetName(), popup.myRace.GetRace()))
            Disable();
    }

    internal void Enable()
    {
        rowEnabled = true;
        UIUtils.SetEnabled(joinButton, true);
    }

    internal void Disable()
    {
        rowEnabled = false;
        UIUtils.SetEnabled(joinButton, false);
    }

    internal bool IsEnabled()
    {
        return rowEnabled;
    }
}
