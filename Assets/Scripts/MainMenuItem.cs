/*
 * Turns a 3D menu item red while the mouse is over it and restores the saved color on exit. It
 * plays hover and click sounds.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour
{
	Color original_color;
	public AudioClip hoverSound;
	public AudioClip clickSound;
	
	void OnMouseEnter()
	{
		original_color = renderer.material.color;
		renderer.material.color = Color.red;
		SdUtils.PlaySound(hoverSound);
	}
	
	void OnMouseExit()
	{
		renderer.material.color = original_color;
	}
	
	void OnMouseDown()
	{
		SdUtils.PlaySound(clickSound);
	}
}
