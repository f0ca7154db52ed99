/*
 * Draws every listed material once when the scene starts. Awake puts each material on a tiny quad
 * placed far from the origin, then a coroutine deactivates all of the quads after one frame and
 * empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaderPrecompiler : MonoBehaviour
{
    public List<Material> materials;

    List<GameObject> objects = new List<GameObject>();

    private void Awake()
    {
        foreach (Material material in materials)
        {
            GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
            quad.name = string.Format("ShaderPrecompiler{0}", material.shader);
            quad.transform.localScale = 0.00001f * Vector3.one;
            quad.transform.position = Vector3.one * 100000;
            quad.renderer.sharedMaterial = material;
            objects.Add(quad);
        }
        StartCoroutine(DestroyAfterOneFrame());
    }

    private IEnumerator DestroyAfterOneFrame()
    {
        // Resumes on the next frame, so each quad exists for exactly one rendered frame before it
        // is hidden.
        yield return null;
        foreach (GameObject quad in objects)
        {
            quad.SetActive(false);
        }
        objects.Clear();
    }
}
