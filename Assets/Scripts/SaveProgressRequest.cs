// Uploads the save (data: base64 or encrypted text) as the successor of lastSaveHash; the lobby
// refuses it with NewerSaveExists when its save has moved on.
public class SaveProgressRequest : Request
{
    public string data;
    public string desc;
    public string currentSaveHash;
    public string lastSaveHash;
    public int format;
}
