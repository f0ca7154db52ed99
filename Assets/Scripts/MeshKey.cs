/*
 * Builds a value key that describes how a sprite mesh should look: sprite name, type, fill, color,
 * size, pivot, fill direction and inversion. The constructor quantizes the fill amount and the
 * color channels to integers, so inputs that differ only slightly produce equal keys. Equals and
 * GetHashCode then compare and hash exactly those stored fields.
 */
using System;
using UnityEngine;

internal class MeshKey
{
    /// <summary>
    /// Fill amount is stored in steps of 1/200, so 0.503 becomes RoundToInt(100.6) = 101.
    /// </summary>
    private const int FillSteps = 200;

    /// <summary>
    /// Each channel is stored in steps of 1/5, so channels in 0..1 map to 0..5. For example r =
    /// 0.45 gives RoundToInt(2.25) = 2, and so does r = 0.38 (1.9 rounds to 2).
    /// </summary>
    private const int ColorSteps = 5;

    private string saveSpriteName;

    private UISprite.Type spriteType;

    private int saveFillAmount;

    private int r;

    private int g;

    private int b;

    private int a;

    private int width;

    private int height;

    private UIWidget.Pivot pivot;

    private UISprite.FillDirection fillDirection;

    private bool invert;

    public MeshKey(string saveSpriteName, UISprite.Type spriteType, float saveFillAmount, Color color, int width, int height, UIWidget.Pivot pivot, UISprite.FillDirection fillDirection, bool invert)
    {
        this.saveSpriteName = saveSpriteName;
        this.spriteType = spriteType;
        this.saveFillAmount = Mathf.RoundToInt(saveFillAmount * FillSteps);
        this.r = Mathf.RoundToInt(color.r * ColorSteps);
        this.g = Mathf.RoundToInt(color.g * ColorSteps);
        this.b = Mathf.RoundToInt(color.b * ColorSteps);
        this.a = Mathf.RoundToInt(color.a * ColorSteps);
        this.width = width;
        this.height = height;
        this.pivot = pivot;
        this.fillDirection = fillDirection;
        this.invert = invert;
    }

    /// <summary>
    /// Compares the quantized integers, not the original floats. The other key must be non-null;
    /// Equals(object) checks this before calling here.
    /// </summary>
    protected bool Equals(MeshKey other)
    {
        return string.Equals(this.saveSpriteName, other.saveSpriteName) && object.Equals(this.spriteType, other.spriteType) && this.saveFillAmount == other.saveFillAmount && this.r == other.r && this.g == other.g && this.b == other.b && this.a == other.a && this.width == other.width && this.height == other.height && object.Equals(this.pivot, other.pivot) && object.Equals(this.fillDirection, other.fillDirection) && object.Equals(this.invert, other.invert);
    }

    public override bool Equals(object obj)
    {
        // Null is never equal and the same reference always is. Otherwise the runtime types must
        // match exactly, so an instance of a subclass never equals a plain MeshKey.
        return !object.ReferenceEquals(null, obj) && (object.ReferenceEquals(this, obj) || !(obj.GetType() != base.GetType()) && this.Equals((MeshKey)obj));
    }

    /// <summary>
    /// Mixes every compared field with multiply-by-397 then XOR, and integer overflow wraps by
    /// default. A null name contributes 0, which matches string.Equals treating two null names as
    /// equal.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = (this.saveSpriteName != null) ? this.saveSpriteName.GetHashCode() : 0;
        hash = (hash * 397 ^ this.spriteType.GetHashCode());
        hash = (hash * 397 ^ this.saveFillAmount);
        hash = (hash * 397 ^ this.r);
        hash = (hash * 397 ^ this.g);
        hash = (hash * 397 ^ this.b);
        hash = (hash * 397 ^ this.a);
        hash = (hash * 397 ^ this.width);
        hash = (hash * 397 ^ this.height);
        hash = (hash * 397 ^ this.pivot.GetHashCode());
        hash = (hash * 397 ^ this.fillDirection.GetHashCode());
        return hash * 397 ^ this.invert.GetHashCode();
    }

    /// <summary>
    /// Prints the quantized values, so "R: 3" means a channel near 0.6, not 3.
    /// </summary>
    public override string ToString()
    {
        return string.Format("SaveSpriteName: {0}, SpriteType: {1}, SaveFillAmount: {2}, R: {3}, G: {4}, B: {5}, A: {6}, Width: {7}, Height: {8}, Pivot: {9}, FillDirection: {10}, Invert: {11}", new object[]
        {
            this.saveSpriteName,
            this.spriteType,
            this.saveFillAmount,
            this.r,
            this.g,
            this.b,
            this.a,
            this.width,
            this.height,
            this.pivot,
            this.fillDirection,
            this.invert
        });
    }
}
