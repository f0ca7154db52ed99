using UnityEngine;

/// <summary>
/// Unit portraits of the versus and selection screens, from "Versus/<kind>_<size>" textures. A
/// missing kind (a random race) is replaced by a random race's unit, so the caller learns which
/// unit is shown.
/// </summary>
public static class VersusImages
{
	private static Texture2D Load(MonsterKind monsterKind, VersusImageKind imageKind)
	{
		return Resources.Load("Versus/" + monsterKind + "_" + imageKind, typeof(Texture2D)) as Texture2D;
	}

	public static void SetTexture(UITexture texture, ref MonsterKind monsterKind, VersusImageKind imageKind)
	{
		if (monsterKind == MonsterKind.None)
		{
			monsterKind = MultiplayerSetup.GetRandomRace().RaceMonster();
		}
		texture.mainTexture = Load(monsterKind, imageKind);
	}

	public static void SetTextures(UITexture left, UITexture right, ref MonsterKind leftKind, ref MonsterKind rightKind, VersusImageKind imageKind)
	{
		SetTexture(left, ref leftKind, imageKind);
		SetTexture(right, ref rightKind, imageKind);
	}

	/// <summary>
	/// The holder is hidden when the kind has no portrait.
	/// </summary>
	public static void SetSingleTexture(UITexture texture, MonsterKind monsterKind, GameObject holder, VersusImageKind imageKind)
	{
		Texture2D image = monsterKind != MonsterKind.None ? Load(monsterKind, imageKind) : null;
		texture.mainTexture = image;
		NGUITools.SetActive(holder, image != null);
	}
}
