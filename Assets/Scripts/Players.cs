// The sides of a match (The.Players): the human and the computer, their allies, the neutral side
// and the side against everyone; which one is played here (Local), and in a network game the two
// peers' sides.
using System.Collections.Generic;
using UnityEngine;

public class Players
{
    public readonly Dictionary<Player, PlayerClass> players = new Dictionary<Player, PlayerClass>();

    public PlayerClass Human { get { return GetPlayer(Player.Human); } }
    public PlayerClass Computer { get { return GetPlayer(Player.Computer); } }
    public PlayerClass HumanAlly { get { return GetPlayer(Player.HumanAlly); } }
    public PlayerClass ComputerAlly { get { return GetPlayer(Player.ComputerAlly); } }
    public PlayerClass Neutral { get { return GetPlayer(Player.Neutral); } }

    // The side played on this machine.
    public PlayerClass Local { get; private set; }

    // The network game's server side (Network1) and client side (Network2), and the other peer's.
    public PlayerClass Network1 { get { return Human; } }
    public PlayerClass Network2 { get { return Computer; } }
    public PlayerClass RemotePlayer { get { return Local == Network1 ? Network2 : Network1; } }

    public Players()
    {
        foreach (Player p in System.Enum.GetValues(typeof(Player)))
            players[p] = new PlayerClass(p);
        Local = Human;
    }

    // Null for a side the match does not have (a network game has only the two peers').
    public PlayerClass GetPlayer(Player side)
    {
        PlayerClass p;
        return players.TryGetValue(side, out p) ? p : null;
    }

    public PlayerClass GetPlayer(NetworkPlayer networkPlayer)
    {
        foreach (PlayerClass p in players.Values)
        {
            if (p.NetworkPlayerSet && p.NetworkPlayer == networkPlayer)
                return p;
        }
        return null;
    }

    // Sets the sides up for the session's game: in a campaign the profile's hero against the
    // computer.
    public void DetectGameType()
    {
        if (Session.GameType == GameType.Campaign && Session.sessionPlayer != null)
        {
            Human.SetSessionPlayer(Session.sessionPlayer);
            Human.Name = Session.sessionPlayer.Name;
        }
        else if (Session.sessionPlayer != null)
        {
            Human.Name = Session.sessionPlayer.Name;
        }
        Human.Control = PlayerControl.Local;
        Computer.Control = PlayerControl.Computer;
        Local = Human;
    }

    public void CreateSkirmishPlayers(Race playerRace, Race computerRace, string localName, DifficultyLevel difficultyLevel)
    {
        Human.Race = playerRace;
        Human.Name = localName;
        Human.Control = PlayerControl.Local;
        Computer.Race = computerRace;
        Computer.Control = PlayerControl.Computer;
        Computer.DifficultyLevel = difficultyLevel;
        Local = Human;
    }

    // isServer: this peer runs the server (it plays Network1; the client plays Network2).
    public void CreateNetworkPlayers(Race race, string name, bool isServer)
    {
        foreach (Player side in new List<Player>(players.Keys))
        {
            if (side != Player.Human && side != Player.Computer)
                players.Remove(side);
        }
        Local = isServer ? Network1 : Network2;
        Local.Race = race;
        Local.Name = name;
        Local.Control = PlayerControl.Local;
        RemotePlayer.Control = PlayerControl.Network;
    }
}
