// Campaigns sharing one hero progress (SessionProgress) are in one group.
public enum CampaignGroup
{
    Default,
    Aliens,
}
