// Difficulties in rising order; a completed level's stars are its difficulty's number.
public enum DifficultyLevel
{
    None,
    Easy,
    Normal,
    Hard,
    Insane,
}
