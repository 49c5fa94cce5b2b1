// Stand-in for the Unity engine (UnityEngine): GameObject (tree membership, active flags, tag, layer, components, Find)
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();

		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && components.Contains(typeof(RectTransform));
			var t = rect ? new RectTransform() : new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			roots.Add(this);
			if (components != null)
				foreach (var c in components)
					if (c != typeof(Transform) && c != typeof(RectTransform)) AddComponent(c);
		}

		public Transform transform => (Transform)m_Components[0];
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
		public bool CompareTag(string t) => m_Tag == t;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => !m_IsAsset && ActiveChain();
		internal bool ActiveChain()
		{
			for (var t = transform; t != null; t = t.m_Parent)
				if (!t.m_GameObject.m_ActiveSelf) return false;
			return true;
		}
		public bool isStatic { get; set; }
		/// <summary>
		/// Returns whatever scene SceneManager reports as active, so an object living in another
		/// loaded scene still reports the active one; in Unity this property gives the scene the
		/// object actually belongs to.
		/// </summary>
		public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Lifecycle.HierarchyActiveChanged(this, after);
		}

		// components
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform))
			{
				if (transform is RectTransform rt) return rt;
				return ReplaceTransform();
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Lifecycle.ComponentAdded(c);
			return c;
		}

		RectTransform ReplaceTransform()
		{
			var old = transform;
			var rt = new RectTransform();
			rt.m_GameObject = this;
			rt.m_Parent = old.m_Parent; rt.SetLocalPosition(old.m_LocalPosition); rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
			old.m_Children.Clear();
			m_Components[0] = rt;
			old.MarkDestroyed();
			return rt;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() => m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) => m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !ActiveChain()) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var ch in transform.m_Children)
			{
				var r = ch.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(false)); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var res = new List<Component>();
			if (includeInactive || ActiveChain()) Collect(this, type, includeInactive, res);
			return res.ToArray();
		}
		static void Collect(GameObject g, Type type, bool includeInactive, List<Component> res)
		{
			if (!includeInactive && !g.m_ActiveSelf) return;
			foreach (var c in g.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) res.Add(c);
			foreach (var ch in g.transform.m_Children.ToArray()) Collect(ch.m_GameObject, type, includeInactive, res);
		}
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
		public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (var t = transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.ActiveChain()) continue;
				var c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var res = new List<T>();
			for (var t = transform; t != null; t = t.m_Parent)
				if (includeInactive || t.m_GameObject.activeInHierarchy) res.AddRange(t.m_GameObject.GetComponents<T>());
			return res.ToArray();
		}

		public void SendMessage(string method) => SendMessage(method, null);
		/// <summary>
		/// A MonoBehaviour without a matching method is skipped silently, and nothing is reported
		/// when no component has it; Unity's SendMessage, with its default RequireReceiver option,
		/// logs an error when the message finds no receiver.
		/// </summary>
		public void SendMessage(string method, object value)
		{
			foreach (var c in m_Components.ToArray())
				if (c is MonoBehaviour mb) Lifecycle.CallByName(mb, method, value);
		}

		// Find
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int i = path.IndexOf('/');
				string first = i < 0 ? path : path.Substring(0, i);
				foreach (var r in roots.ToArray())
				{
					if (r.name != first || !r.activeInHierarchy) continue;
					if (i < 0) return r;
					var t = r.transform.Find(path.Substring(i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var g in AllActive()) if (g.name == name) return g;
			return null;
		}

		internal static IEnumerable<GameObject> AllActive()
		{
			foreach (var r in roots.ToArray())
				foreach (var g in Walk(r, false)) yield return g;
		}
		internal static IEnumerable<GameObject> Walk(GameObject g, bool includeInactive)
		{
			if (g.m_Destroyed || (!includeInactive && !g.m_ActiveSelf)) yield break;
			yield return g;
			foreach (var ch in g.transform.m_Children.ToArray())
				foreach (var x in Walk(ch.m_GameObject, includeInactive)) yield return x;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => AllActive().FirstOrDefault(g => g.m_Tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => AllActive().Where(g => g.m_Tag == tag).ToArray();

		/// <summary>
		/// Creates only an empty object named after the enum value, with nothing but its transform;
		/// Unity's CreatePrimitive also adds a MeshFilter, a MeshRenderer and a collider matching
		/// the shape.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
