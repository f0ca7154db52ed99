// Who drives a player: the local person, the computer AI or a remote peer.
public enum PlayerControl
{
    Local,
    Computer,
    Network,
}
