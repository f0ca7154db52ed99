// Rating leagues, 200 points apart (IntegrationService.ConvertRankToLeague).
public enum League
{
    Bronze,
    Silver,
    Gold,
    Platinum,
    Diamond,
    Master,
}
