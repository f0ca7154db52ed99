/*
 * Declares an in-game menu type that adds nothing to IngameMenu.
 */
using UnityEngine;

public class UnlockScreenMenu : IngameMenu {
}
