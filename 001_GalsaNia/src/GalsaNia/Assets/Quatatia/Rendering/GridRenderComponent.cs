/*
 * Draws the park's cell grid as one flat rectangle whose size and position follow the park data,
 * and shows or hides it on request. Start subscribes to show, hide, park-initialized and
 * park-resized messages on the shared message bus, sets up an empty mesh on the "Grid" sorting
 * layer and starts the object hidden. The park messages copy the cell size and offset into public
 * fields, and Update turns those fields into the quad every frame while the object is active.
 */
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.GridOverlay;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.ValueObjects;
using UnityEngine;

namespace Galsania.Assets.Quatatia.Rendering
{
	[RequireComponent (typeof(MeshRenderer), typeof(MeshFilter))]
	public class GridRenderComponent : MonoBehaviour
	{
		private float UScale = (float)(0.5 * Math.Sqrt (2) * 45 / 256);
		private float VScale = (float)(0.5 * Math.Sqrt (2) * Math.Cos (Math.PI / 3.0) * 45 / 256);
		
		private MeshFilter _meshFilter;
		
		private int _oldX, _oldY;
		
		public int Height;
		public int Width;
				
		public int OffsetX;
		public int OffsetY;
		
		public Material Material;
		
		protected MeshRenderer _meshRenderer;
		
		
		
		private void ShowGrid(ShowGridMessage message)
		{
			// Activating the object lets Update run again, and Update is what rebuilds the quad.
			gameObject.SetActive (true);
		}
		
		private void HideGrid(HideGridMessage message)
		{
			gameObject.SetActive (false);
		}
		
		private void OnParkInitialized(ParkMessage message)
		{
			ResizeGrid ();
		}
		
		private void OnParkResized(ParkResizeMessage message)
		{
			ResizeGrid ();
		}
		
		
		/// <summary>
		/// Only copies the park's cell size and origin into the fields; the mesh changes on the
		/// next Update, not here.
		/// </summary>
		private void ResizeGrid()
		{
			IInstanceManager iManager = ServiceLocator.Instance.GetService<IInstanceManager>();
			VOPark parkData = iManager.Own.ParkManager.ParkData;
			Width = parkData.cell_width;
			Height = parkData.cell_height;
			OffsetX = parkData.cell_x;
			OffsetY = parkData.cell_y;
		}
		
		/// <summary>
		/// Rebuilds the whole mesh on every frame, with no check for changes, as long as a material
		/// is assigned.
		/// </summary>
		public void Update()
		{
			if (Material == null) {
				return;
			}
			
			_oldX = OffsetX;
			_oldY = OffsetY;
			
			// The quad grows along +x by Width and along -z by Height. For example, Width 3 and
			// Height 2 give corners (0,0,0), (3,0,0), (3,0,-2) and (0,0,-2).
			_meshFilter.mesh.vertices = new Vector3[] { 
													  new Vector3 (0, 0, 0), 
													  new Vector3 (Width, 0, 0), 
													  new Vector3 (Width, 0, -Height), 
													  new Vector3 (0, 0, -Height) 
												  };
			
			// Two triangles split the quad along the diagonal from vertex 0 to vertex 2.
			_meshFilter.mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
			
			// UVs run one unit per cell, so the far corner of a 3 by 2 grid gets (3,2).
			Vector2[] UVs = new Vector2[] {
				new Vector2 (0, 0),
                new Vector2 (Width, 0),
				new Vector2 (Width, Height),
				new Vector2 (0, Height)
			};
			
			_meshFilter.mesh.uv2 = UVs;
			
			_meshFilter.mesh.uv = UVs;
			
			// The offset is applied with +z here, while the vertices extend toward -z.
			transform.localPosition = new Vector3 (OffsetX, 0, OffsetY);
			
			// Bounds must follow the new vertices, or the renderer may cull the grid using stale
			// extents.
			_meshFilter.mesh.RecalculateBounds();
		}
		
		public void Start ()
		{
			IMessageBus messageBus = ServiceLocator.Instance.GetService<IMessageBus> ();
			messageBus.Subscribe<ShowGridMessage> (ShowGrid);
			messageBus.Subscribe<HideGridMessage> (HideGrid);
			
			messageBus.Subscribe<ParkMessage> (OnParkInitialized);
			messageBus.Subscribe<ParkResizeMessage> (OnParkResized);
			
			_meshFilter = GetComponent<MeshFilter> ();
			_meshFilter.mesh = new Mesh ();
			_meshRenderer = GetComponent<MeshRenderer> ();
			_meshRenderer.material = Material;
			GetComponent<Renderer>().sortingLayerName = "Grid";
			
			// The grid starts hidden until a ShowGridMessage arrives.
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Repeats Start's mesh and renderer setup without subscribing or hiding, then builds the
		/// quad once; nothing is drawn if Material is unset.
		/// </summary>
		[ExecuteInEditMode]
		public void SetMesh()
		{
			_meshFilter = GetComponent<MeshFilter> ();
			_meshFilter.mesh = new Mesh ();
			_meshRenderer = GetComponent<MeshRenderer> ();
			_meshRenderer.material = Material;
			GetComponent<Renderer>().sortingLayerName = "Grid";
			
			Update();
		}
	}
}
