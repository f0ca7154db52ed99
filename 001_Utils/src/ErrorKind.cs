// The errors the lobby answers with (Error.error holds the name).
public enum ErrorKind
{
    NoSavesFound,
    NewerSaveExists,
    ServerOverloaded,
    LoginCredentialsWrong,
    LoginExists,
    NotAuthorized,
    InvalidCard,
}
