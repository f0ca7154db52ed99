// How a match ended, for statistics.
public enum StatisticsFinishState
{
    None,
    WinCampaign,
    PreLose,
}
