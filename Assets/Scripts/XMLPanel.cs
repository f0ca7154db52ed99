/*
 * Fades a group of child sprites and labels together and places the group in depth. The alpha
 * setter clamps the value and, when it changes, hands it to each XmlSprite and XmlLabel under this
 * object. The panel's own depth becomes negative local Z, as in XmlLabel. SetData reapplies the
 * stored alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class XmlPanel : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    protected int mDepth;

    public List<XmlSprite> _xmlSprites = new List<XmlSprite>();

    public List<XmlLabel> _xmlLabels = new List<XmlLabel>();

    [SerializeField]
    public float mAlpha = 1f;

    /// <summary>
    /// While this is false, each read of the child lists rescans the hierarchy and the alpha setter
    /// applies even an unchanged value.
    /// </summary>
    public bool processed;

    public int depth
    {
        get
        {
            return this.mDepth;
        }
        set
        {
            if (this.mDepth != value)
            {
                this.mDepth = value;
                Debug.Log("Setting depth->Z");
                // For example, depth 2 places the panel at z = -2, so higher depths sit nearer a
                // camera looking along +Z.
                base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y, -(float)this.mDepth);
            }
        }
    }

    public List<XmlSprite> xmlSprites
    {
        get
        {
            // The child component lists are rebuilt whenever processed is false or the list is
            // empty, which picks up children added later.
            if (this._xmlSprites == null || this._xmlSprites.Count == 0 || !this.processed)
            {
                this._xmlSprites.Clear();
                foreach (XmlSprite xmlSprite in base.gameObject.GetComponentsInChildren<XmlSprite>())
                {
                    this._xmlSprites.Add(xmlSprite);
                }
            }
            return this._xmlSprites;
        }
    }

    public List<XmlLabel> xmlLabels
    {
        get
        {
            if (this._xmlLabels == null || this._xmlLabels.Count == 0 || !this.processed)
            {
                this._xmlLabels.Clear();
                foreach (XmlLabel xmlLabel in base.gameObject.GetComponentsInChildren<XmlLabel>())
                {
                    this._xmlLabels.Add(xmlLabel);
                }
            }
            return this._xmlLabels;
        }
    }

    public float alpha
    {
        get
        {
            return this.mAlpha;
        }
        set
        {
            // Alpha is clamped to the range 0 to 1. A change smaller than 0.0001 is ignored unless
            // processed is false.
            float clamped = Mathf.Clamp01(value);
            if (Math.Abs(this.mAlpha - clamped) > 0.0001f || !this.processed)
            {
                this.mAlpha = clamped;
                foreach (XmlSprite xmlSprite in this.xmlSprites)
                {
                    // Each child gets the same clamped alpha; for a label, this goes through its
                    // colour setter and rebuilds its mesh text.
                    xmlSprite.alpha = clamped;
                }
                foreach (XmlLabel xmlLabel in this.xmlLabels)
                {
                    xmlLabel.alpha = clamped;
                }
            }
        }
    }

    private void SetData()
    {
        // The stored value is unchanged, so this reaches the children only while processed is
        // false.
        this.alpha = this.mAlpha;
    }
}
