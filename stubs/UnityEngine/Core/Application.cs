// Stand-in for the Unity engine (UnityEngine): Application, Debug, SceneManager
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATAPATH") is string p && p.Length > 0 ? p : Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		/// <summary>
		/// Gives the working directory, unlike Unity, which gives a per-user folder for the
		/// product.
		/// </summary>
		public static string persistentDataPath => Directory.GetCurrentDirectory();
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string temporaryCachePath => Path.GetTempPath();
		public static int targetFrameRate { get; set; } = -1;
		public static bool isFocused => true;
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool runInBackground { get; set; } = true;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string version => "1.0";
		public static string productName => "Reign of Gilgor";
		public static string companyName => "";
		public static string unityVersion => "2020.3.0f1";
		public static bool isQuitting { get; private set; }
		public static event Action quitting;
		/// <summary>
		/// Only prints the address to standard output; Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
		public static void Quit() => Quit(0);
		/// <summary>
		/// exitCode is ignored here; Unity hands it to the process as its exit code.
		/// </summary>
		public static void Quit(int exitCode)
		{
			isQuitting = true;
			quitting?.Invoke();
			EngineLoop.Execute("quit");
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => true;
		/// <summary>
		/// All logging goes to standard error and every context argument is dropped, unlike Unity's
		/// console, which links the entry to the context object.
		/// </summary>
		static void Write(string kind, object message) => Console.Error.WriteLine("[" + kind + "] " + (message ?? "Null"));
		public static void Log(object message) => Write("Log", message);
		public static void Log(object message, Object context) => Write("Log", message);
		public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogWarning(object message, Object context) => Write("Warning", message);
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
		public static void LogError(object message) => Write("Error", message);
		public static void LogError(object message, Object context) => Write("Error", message);
		public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
		public static void LogException(Exception exception) => Write("Exception", exception);
		public static void LogException(Exception exception, Object context) => Write("Exception", exception);
		public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name => "Main";
		public int buildIndex => 0;
		public bool isLoaded => true;
		public bool IsValid() => true;
		public int rootCount => GameObject.roots.Count;
		public GameObject[] GetRootGameObjects() => GameObject.roots.ToArray();
	}

	// one scene: loading a scene keeps the current objects
	public static class SceneManager
	{
		public static int sceneCount => 1;
		public static int sceneCountInBuildSettings => 1;
		public static Scene GetActiveScene() => new Scene();
		public static Scene GetSceneAt(int index) => new Scene();
		public static void LoadScene(string sceneName) { }
		public static void LoadScene(int sceneBuildIndex) { }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { }
		public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation();
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => new AsyncOperation();
		public static event Action<Scene, LoadSceneMode> sceneLoaded { add { } remove { } }
	}
}
