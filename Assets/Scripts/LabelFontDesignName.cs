// Label looks.
public enum LabelFontDesignName
{
    /// <summary>
    /// Value zero, so an unset LabelFontDesignName field reads as Normal.
    /// </summary>
    Normal,
    Header,
    SmallHeader,
    Golden,
    Gray,
    TableCell,
    TopBlue,
    TopMenu,
}
