/// <summary>
/// Pairs an error message text with an ErrorKind value.
/// </summary>
public class ErrorWithKind
{
public string Message;
public ErrorKind ErrorKind;
}
