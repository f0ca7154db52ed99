// Sides of a match; the Players table holds one PlayerClass for each.
public enum Player
{
    Human,
    Computer,
    HumanAlly,
    ComputerAlly,
    Neutral,
    AgainstAll,
}
