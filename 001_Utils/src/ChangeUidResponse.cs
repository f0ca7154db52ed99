// Whether the account now goes by the new id.
public class ChangeUidResponse
{
    public bool success;
    public string uid;
}
