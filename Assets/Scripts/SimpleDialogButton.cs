/*
 * Holds a DialogButton value set on the component.
 */
using UnityEngine;


public class SimpleDialogButton : MonoBehaviour {
	public DialogButton CurrentDialogButton;
}
