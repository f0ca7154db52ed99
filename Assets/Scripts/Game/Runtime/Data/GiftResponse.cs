using System;

/// <summary>
/// A gift from a friend, as the lobby hands it out with the ping answer: who sent it, what and how
/// much.
/// </summary>
[Serializable]
public class GiftResponse
{
	public string uid;
	public string name;
	public GiftType giftType;
	public int amount;
}

namespace Assets.Scripts.Game.Runtime.Data
{
}
