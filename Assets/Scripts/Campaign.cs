// Campaigns; names are save keys. NONE is the old spelling of None.
public enum Campaign
{
    None,
    NONE = None,
    DemoCampaign,
    HumanCampaign,
    NatureCampaign,
    AliensCampaign,
}
