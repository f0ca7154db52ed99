/*
 * A dropped artifact pickup that plays its animation after placement and hands its artifact to the
 * player who walks onto it.
 */
using UnityEngine;

public class ArtifactObject : AbstractDroppedResource
{
	internal Artifact Artifact;
	
	public AudioClip soundToPlay;
	
	public void ManualStart(
		Artifact artifact,
		GraphPosition graphPosition,
		int index)
	{
		base.ManualStart(graphPosition, index);
		
		Artifact = artifact;
		childAnimation.PlayQueued("ArtifactAnimation");
	}

	public override WalkResult Collect(PlayerClass walker)
	{
		// The flag stops a second collection during the 0.1 s delay before the object is
		// destroyed; either way Destroyed is returned.
		if (!collected)
		{
			collected = true;
			
			SdUtils.PlaySound(soundToPlay);
			
			walker.sessionPlayer.CollectArtifact(Artifact, ArtifactCollectType.Found);
			
			Destroy(gameObject, 0.1f);
		}
		
		return WalkResult.Destroyed;
	}
}
