// Interface languages; names are the language names of the text assets.
public enum Language
{
    None,
    Unspecified,
    English,
    Russian,
    Chinese,
    Latvian,
    Spanish,
    Japanese,
    Korean,
    All,
}
