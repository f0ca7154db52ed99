// The lobby's record of an account's save.
public class SaveLogInfo
{
    public string saveHash;
    public string description;
    public int format;

    public override string ToString()
    {
        return string.Format("SaveLogInfo {0} ({1}, format {2})", saveHash, description, format);
    }
}
