/*
 * Resizes a background UISprite to its UILabel's size plus padding, once at Start and again
 * whenever SetSize is called; e.g. a 100×30 label with the default padding gives a 140×46 sprite.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class LabelSizeListener : MonoBehaviour
{
    public UISprite sprite;
    
    private UILabel buttonLabel;

    public int paddingX = 40;
    public int paddingY = 16;

    void Start()
    {
        buttonLabel = GetComponent<UILabel>();
        SetSize();
    }

    public void SetSize()
    {
        if (sprite != null && buttonLabel != null)
        {
            SetButtonSize(sprite, buttonLabel, paddingX, paddingY);
        }
    }

    public static void SetButtonSize(UISprite buttonBack, UILabel buttonLabel, int paddingX = 40, int paddingY = 16)
    {
        buttonBack.width = buttonLabel.width + paddingX;
        buttonBack.height = buttonLabel.height + paddingY;
    }
}
