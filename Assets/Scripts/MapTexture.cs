using System;
using UnityEngine;

/// <summary>
/// The picture of one multiplayer or skirmish map (by scene name) for MapSelector.
/// </summary>
[Serializable]
public class MapTexture
{
	public string mapName;
	public Texture2D texture;
}
