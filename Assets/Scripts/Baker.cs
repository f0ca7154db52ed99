using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bakes the static meshes under it into one mesh at low quality (fewer draw calls) and turns the
/// parts off; at higher quality the parts draw on their own again.
/// </summary>
public class Baker : MonoBehaviour
{
	private readonly List<MeshRenderer> bakedParts = new List<MeshRenderer>();
	private MeshFilter bakedFilter;

	/// <summary>
	/// Runs again whenever the quality changes (QualityDetection) or the panel is resized.
	/// </summary>
	public void ManualStart()
	{
		if (QualityDetection.IsAtmost(Quality.Low))
		{
			Bake();
		}
		else
		{
			Unbake();
		}
	}

	public void Bake()
	{
		Unbake();
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
		{
			MeshRenderer part = filter.GetComponent<MeshRenderer>();
			if (filter == bakedFilter || filter.sharedMesh == null || part == null || !part.enabled)
			{
				continue;
			}
			Mesh mesh = filter.sharedMesh;
			int offset = vertices.Count;
			foreach (Vector3 v in mesh.vertices)
			{
				vertices.Add(transform.InverseTransformPoint(filter.transform.TransformPoint(v)));
			}
			uv.AddRange(mesh.uv);
			foreach (int t in mesh.triangles)
			{
				triangles.Add(t + offset);
			}
			part.enabled = false;
			bakedParts.Add(part);
		}
		if (bakedParts.Count == 0)
		{
			return;
		}
		if (bakedFilter == null)
		{
			bakedFilter = gameObject.GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
			if (GetComponent<MeshRenderer>() == null)
			{
				gameObject.AddComponent<MeshRenderer>();
			}
		}
		Mesh baked = new Mesh();
		baked.vertices = vertices.ToArray();
		baked.uv = uv.Count == vertices.Count ? uv.ToArray() : new Vector2[vertices.Count];
		baked.triangles = triangles.ToArray();
		baked.RecalculateBounds();
		bakedFilter.sharedMesh = baked;
		GetComponent<MeshRenderer>().enabled = true;
	}

	private void Unbake()
	{
		foreach (MeshRenderer part in bakedParts)
		{
			if (part != null)
			{
				part.enabled = true;
			}
		}
		bakedParts.Clear();
		if (bakedFilter != null)
		{
			bakedFilter.sharedMesh = null;
			GetComponent<MeshRenderer>().enabled = false;
		}
	}
}
