// Label font sizes, smallest first.
public enum LabelFontSizeName
{
    Xxxsmall,
    Xxsmall,
    Xsmall,
    Small,
    Medium,
    Large,
    Xlarge,
    Xxlarge,
    Xxxlarge,
}
