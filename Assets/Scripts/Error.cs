using System;

// An error the lobby answers instead of a result ({"_t":"Error","error":"NoSavesFound"});
// WWWRequestEncoder throws it.
public class Error : Exception
{
    public string error;

    public Error()
    {
    }

    public override string ToString()
    {
        return "Error: " + error;
    }
}
