/*
 * Draws a textured background triangle whose UVs follow a skewed grid projection. Start creates a
 * fresh mesh and assigns the material and the sorting layer. Update rebuilds the single triangle
 * and its UVs only when Length, an offset or AutoAdjust has changed since the last build, and
 * moves the object to the offset.
 */
namespace Galsania.Assets.Quatatia.Rendering
{
    using System;
    using UnityEngine;

    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    public class BackgroundRenderComponent : MonoBehaviour
    {
        private static readonly float UScale = (float)(0.5 * Math.Sqrt(2) * 45 / 256);
        /// <summary>
        /// VScale is UScale times cos 60°, which is exactly half of it.
        /// </summary>
        private static readonly float VScale = (float)(0.5 * Math.Sqrt(2) * Math.Cos(60.0 / 180.0 * Math.PI) * 45 / 256);

        public int Length;
        public int OffsetX;
        public int OffsetY;
        public bool AutoAdjust;
        public Material Material;

        protected MeshRenderer _meshRenderer;

        private MeshFilter _meshFilter;


        private int _oldLength;
        private int _oldX;
        private int _oldY;
        private bool _autoadjust;

        public void Update()
        {
            if (Material == null)
            {
                return;
            }

            // The cached values start at 0, so while Length, the offsets and AutoAdjust are all at
            // their defaults, Update builds nothing.
            if (_oldLength == Length && _autoadjust == AutoAdjust && _oldX == OffsetX && _oldY == OffsetY)
            {
                return;
            }
            _oldLength = Length;

            _autoadjust = AutoAdjust;

            if (AutoAdjust)
            {
                // Integer division: a Length of 7 gives OffsetX 3 and OffsetY -3 - 1 = -4.
                OffsetX = Length / 2;
                OffsetY = -Length / 2 - 1;
            }

            // Cached after AutoAdjust so the derived offsets do not count as a change on the next
            // frame.
            _oldX = OffsetX;
            _oldY = OffsetY;


            // One right triangle in the XZ plane; grid Y runs along negative Z, matching the
            // localPosition set below.
            _meshFilter.mesh.vertices = new Vector3[] {
                new Vector3(0, 0, 0),
                new Vector3(Length, 0, 0),
                new Vector3(Length, 0, -Length),
            };
            _meshFilter.mesh.triangles = new int[] { 0, 1, 2 };

            var mesh = _meshFilter.mesh;
            var uvs = new Vector2[] {
                GetUV(OffsetX, OffsetY),
                GetUV(OffsetX + Length, OffsetY),
                GetUV(OffsetX + Length, OffsetY + Length),
            };
            _meshFilter.mesh.uv2 = uvs;
            mesh.uv = uvs;

            this.transform.localPosition = new Vector3(OffsetX, 0, -OffsetY);

            this._meshFilter.mesh.RecalculateBounds();
        }

        private Vector2 GetUV(int x, int y)
        {
            // u grows with x + y and v falls with x - y: for x = y, v is 1, and for x = 4, y = 0,
            // v is 1 - 4·VScale.
            return new Vector2(UScale * x + UScale * y, 1 - (VScale * x - VScale * y));
        }

        public void Start()
        {
            this._meshFilter = GetComponent<MeshFilter>();
            // Each call assigns a new empty Mesh, including calls made through SetMesh.
            this._meshFilter.mesh = new Mesh();

            this._meshRenderer = GetComponent<MeshRenderer>();
            this._meshRenderer.material = Material;

            this.GetComponent<Renderer>().sortingLayerName = "Underground";
        }

        [ExecuteInEditMode]
        public void SetMesh()
        {
            Start();
            Update();
        }
    }
}
