// Stand-in for the Unity engine (UnityEngine): Resources (registered prefabs/assets, blank placeholder art, sound and fonts)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<(string path, Object asset)> registered = new List<(string, Object)>();
		static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<(string, Type), Object[]> sheets = new Dictionary<(string, Type), Object[]>();
		const int SheetSize = 256, Cell = 8;

		static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

		// A registered GameObject becomes an asset (a prefab): it leaves the scene (and its parent), gets no Find/Update/lifecycle,
		// and Instantiate copies it. Build it where its behaviours do not wake (under an inactive holder), then register it.
		public static void Register(string path, Object asset)
		{
			path = Norm(path);
			registered.RemoveAll(r => r.path == path && r.asset.GetType() == asset.GetType());
			registered.Add((path, asset));
			if (asset is GameObject g)
			{
				Cloner.SetAsset(g, true);
				if (g.transform.m_Parent != null) g.transform.SetParent(null, false);
			}
		}

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			path = Norm(path);
			foreach (var (p, a) in registered)
			{
				if (p != path || a.m_Destroyed) continue;
				var r = Match(a, type);
				if (r != null) return r;
			}
			// An unknown path yields a cached blank placeholder where Unity's Load returns null;
			// GameObject and Component types still give null.
			return Placeholder(path, type);
		}

		static Object Match(Object a, Type type)
		{
			if (type.IsInstanceOfType(a)) return a;
			if (a is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return null;
		}

		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object)) return null;
			if (placeholders.TryGetValue((path, type), out var o)) return o;
			o = Create(path, type, -1);
			if (o != null) { o.name = path.Substring(path.LastIndexOf('/') + 1); placeholders[(path, type)] = o; }
			return o;
		}

		static Texture2D sheetTexture;
		static Object Create(string path, Type type, int index)
		{
			if (type == typeof(Sprite))
			{
				if (index < 0) return Sprite.Create(new Texture2D(Cell, Cell), new Rect(0, 0, Cell, Cell), new Vector2(0.5f, 0.5f), Cell);
				sheetTexture = sheetTexture ?? new Texture2D(Cell * 16, Cell * 16) { filterMode = FilterMode.Point };
				int x = index % 16, y = 15 - index / 16;
				return Sprite.Create(sheetTexture, new Rect(x * Cell, y * Cell, Cell, Cell), new Vector2(0.5f, 0.5f), Cell);
			}
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(Cell, Cell);
			if (type == typeof(AudioClip)) return new AudioClip();
			if (type == typeof(Font)) return new Font();
			if (type == typeof(Material)) return new Material((Shader)null);
			if (type == typeof(Shader)) return new Shader();
			var concrete = type;
			if (type.IsAbstract)
				concrete = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
					.OrderBy(t => t.Name == type.Name.Replace("Base", "") ? 0 : 1).FirstOrDefault();
			if (concrete == null) return null;
			try
			{
				var asset = (Object)Activator.CreateInstance(concrete, true);
				if (asset is UnityEngine.Tilemaps.Tile tile) tile.sprite = (Sprite)Create(path, typeof(Sprite), -1);
				return asset;
			}
			catch (MissingMethodException) { return null; }
		}

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static Object[] LoadAll(string path, Type type)
		{
			path = Norm(path);
			var res = new List<Object>();
			foreach (var (p, a) in registered)
			{
				if (a.m_Destroyed || !(p == path || path.Length == 0 || p.StartsWith(path + "/"))) continue;
				var r = Match(a, type);
				if (r != null) res.Add(r);
			}
			// With no match, other types get generated assets, 256 sprites for Sprite, where Unity
			// returns an empty array.
			if (res.Count > 0 || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object)) return res.ToArray();
			if (sheets.TryGetValue((path, type), out var sheet)) return sheet;
			string baseName = path.Substring(path.LastIndexOf('/') + 1);
			int n = type == typeof(Sprite) ? SheetSize : 1;
			var list = new List<Object>();
			for (int i = 0; i < n; i++)
			{
				var o = Create(path, type, i);
				if (o == null) break;
				o.name = n > 1 ? baseName + "_" + i : baseName;
				list.Add(o);
			}
			sheets[(path, type)] = list.ToArray();
			return sheets[(path, type)];
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfTypeAll(Type type) => Object.live.Values.Where(o => type.IsInstanceOfType(o) && !o.m_Destroyed).ToArray();

		/// <summary>
		/// Does nothing; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
