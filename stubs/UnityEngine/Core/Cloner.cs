// Stand-in for the Unity engine (UnityEngine): Object.Instantiate (deep copy of a GameObject tree and its serialized fields)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly HashSet<Type> internalTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static void SetAsset(GameObject g, bool asset)
		{
			foreach (var x in GameObject.Walk(g, true)) x.m_IsAsset = asset;
			if (asset) GameObject.roots.Remove(g);
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original is GameObject g ? g : original is Component c ? c.m_GameObject : null;
			// Assets such as a Material are copied field by field as they stand, so any
			// reference-type field, such as a Material's property dictionary, is then shared by
			// the original and the copy, whereas Unity's Instantiate yields an independent asset.
			if (srcRoot == null) return CloneAsset(original);

			var map = new Dictionary<Object, Object>();
			var pairs = new List<(GameObject src, GameObject dst)>();
			var rootCopy = CopyTree(srcRoot, map, pairs);
			rootCopy.name = srcRoot.name + "(Clone)";
			foreach (var (src, dst) in pairs)
				for (int i = 1; i < src.m_Components.Count; i++)
					CopyFields(src.m_Components[i], dst.m_Components[i], map);

			var t = rootCopy.transform;
			if (pos.HasValue)
			{
				if (parent != null) t.SetParent(parent, false);
				t.position = pos.Value;
				t.rotation = rot.Value;
			}
			else if (parent != null)
			{
				if (worldSpace)
				{
					Vector3 wp = srcRoot.transform.position; Quaternion wr = srcRoot.transform.rotation;
					t.SetParent(parent, false);
					t.position = wp; t.rotation = wr;
				}
				else t.SetParent(parent, false);
			}
			if (!GameObject.roots.Contains(rootCopy) && t.m_Parent == null) GameObject.roots.Add(rootCopy);

			// lifecycle of the new objects, like Unity: Awake (and OnEnable) at once
			foreach (var (src, dst) in pairs)
				foreach (var comp in dst.m_Components.ToArray())
					if (comp is MonoBehaviour mb)
					{
						Lifecycle.behaviours.Add(mb);
					}
			if (rootCopy.activeInHierarchy) Lifecycle.HierarchyActiveChanged(rootCopy, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
		{
			var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
			GameObject.roots.Remove(dst);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			var st = src.transform; var dt = dst.transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
			if (st is RectTransform sr && dt is RectTransform dr)
			{
				dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
			}
			for (int i = 1; i < src.m_Components.Count; i++)
			{
				var sc = src.m_Components[i];
				var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
				dc.m_GameObject = dst;
				if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
				dst.m_Components.Add(dc);
				map[sc] = dc;
			}
			pairs.Add((src, dst));
			foreach (var ch in st.m_Children)
			{
				var cc = CopyTree(ch.m_GameObject, map, pairs);
				cc.transform.m_Parent = dt;
				dt.m_Children.Add(cc.transform);
			}
			return dst;
		}

		static Object CloneAsset(Object original)
		{
			var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			var map = new Dictionary<Object, Object> { [original] = copy };
			foreach (var f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
			copy.Register();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!(bt == typeof(Object) && f.Name != "m_Name")) yield return f;
		}

		// fields Unity would serialize (engine stand-in types: all their fields)
		static FieldInfo[] CopiedFields(Type t)
		{
			if (fieldCache.TryGetValue(t, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var bt = t; bt != null && !internalTypes.Contains(bt) && bt != typeof(object); bt = bt.BaseType)
			{
				bool engineType = bt.Assembly == engine;
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					if (engineType) { list.Add(f); continue; }
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			fs = list.ToArray();
			fieldCache[t] = fs;
			return fs;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !t.IsSealed) return false;
			if (t.Assembly == engine) return true;
			return t.IsSerializable && !t.IsGenericType;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (var f in CopiedFields(src.GetType()))
			{
				var v = f.GetValue(src);
				var nv = CopyValue(v, map, f.FieldType.Assembly == engine || f.DeclaringType.Assembly == engine, out bool ok);
				if (ok) f.SetValue(dst, nv);
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool engineField, out bool ok)
		{
			ok = true;
			// A null stays null, even for a field of a [Serializable] class type; Unity's
			// serializer has no null for such fields and gives the copy a new default instance.
			if (v == null) return null;
			var t = v.GetType();
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Delegate d) return RemapDelegate(d, map);
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engineField, out _), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(CopyValue(x, map, engineField, out _));
				return nl;
			}
			if (t.Assembly == engine || t.IsSerializable)
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); }
				catch { copy = RuntimeHelpers.GetUninitializedObject(t); }
				if (t.Assembly == engine)
					foreach (var f in AllFieldsOf(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, true, out _));
				else CopyFields(v, copy, map);
				return copy;
			}
			ok = false;
			return null;
		}

		static IEnumerable<FieldInfo> AllFieldsOf(Type t)
		{
			for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) yield return f;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
		{
			var list = d.GetInvocationList();
			Delegate res = null;
			foreach (var part in list)
			{
				var nd = part;
				if (part.Target is Object o && map.TryGetValue(o, out var m) && !part.Method.IsStatic)
				{
					try { nd = Delegate.CreateDelegate(part.GetType(), m, part.Method); } catch { nd = part; }
				}
				res = Delegate.Combine(res, nd);
			}
			return res;
		}
	}
}
