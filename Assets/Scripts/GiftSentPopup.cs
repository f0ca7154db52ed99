/*
 * Popup with no behaviour beyond what IngamePopup gives it.
 */
using UnityEngine;

public class GiftSentPopup : IngamePopup {

}
