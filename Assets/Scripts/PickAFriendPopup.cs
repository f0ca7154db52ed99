/*
 * Adds nothing to IngamePopup; any behaviour lives in the base class.
 */
using UnityEngine;

public class PickAFriendPopup : IngamePopup
{
}
