using UnityEngine;

/// <summary>
/// Makes a sprite into a large backdrop behind its window, with a box collider that can close the
/// window when clicked. Start finds an IngamePopup on the parent, adds the collider, sizes
/// everything and, if closeOnClick is set, hooks up the click. OnEnable resizes the backdrop again
/// each time it is shown.
/// </summary>
class WindowBackgroundCloser : MonoBehaviour
{
    public bool closeOnClick;
    BoxCollider boxCollider;
    IngamePopup ingamePopup;
    float baseZ;

    private void Awake()
    {
        // The starting z is read once here, so repeated SetSize calls place the backdrop from the
        // same base instead of moving it back a little further each time.
        baseZ = this.transform.localPosition.z;
    }

    private void Start()
    {
        if (this.transform.parent != null)
        {
            ingamePopup = this.transform.parent.GetComponent<IngamePopup>();
        }
        this.boxCollider = this.gameObject.AddComponent<BoxCollider>();
        SetSize();
        if (this.closeOnClick)
        {
            UIEventListener.Get(this.gameObject).onClick = Close;
        }
    }

    private void OnEnable()
    {
        SetSize();
    }

    void SetSize()
    {
        this.transform.localScale = Vector3.one;
        // Each call places the backdrop one unit behind its starting z.
        this.transform.localPosition = new Vector3(0, 0, baseZ + 1f);
        this.transform.GetComponent<UISprite>().autoResizeBoxCollider = true;
        // The backdrop covers three screens in each direction, scaled by GuiBase.resizeKoef; for
        // example, a width of 1920 with a factor of 1 gives 5760.
        this.transform.GetComponent<UISprite>().width = (int)(Screen.width * 3f / GuiBase.resizeKoef);
        this.transform.GetComponent<UISprite>().height = (int)(Screen.height * 3f / GuiBase.resizeKoef);
        NGUITools.UpdateWidgetCollider(this.boxCollider);
    }

    void Close(GameObject go)
    {
        Close();
    }

    public void Close()
    {
        // An IngamePopup handles its own closing; without one, the parent object is destroyed
        // right away.
        if (this.ingamePopup != null)
        {
            this.ingamePopup.Close();
        }
        else
        {
            NGUITools.DestroyImmediate(this.transform.parent.gameObject);
        }
    }
}
