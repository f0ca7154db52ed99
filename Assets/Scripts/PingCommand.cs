// Something the lobby asks the client to do, brought by a ping: show a message, or a duel's next
// step (invited by uid; accepted, with the game and side; cancelled).
public class PingCommand
{
    public string name;
    public string uid;
    public string gameId;
    public bool isHost;
    public string text;

    public void DoCommand()
    {
        switch (name)
        {
            case "message":
                Session.ShowMessageBox(text);
                break;
            case "duel_invite":
                GuiBase.SetDuelInvitationFriendUid(uid);
                break;
            case "duel_start":
                GuiBase.DuelPickRacePopup(uid, gameId, isHost);
                break;
            case "duel_cancel":
                GuiBase.SetDuelInvitationFriendUid(null);
                GuiBase.SetDuelFriendUid(null);
                break;
        }
    }
}
