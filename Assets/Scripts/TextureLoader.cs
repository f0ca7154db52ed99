/*
 * Fills a UITexture on Awake from encoded image bytes. The main texture comes from NativeTexture
 * and the material's _AlphaTex from AlphaTexture, each only when it is unset and its asset is
 * given. LoadImage resizes the texture to the image, so Width and Height are only starting sizes.
 */
using UnityEngine;

public class TextureLoader : MonoBehaviour {
    public int Width;
    public int Height;
    public TextAsset NativeTexture;
    public TextAsset AlphaTexture;

    private void Awake()
    {
        UITexture component = base.GetComponent<UITexture>();
        if ((component.mainTexture == null) && (NativeTexture != null))
        {
            Texture2D texture2d = new Texture2D(Width, Height);
            texture2d.LoadImage(NativeTexture.bytes);
            component.mainTexture = texture2d;
        }
        if ((component.material.GetTexture("_AlphaTex") == null) && (AlphaTexture != null))
        {
            Texture2D alphaTexture2d = new Texture2D(Width, Height);
            alphaTexture2d.LoadImage(AlphaTexture.bytes);
            component.material.SetTexture("_AlphaTex", alphaTexture2d);
        }
    }
}
