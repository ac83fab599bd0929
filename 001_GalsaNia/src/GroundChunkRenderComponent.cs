/*
 * Draws one rectangular patch of ground and maps it into a shared texture through a skewed
 * projection, so neighbouring chunks line up. Start creates the mesh on the "Ground" sorting
 * layer. Update rebuilds the quad only when its size or offset changes.
 */
using System;
using UnityEngine;

[RequireComponent (typeof(MeshRenderer), typeof(MeshFilter))]
[Obsolete("Use GroundRenderComponent instead")]
public class GroundChunkRenderComponent : MonoBehaviour
{
	private static readonly float UScale = (float)(0.5 * Math.Sqrt (2) * 45 / 256);
	private static readonly float VScale = (float)(0.5 * Math.Sqrt (2) * Math.Cos (Math.PI / 3.0) * 45 / 256);

	private MeshFilter _meshFilter;

	private int _oldWidth, _oldHeight, _oldX, _oldY;

	public int Width;
	public int Height;
			
	public int OffsetX;
	public int OffsetY;

	public Material Material;

	private MeshRenderer _meshRenderer;
    
	public void Update ()
	{
		if (Material == null) {
			return;
		}
		
		// The cached values start at zero, so a chunk whose four fields are all zero is not built
		// until one of them changes.
		if (_oldWidth == Width && _oldHeight == Height && _oldX == OffsetX && _oldY == OffsetY) {
			return;
		}
		
		_oldHeight = Height;
		_oldWidth = Width;
		_oldX = OffsetX;
		_oldY = OffsetY;
		
		_meshFilter.mesh.vertices = new Vector3[] { 
			new Vector3 (0, 0, 0), 
			new Vector3 (Width, 0, 0), 
			new Vector3 (Width, 0, -Height), 
			new Vector3 (0, 0, -Height) 
		};
		
		_meshFilter.mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
		
		Vector2[] UVs = new Vector2[] {
			GetUV (OffsetX, OffsetY),
            GetUV (OffsetX + Width, OffsetY),
			GetUV (OffsetX + Width, OffsetY + Height),
			GetUV (OffsetX, OffsetY + Height)
		};
		
		_meshFilter.mesh.uv2 = UVs;
		
		_meshFilter.mesh.uv = UVs;
		
		// The position uses -OffsetY, so rows advance toward -z, the same way the vertices extend.
		transform.localPosition = new Vector3 (OffsetX, 0, -OffsetY);
	}

	/// <summary>
	/// Uses grid, not local, coordinates: u = UScale·(x+y) and v = 1 − VScale·(x−y). For example,
	/// (0,0) maps to (0,1) and (1,1) maps to (2·UScale, 1).
	/// </summary>
	private Vector2 GetUV (int x, int y)
	{
		return new Vector2 (UScale * x + UScale * y, 1 - (VScale * x - VScale * y));
	}

	public void Start()
	{
		_meshFilter = GetComponent<MeshFilter>();
		_meshFilter.mesh = new Mesh();
		_meshRenderer = GetComponent<MeshRenderer>();
		_meshRenderer.material = Material;
		GetComponent<Renderer>().sortingLayerName = "Ground";
	}
}
