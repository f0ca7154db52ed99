// The panel along the minimap: it holds the small building buttons and the switch that shows or
// hides the minimap.
using UnityEngine;

public class MinimapPanel : MonoBehaviour
{
    public void DrawMinimapSwitches()
    {
        if (GUI.Button(new Rect(Screen.width / GuiBase.resizeKoef - 90, 10, 80, 30), The.ui.MinimapEnabled ? "Hide map" : "Map"))
        {
            The.ui.MinimapEnabled = !The.ui.MinimapEnabled;
            if (The.ui.minimap == null)
                The.ui.minimap = gameObject.AddComponent<Minimap>();
            The.ui.minimap.enabled = The.ui.MinimapEnabled;
            The.ui.minimap.ResizeScreen();
        }
    }

    public void Resize()
    {
        transform.localPosition = new Vector3(0f, GuiBase.screenHeight / GuiBase.resizeKoef / 2f - 40f, 0f);
    }
}
