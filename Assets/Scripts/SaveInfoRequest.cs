// Asks the lobby for the account's save: its hash, description and format (SaveLogInfo).
public class SaveInfoRequest : Request
{
}
