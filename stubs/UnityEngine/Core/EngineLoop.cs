// Stand-in for the Unity engine (UnityEngine): the frame loop, input driving and the typed commands
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float FrameTime = 1f / 60f;
		public static int FrameCount { get; private set; }

		static bool realTime, quit;
		static readonly Stopwatch pace = new Stopwatch();
		static double nextFrameAt;

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>
		/// Each stepped frame runs exactly one FixedUpdate pass and advances Time by the fixed
		/// FrameTime, even when paced in real time, unlike Unity, which runs zero or more fixed
		/// steps per frame to follow real time and measures the frame's real duration for
		/// deltaTime.
		/// </summary>
		static void Frame()
		{
			if (realTime)
			{
				double wait = nextFrameAt - pace.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				nextFrameAt = Math.Max(nextFrameAt + FrameTime, pace.Elapsed.TotalSeconds - 0.1);
			}
			else WaitForIO();
			FrameCount++;
			Time.frameCount = FrameCount;
			Time.unscaledDeltaTime = FrameTime;
			Time.unscaledTime += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			Lifecycle.RunStarts();
			Lifecycle.RunPhase("FixedUpdate");
			Coroutines.TickFixed();
			Lifecycle.RunPhase("Update");
			Coroutines.TickUpdate();
			Lifecycle.RunInvokes();
			Lifecycle.RunPhase("LateUpdate");
			Lifecycle.RunPhase("OnGUI");
			Coroutines.TickEndOfFrame();
			Lifecycle.RunDestroys();
		}

		// a stepped frame still takes a little real time, and waits (up to a frame) for web requests under way,
		// so that network answers arrive within a bound given in frames
		static void WaitForIO()
		{
			Task[] io;
			lock (Networking.UnityWebRequest.pending) io = Networking.UnityWebRequest.pending.ToArray();
			if (io.Length > 0) Task.WaitAny(io, (int)(FrameTime * 1000));
			else Thread.Sleep(1);
		}

		public static bool WaitUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step(1);
			}
			return condition();
		}

		// input
		public static void HoldKey(KeyCode key, int frames)
		{
			if (Input.GetKey(key)) Step(1); // a press right after a press of the same key: its release frame first
			Input.held.Add(key);
			Input.pendingString += KeyChar(key);
			Step(Math.Max(1, frames));
			Input.held.Remove(key);
		}
		public static void PressKey(KeyCode key) => HoldKey(key, 1);
		public static void SetMouse(Vector3 screenPos) { Input.mouse = screenPos; }
		public static void HoldMouse(int button, int frames) => HoldKey(KeyCode.Mouse0 + button, frames);
		public static void Scroll(float delta) { Input.pendingScroll += delta; }

		static string KeyChar(KeyCode k)
		{
			bool shift = Input.held.Contains(KeyCode.LeftShift) || Input.held.Contains(KeyCode.RightShift);
			if (k >= KeyCode.A && k <= KeyCode.Z) { char c = (char)k; return (shift ? char.ToUpperInvariant(c) : c).ToString(); }
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return ((char)('0' + (k - KeyCode.Alpha0))).ToString();
			if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return ((char)('0' + (k - KeyCode.Keypad0))).ToString();
			switch (k)
			{
				case KeyCode.Space: return " ";
				case KeyCode.Return: case KeyCode.KeypadEnter: return "\n";
				case KeyCode.Backspace: return "\b";
				case KeyCode.Slash: return "/";
				case KeyCode.Period: return ".";
				case KeyCode.Comma: return ",";
				case KeyCode.Minus: return "-";
				default: return "";
			}
		}

		// objects
		public static GameObject Find(string name) => GameObject.Find(name);

		static GameObject FindClickable(string name)
		{
			GameObject first = null;
			foreach (var g in GameObject.AllActive())
			{
				if (g.name != name) continue;
				if (g.GetComponent<IPointerClickHandler>() != null) return g;
				if (first == null) first = g;
			}
			return first;
		}

		static Vector3 ScreenPosition(GameObject g)
		{
			if (g.transform is RectTransform rt)
			{
				var c = new Vector3[4];
				rt.GetWorldCorners(c);
				return (c[0] + c[2]) / 2f;
			}
			var cam = Camera.main;
			return cam != null ? cam.WorldToScreenPoint(g.transform.position) : g.transform.position;
		}

		/// <summary>
		/// The object is picked by name rather than by a raycast from the pointer, and enter, down,
		/// up, click and exit are all sent within this one call, unlike Unity's input modules,
		/// which send the up and the click in a later frame when the button is released.
		/// </summary>
		public static bool Click(string objectName)
		{
			var g = FindClickable(objectName);
			if (g == null) return false;
			var pos = ScreenPosition(g);
			Input.mouse = new Vector3(pos.x, pos.y, 0);
			var es = EventSystem.current;
			var data = new PointerEventData(es) { position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left, clickCount = 1, clickTime = Time.unscaledTime, eligibleForClick = true };
			var rr = new RaycastResult { gameObject = g, screenPosition = pos };
			data.pointerCurrentRaycast = rr; data.pointerPressRaycast = rr;

			data.pointerEnter = g;
			foreach (var h in Handlers<IPointerEnterHandler>(g)) h.OnPointerEnter(data);
			var down = Handler<IPointerDownHandler>(g);
			var clickGo = Handler<IPointerClickHandler>(g);
			data.pointerPress = down ?? clickGo;
			data.rawPointerPress = g;
			if (es != null)
			{
				var sel = Handler<ISelectHandler>(g);
				if (es.currentSelectedGameObject != sel) es.SetSelectedGameObject(sel, data);
			}
			if (down != null) foreach (var h in down.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
			if (data.pointerPress != null) foreach (var h in data.pointerPress.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
			if (clickGo != null) foreach (var h in clickGo.GetComponents<IPointerClickHandler>()) try { h.OnPointerClick(data); } catch (Exception ex) { Debug.LogException(ex); }
			foreach (var h in Handlers<IPointerExitHandler>(g)) h.OnPointerExit(data);
			data.pointerEnter = null;
			return true;
		}

		// the nearest object from g up its parents with a handler of T (as ExecuteEvents.GetEventHandler)
		static GameObject Handler<T>(GameObject g)
		{
			for (var t = g.transform; t != null; t = t.m_Parent)
				foreach (var c in t.m_GameObject.m_Components)
					if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.m_GameObject;
			return null;
		}
		static IEnumerable<T> Handlers<T>(GameObject g)
		{
			var res = new List<T>();
			for (var t = g.transform; t != null; t = t.m_Parent)
				foreach (var c in t.m_GameObject.m_Components)
					if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) res.Add(h);
			return res;
		}

		public static bool Type(string objectName, string text)
		{
			foreach (var g in GameObject.AllActive())
			{
				if (g.name != objectName) continue;
				foreach (var c in g.m_Components)
				{
					var m = c.GetType().GetMethod("TypeText", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(string) }, null);
					if (m == null) continue;
					var es = EventSystem.current;
					if (es != null && es.currentSelectedGameObject != g) es.SetSelectedGameObject(g);
					try { m.Invoke(c, new object[] { text }); }
					catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
					return true;
				}
			}
			return false;
		}

		public static string Show()
		{
			var sb = new StringBuilder();
			foreach (var r in GameObject.roots.ToArray())
				if (r.m_ActiveSelf && !r.m_Destroyed) ShowTree(r, 0, sb);
			return sb.ToString();
		}
		static void ShowTree(GameObject g, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(g.name);
			foreach (var c in g.m_Components)
			{
				var p = c.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
				if (p == null || p.PropertyType != typeof(string) || p.GetIndexParameters().Length > 0) continue;
				string txt;
				try { txt = (string)p.GetValue(c); } catch { continue; }
				if (!string.IsNullOrEmpty(txt)) sb.Append(" \"").Append(txt.Replace("\n", "\\n")).Append('"');
			}
			sb.Append('\n');
			foreach (var ch in g.transform.m_Children.ToArray())
				if (ch.m_GameObject.m_ActiveSelf) ShowTree(ch.m_GameObject, depth + 1, sb);
		}

		// typed commands
		static bool ParseKey(string s, out KeyCode key)
		{
			if (s.Length == 1 && char.IsDigit(s[0])) s = "Alpha" + s;
			return Enum.TryParse(s, true, out key) && Enum.IsDefined(typeof(KeyCode), key);
		}
		static int Count(string[] parts, int index, int def) => parts.Length > index && int.TryParse(parts[index], out int n) ? n : def;

		public static string Execute(string command)
		{
			var line = (command ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#")) return "";
			var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			var cmd = parts[0].ToLowerInvariant();
			KeyCode key;
			switch (cmd)
			{
				case "click":
					if (parts.Length < 2) return "usage: click NAME";
					{
						string n = line.Substring(line.IndexOf(' ') + 1).Trim();
						return Click(n) ? "clicked " + n : "no active object " + n;
					}
				case "type":
					{
						if (parts.Length < 2) return "usage: type NAME TEXT";
						string rest = line.Substring(line.IndexOf(' ') + 1).TrimStart();
						int sp = rest.IndexOf(' ');
						string n = sp < 0 ? rest : rest.Substring(0, sp);
						string text = sp < 0 ? "" : rest.Substring(sp + 1);
						return Type(n, text) ? "typed into " + n : "no input field " + n;
					}
				case "key":
					if (parts.Length < 2 || !ParseKey(parts[1], out key)) return "unknown key";
					HoldKey(key, Count(parts, 2, 1));
					return "";
				case "keydown":
					if (parts.Length < 2 || !ParseKey(parts[1], out key)) return "unknown key";
					Input.held.Add(key);
					Input.pendingString += KeyChar(key);
					return "";
				case "keyup":
					if (parts.Length < 2 || !ParseKey(parts[1], out key)) return "unknown key";
					Input.held.Remove(key);
					return "";
				case "mouse":
					if (parts.Length < 3 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float x)
						|| !float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float y)) return "usage: mouse X Y";
					SetMouse(new Vector3(x, y, 0));
					return "";
				case "mousebutton":
					HoldMouse(Count(parts, 1, 0), Count(parts, 2, 1));
					return "";
				case "scroll":
					if (parts.Length < 2 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float d)) return "usage: scroll D";
					Scroll(d);
					return "";
				case "wait":
					Step(Count(parts, 1, 1));
					return "";
				case "show":
					return Show().TrimEnd('\n');
				case "quit":
					quit = true;
					return "bye";
				default:
					return "unknown command: " + cmd + " (click, type, key, keydown, keyup, mouse, mousebutton, scroll, wait, show, quit)";
			}
		}

		public static void Run()
		{
			var queue = new ConcurrentQueue<string>();
			bool eof = false;
			var reader = new Thread(() =>
			{
				string l;
				while ((l = Console.In.ReadLine()) != null) queue.Enqueue(l);
				eof = true;
			}) { IsBackground = true };
			reader.Start();
			realTime = true;
			quit = false;
			pace.Restart();
			nextFrameAt = 0;
			try
			{
				while (!quit)
				{
					while (!quit && queue.TryDequeue(out var cmd))
					{
						var o = Execute(cmd);
						if (o.Length > 0) Console.WriteLine(o);
					}
					if (quit || (eof && queue.IsEmpty)) break;
					Step(1);
				}
			}
			finally { realTime = false; }
		}
	}
}
