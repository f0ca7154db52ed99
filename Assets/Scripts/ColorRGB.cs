/*
 * Builds Unity Color values from 0–255 integer channels by dividing each by 255, and keeps a few
 * named colors made that way; e.g. alpha 128 becomes about 0.502, so the color is half
 * transparent.
 */
using UnityEngine;

public class ColorRGB
{
	public static Color Golden = Get(247,196,26);
	public static Color LightCyan = Get(74,229,240);
	public static Color BrownLight = Get(101,92,58);
	public static Color BrownDark = Get(37, 29, 0);
	public static Color SemiWhite = Get(255,255,255, 128);
	public static Color SemiBlack = Get(0,0,0,128);
	
	public static Color Get(int red, int green, int blue)
	{
		return new Color((float)red/255f, (float)green/255f, (float)blue/255f);
	}
	
	public static Color Get(int red, int green, int blue, int alpha)
	{
		return new Color((float)red/255f, (float)green/255f, (float)blue/255f, (float)alpha/255f);
	}
}
