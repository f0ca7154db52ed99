/*
 * Cheat-only button that removes the player's artifacts of the initial human player's race and
 * then creates one artifact for every non-obsolete config of that race before resyncing all item
 * slots; Awake destroys the button at once when cheats are off.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipRandomItem : MonoBehaviour
{
	public EquipmentScreen equipmentScreen;

	void Awake()
	{
		if (!GlobalSetup.Cheats)
		{
			NGUITools.DestroyImmediate(gameObject);
		}
	}

	void  OnClick()
	{
		GenerateAllArtifacts();
		ArtifactItemSlots.SyncAllArtifacts();
	}
	

	public static void GenerateAllArtifacts()
	{
		List<Artifact> artifactList = Session.sessionPlayer.GetArtifactList();
		foreach (Artifact art in artifactList)
		{
			if (art.Config.Race == Session.CurrentCampaignConfig.InitialHumanPlayer.Race)
				Session.sessionPlayer.DestroyArtifact(art);
		}
		
		foreach (var pair in ArtifactsSetup.Artifacts)
		{
			ArtifactsConfig artifactConfig = pair.Value;
			// Artifacts of other races are neither removed nor added.
			if (artifactConfig.Race != Session.CurrentCampaignConfig.InitialHumanPlayer.Race || artifactConfig.Obsolete)
			{
				continue;
			}
			
			Artifact artifact = Session.sessionPlayer.CreateArtifact(pair.Key, 1);
			
			Session.sessionPlayer.CollectArtifactRaw(artifact, true);
		}
	}
}
