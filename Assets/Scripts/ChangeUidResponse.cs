// The lobby's answer to a change of the account's id.
public class ChangeUidResponse
{
}
