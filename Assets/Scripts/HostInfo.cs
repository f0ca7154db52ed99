// One lobby server of the lobby list: its address (requests go to url + "/rest/").
public class HostInfo
{
    public string url;
}
