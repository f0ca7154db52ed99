/*
 * Declares a popup type that adds no behavior to IngamePopup.
 */
using UnityEngine;

public class WaitingForSharePopup : IngamePopup {

}
