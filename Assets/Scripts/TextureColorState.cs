/*
 * Pairs a widget state with its texture and tint, which defaults to white.
 */
using System;
using UnityEngine;

[Serializable]
public class TextureColorState
{
    public Texture2D texture;
    public WidgetState state;
    public Color color = Color.white;
}
