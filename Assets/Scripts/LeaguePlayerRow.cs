/*
 * Shows one division row from PlayerLeagueData; CheckState highlights it when its uid is the
 * client's. SetData must come first, since CheckState reads the stored data.
 */
using UnityEngine;

// One player of the league division list; the player's own row is highlighted.
public class LeaguePlayerRow : MonoBehaviour
{
    public UILabel placeLabel;
    public UILabel nameLabel;
    public UILabel ratingLabel;
    public TextureStates background;
    private PlayerLeagueData data;

    public void SetData(PlayerLeagueData newData)
    {
        data = newData;
        // placeInDivision counts from zero, so 0 shows as 1.
        placeLabel.text = (data.placeInDivision + 1).ToString();
        nameLabel.text = data.playerFullName;
        ratingLabel.text = data.playerRating.ToString();
    }

    public void CheckState()
    {
        bool me = !string.IsNullOrEmpty(data.playerUid) && data.playerUid == Session.IntegrationService.GetClientUid();
        if (background != null)
        {
            background.SetState(me ? WidgetState.Active : WidgetState.Normal, true);
        }
    }
}
