// Stand-in for the Unity engine (UnityEngine): renderers (hold their values, draw nothing)
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
	public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
	public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

	public class Renderer : Component
	{
		Material[] materials_ = new Material[1];
		MaterialPropertyBlock block;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Only checks enabled and active state; Unity's isVisible means some camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int sortingOrder { get; set; }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public bool allowOcclusionWhenDynamic { get; set; } = true;
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material sharedMaterial { get => materials_.Length > 0 ? materials_[0] : null; set { if (materials_.Length == 0) materials_ = new Material[1]; materials_[0] = value; } }
		public Material material
		{
			// Gives the shared material itself; Unity's material getter makes a per-renderer copy
			// first.
			get => sharedMaterial;
			set => sharedMaterial = value;
		}
		public Material[] sharedMaterials { get => materials_; set => materials_ = value ?? new Material[0]; }
		/// <summary>
		/// Returns the shared array, not per-renderer copies as Unity does.
		/// </summary>
		public Material[] materials { get => materials_; set => materials_ = value ?? new Material[0]; }
		/// <summary>
		/// A unit box at the position; Unity derives bounds from the drawn geometry.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.one);
		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties; }
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (block != null) dest.CopyFrom(block);
		}
		public bool HasPropertyBlock() => block != null;
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
		public SpriteMaskInteraction maskInteraction { get; set; }
	}

	public sealed class MeshRenderer : Renderer { }
	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get => mesh; set => mesh = value; }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];
		public int positionCount { get => points.Length; set => System.Array.Resize(ref points, value); }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public LineTextureMode textureMode { get; set; }
		public void SetPosition(int index, Vector3 p) => points[index] = p;
		public Vector3 GetPosition(int index) => points[index];
		public void SetPositions(Vector3[] p) { points = (Vector3[])p.Clone(); }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}
}
