// The kind of an error the lobby answers with (ErrorWithKind; Error.error holds the name).
public enum ErrorKind
{
}
