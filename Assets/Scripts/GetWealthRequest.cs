// Asks the lobby for the account's wealth (WealthInfo).
public class GetWealthRequest : Request
{
}
