using System.Collections.Generic;

// The lobby list (GlobalSetup.LobbyServersUrl): the lobby servers a client may use.
public class LInfo
{
    public List<HostInfo> s = new List<HostInfo>();
}
