/*
 * An NGUI texture widget that builds its main and alpha textures from raw image bytes held in
 * TextAssets. It draws them through one material that has a separate alpha slot. Assigning a new
 * asset to MainTextureBin or AlphaTextureBin runs Compile, which decodes the bytes into Texture2D
 * objects, caches them in static dictionaries shared by all instances, and passes them to the
 * mainTexture and alphaTexture setters. Those setters detach the widget from its panel, write the
 * texture into the lazily created material, and rebuild the panel. LateUpdate moves any asset
 * still set in the public NativeTexture or AlphaTexture field into the matching property.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/CustomTexture")]
[ExecuteInEditMode]
public class CustomUITexture : UITexture {

    /// <summary>
    /// Serialized but hidden in the Inspector. The alphaTexture setter writes it, and the material
    /// getter copies it into "_AlphaTex" when it builds a new material.
    /// </summary>
    [SerializeField][HideInInspector] Texture mAlphaTexture = null;

    /// <summary>
    /// Keyed by TextAsset reference, so every widget using the same asset shares one decoded
    /// Texture2D. Nothing in this class removes entries.
    /// </summary>
    public static System.Collections.Generic.Dictionary<TextAsset, Texture2D> CompiledNativeTexture = new System.Collections.Generic.Dictionary<TextAsset, Texture2D>();
    public static System.Collections.Generic.Dictionary<TextAsset, Texture2D> CompiledAlphaTexture = new System.Collections.Generic.Dictionary<TextAsset, Texture2D>();
    public TextAsset NativeTexture;
    public TextAsset AlphaTexture;
    private TextAsset mMainTextureBin;
    private TextAsset mAlphaTextureBin;

    /// <summary>
    /// A non-null public field is handed to its property, whose setter compiles it, and then
    /// cleared, so the handoff happens once per assignment.
    /// </summary>
    void LateUpdate()
    {
        if (NativeTexture != null || AlphaTexture != null)
        {
            Debug.Log("Transpassing textures to new fields!");
        }
        if (NativeTexture != null)
        {
            MainTextureBin = NativeTexture;
            NativeTexture = null;
        }
        if (AlphaTexture != null)
        {
            AlphaTextureBin = AlphaTexture;
            AlphaTexture = null;
        }
    }

    public TextAsset MainTextureBin
    {
        get
        {
            return mMainTextureBin;
        }
        set
        {
            // Reassigning the same asset skips Compile. Compile processes both assets, so changing
            // one also re-applies the other, from the cache.
            if (mMainTextureBin != value)
            {
                mMainTextureBin = value;
                Compile();
            }
        }
    }

    public TextAsset AlphaTextureBin
    {
        get
        {
            return mAlphaTextureBin;
        }
        set
        {
            if (mAlphaTextureBin != value)
            {
                mAlphaTextureBin = value;
                Compile();
            }
        }
    }


    #region override material

    public override Material material {
        get {
            // The material is built once and reused. DontSave keeps Unity from writing the
            // generated material into the scene or assets.
            if (mMat != null)
                return mMat;

            if (mShader == null)
                mShader = Shader.Find("Unlit/Transparent Colored sep tex");

            mMat = new Material(mShader);
            mMat.hideFlags = HideFlags.DontSave;
            mMat.mainTexture = mTexture;
            mMat.SetTexture("_AlphaTex", mAlphaTexture);

            mPMA = 0;
            return mMat;
        }

        set {
            if (mMat != value) {
                MarkAsChanged();
                mMat = value;
                mPMA = -1;
                MarkAsChanged();
            }
        }
    }
    /// <summary>
    /// Unity pre-4.5 requires that you override both the set and the get functions.
    /// </summary>

    public override Texture mainTexture {
        get {
            if (mMat != null) return mMat.mainTexture;
            if (mTexture != null) return mTexture;
            return null;
        }
        set {
            RemoveFromPanel();

            // Reading material creates it if needed. mTexture is stored as well so the getter can
            // still return the texture when no material exists.
            Material mat = material;

            if (mat != null) {
                panel = null;
                mTexture = value;
                mat.mainTexture = value;
                MarkAsChanged();

                if (enabled)
                    CreatePanel();

                if (panel != null)
                    panel.Refresh();
            }
        }
    }

    public Texture alphaTexture {
        get {
            if (mMat != null) return mMat.GetTexture("_AlphaTex");
            if (mAlphaTexture != null) return mAlphaTexture;
            return null;
        }
        set {
            RemoveFromPanel();

            Material mat = material;

            if (mat != null) {
                panel = null;
                mAlphaTexture = value;
                mat.SetTexture("_AlphaTex", mAlphaTexture);

                MarkAsChanged();
                if (enabled)
                    CreatePanel();

                if (panel != null)
                    panel.Refresh();
            }
        }
    }

    #endregion


    public void Compile() {
        Debug.Log("Compile texture: " + transform.name);
        
        if (MainTextureBin != null)
        {
            if (!CompiledNativeTexture.ContainsKey(MainTextureBin))
            {
                Debug.Log(this + " " + MainTextureBin);
                // The widget's width and height only size the initial texture. LoadImage decodes
                // the PNG or JPG bytes and resizes the texture to the image's own dimensions.
                Texture2D texNativ = new Texture2D(width, height, TextureFormat.RGB565, false);
                
                texNativ.LoadImage(MainTextureBin.bytes);
                texNativ.wrapMode = TextureWrapMode.Clamp;
                texNativ.Apply();
                mainTexture = texNativ;
                CompiledNativeTexture[MainTextureBin] = texNativ;
            }
            else
            {
                mainTexture = CompiledNativeTexture[MainTextureBin];
            }
        }

        if (AlphaTextureBin != null)
        {
            if (!CompiledAlphaTexture.ContainsKey(AlphaTextureBin))
            {
                // Built the same way as the main texture, but with an alpha-only format.
                Texture2D texAlpha = new Texture2D(width, height, TextureFormat.Alpha8, false);
                texAlpha.LoadImage(AlphaTextureBin.bytes);
                texAlpha.wrapMode = TextureWrapMode.Clamp;
                texAlpha.Apply();
                alphaTexture = texAlpha;
                CompiledAlphaTexture[AlphaTextureBin] = texAlpha;
            }
            else
            {
                alphaTexture = CompiledAlphaTexture[AlphaTextureBin];
            }
        }

    }    
}
