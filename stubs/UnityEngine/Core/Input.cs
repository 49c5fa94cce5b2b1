// Stand-in for the Unity engine (UnityEngine): Input, read from the EngineLoop's input state
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> prev = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		internal static Vector3 mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		static Vector3 lastMouse;
		internal static float pendingScroll;
		internal static string pendingString = "";
		static float scroll;
		static string chars = "";

		// start of a frame: edges of keys and mouse buttons since the last frame
		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			foreach (var k in held) if (!prev.Contains(k)) down.Add(k);
			foreach (var k in prev) if (!held.Contains(k)) up.Add(k);
			prev.Clear(); prev.UnionWith(held);
			scroll = pendingScroll; pendingScroll = 0;
			chars = pendingString; pendingString = "";
			mouseDelta = mouse - lastMouse; lastMouse = mouse;
		}
		static Vector3 mouseDelta;

		public static bool GetKey(KeyCode key) => prev.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => prev.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
		public static bool anyKey => prev.Count > 0;
		public static bool anyKeyDown => down.Count > 0;
		public static string inputString => chars;
		public static Vector3 mousePosition => mouse;
		public static Vector2 mouseScrollDelta => new Vector2(0, scroll);
		public static bool mousePresent => true;
		public static bool touchSupported => false;
		public static int touchCount => 0;

		public static float GetAxisRaw(string axis)
		{
			switch (axis)
			{
				case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse ScrollWheel": return scroll * 0.1f;
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
				default: return 0f;
			}
		}
		/// <summary>
		/// Returns exactly the raw value, so keyboard axes jump straight between -1, 0 and 1;
		/// Unity's GetAxis smooths keyboard axes over several frames using the Input Manager's
		/// sensitivity and gravity settings.
		/// </summary>
		public static float GetAxis(string axis) => GetAxisRaw(axis);
	}
}
