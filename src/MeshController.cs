/*
 * Stretches a four-vertex mesh vertically by a ratio and moves its UVs to match, so the texture is
 * cropped rather than squeezed. Start measures the mesh and then applies ratio 1.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
public class MeshController : MonoBehaviour
{
	float MeshUVWidth;
	public float ratio = 1;
	Vector2 MeshWidth = Vector2.zero;
	
	void Start ()
	{
		MeshUVWidth = GetUVWidth (transform);
		MeshWidth = GetMeshWidth (transform);
		SetToRatio (1);	
	}
	
	void Update ()
	{
	
	}
	
	public void SetToRatio (float ratio)
	{
		// Reading mesh gives this object its own mesh instance, so other objects sharing the asset
		// are left unchanged.
		MeshFilter mFilter = transform.GetComponent (typeof(MeshFilter)) as MeshFilter;
		Vector3[] vertices = mFilter.mesh.vertices;
		// The horizontal widths measured in Start are used as heights: with width 2 and ratio 0.5,
		// vertex 1 sits 1 unit above vertex 3.
		vertices [1].y = vertices [3].y + ratio * MeshWidth.x;
		vertices [2].y = vertices [0].y + ratio * MeshWidth.y;
		mFilter.mesh.vertices = vertices;
		mFilter.mesh.RecalculateBounds ();
		Vector2[] uvs = mFilter.mesh.uv;
		uvs [1].y = uvs [3].y + MeshUVWidth * ratio;
		uvs [2].y = uvs [0].y + MeshUVWidth * ratio;
		mFilter.mesh.uv = uvs;
	}
	
	public static Vector2 GetMeshWidth (Transform bar)
	{
		MeshFilter mFilter = bar.GetComponent (typeof(MeshFilter)) as MeshFilter;
		Vector3[] vertices = mFilter.mesh.vertices;
		Vector2 width = Vector2.zero;
		width.x = vertices [1].x - vertices [3].x;
		width.y = vertices [2].x - vertices [0].x;
		return width;
	}
	
	public static float GetUVWidth (Transform bar)
	{
		MeshFilter mFilter = bar.GetComponent (typeof(MeshFilter)) as MeshFilter;
		return mFilter.mesh.uv [1].x - mFilter.mesh.uv [3].x;
	}
}
