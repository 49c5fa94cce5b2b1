// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal float m_WaitTime;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < until;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_CompletedFired;
		Action<AsyncOperation> m_Completed;
		internal virtual bool Finished => true;
		public bool isDone { get { bool d = Finished; if (d) FireCompleted(); return d; } }
		/// <summary>
		/// Gives only 0 or 1, from Finished, unlike Unity, where progress takes values in between
		/// while an operation runs.
		/// </summary>
		public float progress => Finished ? 1f : 0f;
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed
		{
			add { m_Completed += value; if (m_CompletedFired) value(this); }
			remove { m_Completed -= value; }
		}
		internal void FireCompleted()
		{
			if (m_CompletedFired) return;
			m_CompletedFired = true;
			m_Completed?.Invoke(this);
		}
	}

	internal static class Coroutines
	{
		enum Phase { Update, Fixed, EndOfFrame }
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			c.m_Done = true;
			c.m_Owner?.m_Coroutines.Remove(c);
			running.Remove(c);
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				var top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Stop(c); return; }
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { Stop(c); return; }
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator e && !(y is CustomYieldInstruction)) { c.m_Stack.Push(e); continue; }
				c.m_Wait = y;
				c.m_WaitFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.m_WaitTime = Time.time + w.m_Seconds;
				if (y is AsyncOperation op && op.isDone) { }
				return;
			}
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			var w = c.m_Wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (w is WaitForFixedUpdate) return phase == Phase.Fixed && Time.frameCount > c.m_WaitFrame;
			if (phase != Phase.Update || Time.frameCount <= c.m_WaitFrame) return false;
			switch (w)
			{
				case WaitForSeconds _: return Time.time >= c.m_WaitTime - 1e-5f;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				case AsyncOperation op: return op.isDone;
				case Coroutine other: return other.m_Done;
				default: return true;
			}
		}

		static void Tick(Phase phase)
		{
			foreach (var c in running.ToArray())
			{
				if (c.m_Done) continue;
				var o = c.m_Owner;
				if (o.m_Destroyed || !o.m_GameObject.activeInHierarchy) { Stop(c); continue; }
				if (Ready(c, phase)) Advance(c);
			}
		}
		internal static void TickUpdate() => Tick(Phase.Update);
		internal static void TickFixed() => Tick(Phase.Fixed);
		internal static void TickEndOfFrame() => Tick(Phase.EndOfFrame);
	}
}
