using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws each listed material once on a tiny, distant quad so its shader is used before real
/// content needs it.
/// </summary>
public class ShaderPrecompiler : MonoBehaviour
{
    public List<Material> materials;

    List<GameObject> objects = new List<GameObject>();

    private void Awake()
    {
        foreach (Material material in materials)
        {
            GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Quad);
            obj.name = string.Format("ShaderPrecompiler{0}", material.shader);
            // The tiny scale and far position keep the quads from being visibly drawn in the
            // scene.
            obj.transform.localScale = 0.00001f * Vector3.one;
            obj.transform.position = Vector3.one * 100000;
            obj.renderer.sharedMaterial = material;
            objects.Add(obj);
        }
        StartCoroutine(DestroyAfterOneFrame());
    }

    private IEnumerator DestroyAfterOneFrame()
    {
        // Waits one frame so each quad renders once. The quads are then deactivated and kept, not
        // destroyed.
        yield return null;
        foreach (GameObject o in objects)
        {
            o.SetActive(false);
        }
        objects.Clear();
    }
}
