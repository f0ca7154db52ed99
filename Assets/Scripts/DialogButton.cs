// Buttons of a dialog (flags; one flag means that button both accepts and cancels).
[System.Flags]
public enum DialogButton
{
    None = 0,
    Close = 1
}

namespace Communication
{
}
