// How a match ended, for statistics.
public enum StatisticsFinishState
{
    None,
    Win,
    WinCampaign,
    Lose,
    PreLose,
    Quit,
}
