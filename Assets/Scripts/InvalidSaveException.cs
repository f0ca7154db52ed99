// A save that cannot be used (wrong format, edited, not decryptable); error is the localisation key
// shown to the player.
using System;

public class InvalidSaveException : Exception
{
    public readonly string error;

    public InvalidSaveException(string error, string details)
        : base(error + ": " + details)
    {
        this.error = error;
    }
}

namespace RuntimeExceptions
{
}
