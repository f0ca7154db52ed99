/*
 * A speech bubble drawn as a world-space mesh over a speaking monster. Awake copies the mesh's
 * arrays once. UpdateMesh moves groups of vertices to the half-size Size with a border of b, and
 * moves vertex 14 to SayerDelta, the offset from the cloud to the speaker. Configure sizes the
 * cloud from its label and registers it with the background camera. ManualUpdate then keeps the
 * cloud on screen above the speaker, with its pointer aimed at them.
 */
using UnityEngine;
public class DialogCloud : Script
{
    private MeshFilter meshFilter;
    private Vector3[] Vertextes;
    private Vector2[] TexCoords;
    private int[] Triangles;

    /// <summary>
    /// These are half-extents: vertices span from -Size to +Size, and the collider is set to twice
    /// this.
    /// </summary>
    private Vector2 Size = new Vector2(2, 1);
    private Vector2 SayerDelta = new Vector2(0.6f, 0.6f);
    private const float b = 0.2f;
    private Monster speaker;

    public UILabel uilabel;

    const int GUI_BUTTON_WIDTH = 100;

    const float Scale = 0.006f;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();

        // Reading meshFilter.mesh gives this object its own mesh instance. The arrays are cloned
        // so edits stay local until UpdateMesh writes them back.
        Vertextes = (Vector3[])meshFilter.mesh.vertices.Clone();
        TexCoords = (Vector2[])meshFilter.mesh.uv.Clone();
        Triangles = (int[])meshFilter.mesh.triangles.Clone();
    }

    public void SetSize(Vector2 size)
    {
        // Changes no larger than 0.0001 on both axes leave the mesh alone. A call with the
        // starting value (2, 1) therefore does not rebuild it.
        if (Mathf.Abs(Size.x - size.x) > 0.0001f
            || Mathf.Abs(Size.y - size.y) > 0.0001f)
        {
            Size = size;
    
            UpdateMesh();
        }       
    }

    public void SetDelta(Vector2 delta)
    {
        if (Mathf.Abs(SayerDelta.x - delta.x) > 0.0001f
            || Mathf.Abs(SayerDelta.y - delta.y) > 0.0001f)
        {
            SayerDelta = delta;
            UpdateMesh();
        }          
    }

    private void UpdateMesh()
    {
        // Each call puts one column of vertices at an x position: the outer edges at ±Size.x, and
        // the inner border b units inside them. The SetY calls do the same for rows.
        SetX(-Size.x, new[] { 0, 7, 8, 9 });
        SetX(-Size.x + b, new[] { 2, 1, 5, 22 });
        SetX(Size.x - b, new[] { 16, 13, 12, 21 });
        SetX(Size.x, new[] { 17, 18, 19, 20 });

        SetY(-Size.y, new[] { 0, 2, 4, 10, 11, 15, 16, 17 });
        SetY(-Size.y + b, new[] { 7, 1, 3, 6, 13, 18 });
        SetY(Size.y - b, new[] { 8, 5, 12, 19 });
        SetY(Size.y, new[] { 9, 22, 21, 20 });

        SetY(SayerDelta.y, new[] { 14 });
        SetX(SayerDelta.x, new[] { 14 });

        Mesh mesh;
        if (meshFilter.mesh == null)
        {
            mesh = new Mesh();
            meshFilter.mesh = mesh;
        }
        else
        {
            mesh = meshFilter.mesh;
        }

        mesh.name = "DialogCloud";

        mesh.triangles = Triangles;
        mesh.uv = TexCoords;
        mesh.vertices = Vertextes;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
    }

    void SetX(float x, int[] vertexIndices)
    {
        foreach (var index in vertexIndices)
        {
            Vertextes[index].x = x;
        }
    }

    void SetY(float y, int[] vertexIndices)
    {
        foreach (var index in vertexIndices)
        {
            Vertextes[index].y = y;
        }
    }

    public void SetSpeaker(Monster monster)
    {
        speaker = monster;
        transform.position = GetCloudPosition();
    }

    Vector3 GetCloudPosition()
    {
        if (speaker == null)
        {
            Debug.Log("Speaker is DEAD!");
            return Vector3.zero;
        }
        // A speaker more than 15 units sideways from the camera lifts the cloud higher. At 25
        // units, OffsetX is 10 and the cloud rises an extra 0.5.
        float OffsetX = Mathf.Max(0, Mathf.Abs(speaker.transform.position.x - The.camera.transform.position.x) - 15);
        Vector3 position = 
            speaker.transform.position + 
            speaker.config.UnitLevelConfig.HealthBarOffset
            + new Vector3(0, 0.5f + Size.y + OffsetX / 20, 0);

        // Screen bounds are converted to game space at the cloud's depth, keeping GUI_BUTTON_WIDTH
        // pixels free on the left and right.
        Vector3 downleft = SdUtils.ScreenToGame(new Vector2(GUI_BUTTON_WIDTH, Screen.height), position.z);
        Vector3 topright = SdUtils.ScreenToGame(new Vector2(Screen.width - GUI_BUTTON_WIDTH, 0), position.z);

        // The bounds are shrunk by the half-size so the whole cloud, not just its centre, stays
        // inside them.
        float _left = downleft.x + Size.x;
        float _right = topright.x - Size.x;
        float _bottom = downleft.y - Size.y;
        float _top = topright.y + Size.y;

        position.x = Mathf.Clamp(position.x, _left, _right);
        position.y = Mathf.Clamp(position.y, _top, _bottom);
        return position;
    }

    public void ManualUpdate()
    {
        if (speaker != null)
        {
            transform.position = GetCloudPosition();

            // Converting the Vector3 to a Vector2 drops z. Setting this as the delta keeps the
            // pointer vertex on the speaker's anchor as either one moves.
            Vector2 delta = speaker.transform.position + 
                speaker.config.UnitLevelConfig.HealthBarOffset - 
                transform.position;

            SetDelta(delta);
        }
    }

    public SimpleDialog Configure(DialogConfig config)
    {
        uilabel.text = Localization.Get(config.Text);

        // Label pixels are scaled by 0.006 and padded by 0.3. A 200 by 50 label gives half-sizes
        // of 1.5 by 0.6 and a 3 by 1.2 collider.
        SetSize(new Vector2(uilabel.width, uilabel.height) * Scale + new Vector2(0.3f, 0.3f));
        SetSpeaker(config.Speaker);
        The.gameLogic.BackgroundCamera.dialogs.Add(this);
        var dialog = GetComponent<SimpleDialog>();
        dialog.ManualStart(config);

        var collider = GetComponent<BoxCollider>();
        collider.size = Size * 2;
        UIEventListener.Get(gameObject).onClick = (a) => dialog.DefaultButtonClick();
        return dialog;
    }
}
