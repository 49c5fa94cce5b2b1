// Stand-in for the Unity engine (UnityEngine.Tilemaps): Grid, Tilemap keyed by cell with cell size 1, tiles and their data, holding values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GridLayout : Behaviour
	{
		public Vector3 cellSize => new Vector3(1f, 1f, 0f);

		// Cells are one unit square, counted from this object's position.
		public Vector3Int WorldToCell(Vector3 worldPosition)
		{
			Vector3 p = worldPosition - transform.position;
			return new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), Mathf.FloorToInt(p.z));
		}

		public Vector3 CellToWorld(Vector3Int cellPosition) => transform.position + new Vector3(cellPosition.x, cellPosition.y, cellPosition.z);

		public Vector3 GetCellCenterWorld(Vector3Int position) => CellToWorld(position) + new Vector3(0.5f, 0.5f, 0f);
	}

	public sealed class Grid : GridLayout
	{
	}
}

namespace UnityEngine.Tilemaps
{
	[System.Flags]
	public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2, InstantiateGameObjectRuntimeOnly = 4, LockAll = LockColor | LockTransform }

	public struct TileData
	{
		public Sprite sprite;
		public Color color;
		public Matrix4x4 transform;
		public GameObject gameObject;
		public TileFlags flags;
		public Tile.ColliderType colliderType;
	}

	public abstract class TileBase : ScriptableObject
	{
		public virtual void RefreshTile(Vector3Int position, ITilemap tilemap) { tilemap.RefreshTile(position); }
		public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData) { }
		public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go) => true;
	}

	public class Tile : TileBase
	{
		public enum ColliderType { None = 0, Sprite = 1, Grid = 2 }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Matrix4x4 m_Transform = Matrix4x4.identity;
		[SerializeField] private TileFlags m_Flags = TileFlags.LockColor;
		[SerializeField] private ColliderType m_ColliderType = ColliderType.Sprite;
		[SerializeField] private GameObject m_InstancedGameObject;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Color color { get => m_Color; set => m_Color = value; }
		public Matrix4x4 transform { get => m_Transform; set => m_Transform = value; }
		public TileFlags flags { get => m_Flags; set => m_Flags = value; }
		public ColliderType colliderType { get => m_ColliderType; set => m_ColliderType = value; }
		public GameObject gameObject { get => m_InstancedGameObject; set => m_InstancedGameObject = value; }

		public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
		{
			tileData.sprite = m_Sprite;
			tileData.color = m_Color;
			tileData.transform = m_Transform;
			tileData.flags = m_Flags;
			tileData.gameObject = m_InstancedGameObject;
			tileData.colliderType = m_ColliderType;
		}
	}

	public class ITilemap
	{
		internal Tilemap m_Tilemap;
		internal ITilemap(Tilemap tilemap) { m_Tilemap = tilemap; }

		public Vector3Int origin => m_Tilemap.origin;
		public Vector3Int size => m_Tilemap.size;
		public TileBase GetTile(Vector3Int position) => m_Tilemap.GetTile(position);
		public T GetTile<T>(Vector3Int position) where T : TileBase => m_Tilemap.GetTile<T>(position);
		public void RefreshTile(Vector3Int position) => m_Tilemap.RefreshTile(position);
		public T GetComponent<T>() => m_Tilemap.GetComponent<T>();
	}

	public sealed class Tilemap : GridLayout
	{
		private class Cell
		{
			public TileBase tile;
			public TileData data;
			public TileFlags flags;
			public Color color = Color.white;
			public Matrix4x4 transform = Matrix4x4.identity;
		}

		private readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();
		private ITilemap m_ITilemap;

		public Color color = Color.white;
		public Vector3 tileAnchor = new Vector3(0.5f, 0.5f, 0f);
		public Vector3Int origin { get; set; }
		public Vector3Int size { get; set; }
		public Grid layoutGrid => GetComponentInParent<Grid>();

		private ITilemap Wrapper => m_ITilemap ?? (m_ITilemap = new ITilemap(this));

		public void SetTile(Vector3Int position, TileBase tile)
		{
			if (tile == null)
			{
				cells.Remove(position);
				return;
			}
			Cell cell = new Cell { tile = tile };
			cells[position] = cell;
			tile.StartUp(position, Wrapper, null);
			Refresh(position, cell);
		}

		public void SetTiles(Vector3Int[] positionArray, TileBase[] tileArray)
		{
			for (int i = 0; i < positionArray.Length && i < tileArray.Length; i++)
				SetTile(positionArray[i], tileArray[i]);
		}

		// Unity asks the tile for its data (sprite, color, flags) when it is set or refreshed.
		private void Refresh(Vector3Int position, Cell cell)
		{
			TileData data = new TileData { color = Color.white, transform = Matrix4x4.identity };
			cell.tile.GetTileData(position, Wrapper, ref data);
			cell.data = data;
			cell.flags = data.flags;
			cell.color = data.color;
			cell.transform = data.transform;
		}

		public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.tile : null;
		public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
		public bool HasTile(Vector3Int position) => cells.ContainsKey(position);
		public Sprite GetSprite(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.data.sprite : null;
		public int GetUsedTilesCount() { HashSet<TileBase> used = new HashSet<TileBase>(); foreach (Cell c in cells.Values) used.Add(c.tile); return used.Count; }

		public void ClearAllTiles() => cells.Clear();

		public void RefreshTile(Vector3Int position)
		{
			if (cells.TryGetValue(position, out Cell cell))
				Refresh(position, cell);
		}

		public void RefreshAllTiles()
		{
			foreach (KeyValuePair<Vector3Int, Cell> kv in new List<KeyValuePair<Vector3Int, Cell>>(cells))
				Refresh(kv.Key, kv.Value);
		}

		public TileFlags GetTileFlags(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.flags : TileFlags.None;

		public void SetTileFlags(Vector3Int position, TileFlags flags)
		{
			if (cells.TryGetValue(position, out Cell cell))
				cell.flags = flags;
		}

		public Color GetColor(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.color : Color.white;

		// As Unity: a tile whose flags lock its color keeps it.
		public void SetColor(Vector3Int position, Color color)
		{
			if (cells.TryGetValue(position, out Cell cell) && (cell.flags & TileFlags.LockColor) == 0)
				cell.color = color;
		}

		public Matrix4x4 GetTransformMatrix(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.transform : Matrix4x4.identity;

		// As Unity: a tile whose flags lock its transform keeps it.
		public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform)
		{
			if (cells.TryGetValue(position, out Cell cell) && (cell.flags & TileFlags.LockTransform) == 0)
				cell.transform = transform;
		}

		public void CompressBounds()
		{
			if (cells.Count == 0)
			{
				origin = Vector3Int.zero;
				size = Vector3Int.zero;
				return;
			}
			int minX = int.MaxValue, minY = int.MaxValue, minZ = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue, maxZ = int.MinValue;
			foreach (Vector3Int p in cells.Keys)
			{
				minX = Mathf.Min(minX, p.x); minY = Mathf.Min(minY, p.y); minZ = Mathf.Min(minZ, p.z);
				maxX = Mathf.Max(maxX, p.x); maxY = Mathf.Max(maxY, p.y); maxZ = Mathf.Max(maxZ, p.z);
			}
			origin = new Vector3Int(minX, minY, minZ);
			size = new Vector3Int(maxX - minX + 1, maxY - minY + 1, maxZ - minZ + 1);
		}
	}

	public class TilemapRenderer : Renderer
	{
		public enum Mode { Chunk = 0, Individual = 1 }
		public Mode mode = Mode.Chunk;
	}
}
