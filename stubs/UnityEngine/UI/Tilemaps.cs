// Stand-in for the Unity engine (UnityEngine.Tilemaps): Grid, Tilemap keyed by cell (cells one unit square), tiles and their data, holding values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GridLayout : Behaviour
	{
		// Cells are one unit square, counted from this object's position.
		public Vector3Int WorldToCell(Vector3 worldPosition)
		{
			Vector3 p = worldPosition - transform.position;
			return new Vector3Int(Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y), Mathf.FloorToInt(p.z));
		}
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

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Color color { get => m_Color; set => m_Color = value; }
		public Matrix4x4 transform { get => m_Transform; set => m_Transform = value; }
		public TileFlags flags { get => m_Flags; set => m_Flags = value; }
		public ColliderType colliderType { get => m_ColliderType; set => m_ColliderType = value; }

		public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
		{
			tileData.sprite = m_Sprite;
			tileData.color = m_Color;
			tileData.transform = m_Transform;
			tileData.flags = m_Flags;
			tileData.colliderType = m_ColliderType;
		}
	}

	public class ITilemap
	{
		internal Tilemap m_Tilemap;
		internal ITilemap(Tilemap tilemap) { m_Tilemap = tilemap; }

		public TileBase GetTile(Vector3Int position) => m_Tilemap.GetTile(position);
		public T GetTile<T>(Vector3Int position) where T : TileBase => m_Tilemap.GetTile<T>(position);
		public void RefreshTile(Vector3Int position) => m_Tilemap.RefreshTile(position);
	}

	public sealed class Tilemap : GridLayout
	{
		private class Cell
		{
			public TileBase tile;
			public TileData data;
			public TileFlags flags;
			public Matrix4x4 transform = Matrix4x4.identity;
		}

		private readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();
		private ITilemap m_ITilemap;

		/// <summary>
		/// Only stored in this code, unlike Unity, where the tilemap's colour tints every tile it
		/// draws.
		/// </summary>
		public Color color = Color.white;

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
			// TileData has no game object here and none is ever made, so StartUp always gets null;
			// in Unity it gets null only when the tile's data names no game object.
			tile.StartUp(position, Wrapper, null);
			Refresh(position, cell);
		}

		// Unity asks the tile for its data (sprite, color, flags) when it is set or refreshed.
		private void Refresh(Vector3Int position, Cell cell)
		{
			TileData data = new TileData { color = Color.white, transform = Matrix4x4.identity };
			cell.tile.GetTileData(position, Wrapper, ref data);
			cell.data = data;
			cell.flags = data.flags;
			cell.transform = data.transform;
		}

		public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.tile : null;
		public T GetTile<T>(Vector3Int position) where T : TileBase => GetTile(position) as T;
		public bool HasTile(Vector3Int position) => cells.ContainsKey(position);
		public Sprite GetSprite(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.data.sprite : null;

		public void ClearAllTiles() => cells.Clear();

		public void RefreshTile(Vector3Int position)
		{
			if (cells.TryGetValue(position, out Cell cell))
				Refresh(position, cell);
		}

		public Matrix4x4 GetTransformMatrix(Vector3Int position) => cells.TryGetValue(position, out Cell cell) ? cell.transform : Matrix4x4.identity;

		// As Unity: a tile whose flags lock its transform keeps it.
		public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform)
		{
			if (cells.TryGetValue(position, out Cell cell) && (cell.flags & TileFlags.LockTransform) == 0)
				cell.transform = transform;
		}
	}

	public class TilemapRenderer : Renderer
	{
	}
}
