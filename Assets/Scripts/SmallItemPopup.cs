/*
 * Shows one item: SetItem assigns the sprite name and label text.
 */
using UnityEngine;

public class SmallItemPopup : IngamePopup
{
    public UILabel PopupName;

    public UISprite PopupItem;

    public void SetItem(string spriteName, string text)
    {
        PopupItem.spriteName = spriteName;
        PopupName.text = text;
    }
}
