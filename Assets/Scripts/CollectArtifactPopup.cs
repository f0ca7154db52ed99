/*
 * Fills the popup from one artifact and how it was collected, and wires sharing through the
 * session's integration service: with auto-share on, the artifact is posted at once, and the share
 * button posts it again and closes the popup.
 */
using UnityEngine;

/// <summary>
/// Announces an artifact the player has just got (dropped, bought, a bonus), with a share button
/// where the platform can share.
/// </summary>
public class CollectArtifactPopup : IngamePopup
{
	public UILabel Header;
	public UILabel ArtifactName;
	public UISprite ArtifactIcon;
	public UILabel LevelLabel;
	public UILabel StatsLabel;
	public UIButton ShareButton;

	private Artifact artifact;

	internal void SetArtifact(Artifact item, ArtifactCollectType collectType)
	{
		artifact = item;
		// The header key is "Collect" followed by the collectType's enum name.
		Header.text = Localization.Get("Collect" + collectType);
		ArtifactName.text = Localization.Get(item.ArtifactKind.ToString());
		ArtifactIcon.spriteName = item.ArtifactKind.ToString();
		item.SetLevelLabel(LevelLabel, LevelLabel.gameObject);
		StatsLabel.text = item.GetStatsDescription(Session.sessionPlayer, 0);
		// The share button is hidden when there is no integration service or it cannot share, and
		// its click handler is only set when the button shows.
		bool share = Session.IntegrationServiceExists() && Session.IntegrationService.CanShare();
		NGUITools.SetActive(ShareButton.gameObject, share);
		if (share)
		{
			if (Session.IntegrationService.AutoShare())
			{
				Session.IntegrationService.ShareCollectArtifact(artifact, true);
			}
			// The handler reads the artifact field when clicked, so a later SetArtifact changes
			// what this button shares.
			UIEventListener.Get(ShareButton.gameObject).onClick = delegate(GameObject go)
			{
				Session.IntegrationService.ShareCollectArtifact(artifact, false);
				Close();
			};
		}
	}
}
