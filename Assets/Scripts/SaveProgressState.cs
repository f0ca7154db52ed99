// The hashes of the profile last saved here and last known on the server (kept in prefs by
// IntegrationService to tell which side is newer).
public class SaveProgressState
{
    public string localSaveHash;
    public string remoteSaveHash;
}
