// Fonts a label can use.
public enum LabelFontName
{
    None,
    StandartFont,
    StandartBoldFont,
    HeaderFont,
}
