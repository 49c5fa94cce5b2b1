// Stand-in for the Unity engine (UnityEngine): assets (Texture, Texture2D, Sprite, Material, Shader, Mesh, Font) holding values only
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum SpriteMeshType { FullRect = 0, Tight = 1 }
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); var p = new Color[16]; for (int i = 0; i < 16; i++) p[i] = Color.white; t.SetPixels(p); return t; } }
		public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); var p = new Color[16]; for (int i = 0; i < 16; i++) p[i] = Color.black; t.SetPixels(p); return t; } }

		public Texture2D(int width, int height) { Init(width, height); }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Init(width, height); format = textureFormat; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) { Init(width, height); format = textureFormat; }
		void Init(int w, int h) { base.width = w; base.height = h; pixels = new Color[Math.Max(0, w * h)]; }

		public override int width { get => base.width; set { } }
		public override int height { get => base.height; set { } }
		public bool isReadable => true;

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			// Coordinates are always clamped here; Unity clamps or repeats them according to
			// wrapMode, so with the default Repeat, (-1, 0) gives the last pixel of the row in
			// Unity but the first pixel here.
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			pixels[y * width + x] = c;
		}
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var res = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) res[j * blockWidth + i] = GetPixel(x + i, y + j);
			return res;
		}
		public Color32[] GetPixels32() { var r = new Color32[pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = pixels[i]; return r; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		public void SetPixels32(Color32[] colors) { for (int i = 0; i < Math.Min(colors.Length, pixels.Length); i++) pixels[i] = colors[i]; }
		/// <summary>
		/// Does nothing, since GetPixel and GetPixels already read the array directly; Unity
		/// uploads the pixels to the GPU here.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int w, int h) { Init(w, h); return true; }
		public bool Reinitialize(int w, int h) { Init(w, h); return true; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		internal Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			// pivot is given normalized, kept in pixels like Unity
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border };
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) { id = ids.Count + 1; ids[name] = id; }
			return id;
		}
		/// <summary>
		/// Returns a new Shader for any name; Unity returns null when no shader of that name is
		/// found.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; name = source.name; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public int renderQueue { get; set; }
		public void SetColor(string n, Color c) => props[Shader.PropertyToID(n)] = c;
		public void SetColor(int id, Color c) => props[id] = c;
		public Color GetColor(string n) => GetColor(Shader.PropertyToID(n));
		public Color GetColor(int id) => props.TryGetValue(id, out var v) && v is Color c ? c : Color.white;
		public void SetFloat(string n, float f) => props[Shader.PropertyToID(n)] = f;
		public void SetFloat(int id, float f) => props[id] = f;
		public float GetFloat(string n) => GetFloat(Shader.PropertyToID(n));
		public float GetFloat(int id) => props.TryGetValue(id, out var v) && v is float f ? f : 0f;
		public void SetInt(string n, int i) => props[Shader.PropertyToID(n)] = (float)i;
		public void SetInt(int id, int i) => props[id] = (float)i;
		public int GetInt(int id) => (int)GetFloat(id);
		public void SetVector(string n, Vector4 v) => props[Shader.PropertyToID(n)] = v;
		public void SetVector(int id, Vector4 v) => props[id] = v;
		public void SetTexture(string n, Texture t) => props[Shader.PropertyToID(n)] = t;
		public void SetTexture(int id, Texture t) => props[id] = t;
		public Texture GetTexture(string n) => GetTexture(Shader.PropertyToID(n));
		public Texture GetTexture(int id) => props.TryGetValue(id, out var v) ? v as Texture : null;
		public bool HasProperty(string n) => props.ContainsKey(Shader.PropertyToID(n));
		public bool HasProperty(int id) => props.ContainsKey(id);
		/// <summary>
		/// Keywords are ignored, unlike Unity, which turns the shader keyword on or off.
		/// </summary>
		public void EnableKeyword(string k) { }
		public void DisableKeyword(string k) { }
	}

	public class MaterialPropertyBlock
	{
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		public void SetColor(int id, Color c) => props[id] = c;
		public void SetColor(string n, Color c) => props[Shader.PropertyToID(n)] = c;
		public Color GetColor(int id) => props.TryGetValue(id, out var v) && v is Color c ? c : Color.clear;
		public void SetFloat(int id, float f) => props[id] = f;
		public void SetFloat(string n, float f) => props[Shader.PropertyToID(n)] = f;
		public float GetFloat(int id) => props.TryGetValue(id, out var v) && v is float f ? f : 0f;
		public void SetTexture(int id, Texture t) => props[id] = t;
		public void SetVector(int id, Vector4 v) => props[id] = v;
		public void Clear() => props.Clear();
		internal void CopyFrom(MaterialPropertyBlock o) { foreach (var kv in o.props) props[kv.Key] = kv.Value; }
		public bool isEmpty => props.Count == 0;
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }
		public int vertexCount => vertices.Length;
		/// <summary>
		/// Normals are left as they were; Unity's Clear drops all vertex data.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; }
		public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
		public void SetVertices(Vector3[] v) => vertices = (Vector3[])v.Clone();
		public void Optimize() { }
		/// <summary>
		/// submesh is ignored and the single triangles array is replaced; Unity keeps a separate
		/// index list per submesh.
		/// </summary>
		public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
		public void SetTriangles(int[] t, int submesh) => triangles = t;
		/// <summary>
		/// channel is ignored and uv is always written; Unity writes the given UV channel.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> u) => uv = u.ToArray();
		/// <summary>
		/// colors and colors32 are two separate arrays here, so setting one leaves the other as it
		/// was; in Unity both are views of the same vertex colour data.
		/// </summary>
		public void SetColors(List<Color> c) => colors = c.ToArray();
		public void SetColors(List<Color32> c) => colors32 = c.ToArray();
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void MarkDynamic() { }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public int fontSize { get; set; } = 16;
		public bool dynamic => true;
		public Material material { get; set; }
	}
}
