// Asks the lobby for the account's save itself: the answer is the save's bytes.
public class LoadSaveRequest : Request
{
}
