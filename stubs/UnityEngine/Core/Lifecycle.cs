// Stand-in for the Unity engine (UnityEngine): the MonoBehaviour lifecycle (Awake/OnEnable/Start/Update/OnDisable/OnDestroy, Invoke, Destroy)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();

		class InvokeEntry { public MonoBehaviour mb; public string method; public float time, repeat; }
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

		internal static MethodInfo FindMethod(Type t, string name, bool withArg)
		{
			var key = (t, name, withArg);
			if (methods.TryGetValue(key, out var m)) return m;
			m = null;
			for (var bt = t; bt != null && bt != typeof(Component); bt = bt.BaseType)
			{
				foreach (var mi in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == 0 || (withArg && n == 1)) { m = mi; if (n == (withArg ? 1 : 0)) break; }
				}
				if (m != null) break;
			}
			methods[key] = m;
			return m;
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			var m = FindMethod(b.GetType(), name, false);
			if (m == null) return;
			try
			{
				var r = m.Invoke(b, null);
				if (r is IEnumerator e && b.m_GameObject.activeInHierarchy) Coroutines.Start(b, e, name);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
		}

		internal static void CallByName(MonoBehaviour b, string name, object arg)
		{
			var m = FindMethod(b.GetType(), name, arg != null);
			if (m == null) return;
			try
			{
				var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && b.m_GameObject.activeInHierarchy) Coroutines.Start(b, e, name);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
		}

		static void Awake(MonoBehaviour b)
		{
			if (b.m_Awoken || b.m_Destroyed) return;
			b.m_Awoken = true;
			Call(b, "Awake");
		}
		static void Enable(MonoBehaviour b)
		{
			if (b.m_OnEnableCalled || b.m_Destroyed || !b.m_Enabled) return;
			b.m_OnEnableCalled = true;
			Call(b, "OnEnable");
		}
		static void Disable(MonoBehaviour b)
		{
			if (!b.m_OnEnableCalled) return;
			b.m_OnEnableCalled = false;
			Call(b, "OnDisable");
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (c.m_GameObject.activeInHierarchy)
			{
				Awake(mb);
				if (mb.m_GameObject.activeInHierarchy) Enable(mb);
			}
		}

		// objects of the tree under g whose own flags are set (g itself regardless of its flag)
		static List<GameObject> Subtree(GameObject g)
		{
			var res = new List<GameObject>();
			void Add(GameObject x, bool top)
			{
				if (x.m_Destroyed || (!top && !x.m_ActiveSelf)) return;
				res.Add(x);
				foreach (var ch in x.transform.m_Children.ToArray()) Add(ch.m_GameObject, false);
			}
			Add(g, true);
			return res;
		}

		internal static void HierarchyActiveChanged(GameObject g, bool active)
		{
			if (g.m_IsAsset) return;
			foreach (var x in Subtree(g))
			{
				foreach (var c in x.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
					if (active)
					{
						if (!x.activeInHierarchy) break;
						Awake(mb);
						if (x.activeInHierarchy) Enable(mb);
					}
					else
					{
						Disable(mb);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) { Awake(mb); Enable(mb); }
			else Disable(mb);
		}

		// frame phases
		internal static void RunStarts()
		{
			behaviours.RemoveAll(b => b.m_Destroyed);
			foreach (var b in behaviours.ToArray())
			{
				if (b.m_Started || b.m_Destroyed || !b.m_Awoken || !b.isActiveAndEnabled) continue;
				b.m_Started = true;
				Call(b, "Start");
			}
		}
		internal static void RunPhase(string name)
		{
			foreach (var b in behaviours.ToArray())
			{
				if (!b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
				if (FindMethod(b.GetType(), name, false) == null) continue;
				Call(b, name);
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { mb = mb, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.mb == (object)mb && i.method == method);
		internal static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.mb.m_Destroyed) { invokes.Remove(i); continue; }
				if (i.time > Time.time) continue;
				if (i.repeat >= 0) i.time += Math.Max(i.repeat, 0.0001f); else invokes.Remove(i);
				if (i.mb.m_GameObject.activeInHierarchy) CallByName(i.mb, i.method, null);
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroy.Add((obj, Time.time + t));
		}
		internal static void RunDestroys()
		{
			if (pendingDestroy.Count == 0) return;
			foreach (var p in pendingDestroy.ToArray())
			{
				if (p.time > Time.time) continue;
				pendingDestroy.Remove(p);
				DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject g)
			{
				var all = GameObject.Walk(g, true).ToList();
				foreach (var x in all)
					foreach (var c in x.m_Components.ToArray())
						if (c is MonoBehaviour mb) { Disable(mb); mb.StopAllCoroutines(); }
				foreach (var x in all)
					foreach (var c in x.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
				var t = g.transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else GameObject.roots.Remove(g);
				foreach (var x in all)
				{
					foreach (var c in x.m_Components) { c.MarkDestroyed(); if (c is MonoBehaviour mb) CancelInvoke(mb, null); }
					x.MarkDestroyed();
				}
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					mb.StopAllCoroutines();
					if (mb.m_Awoken) Call(mb, "OnDestroy");
					CancelInvoke(mb, null);
				}
				c.m_GameObject.m_Components.Remove(c);
				c.MarkDestroyed();
			}
			else obj.MarkDestroyed();
		}
	}
}
