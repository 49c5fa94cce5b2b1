// Stand-in for the Unity engine (UnityEngine): ParticleSystem and ParticleSystemRenderer (hold settings, emit nothing)
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
	public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
	public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

	public class Gradient
	{
		/// <summary>
		/// Always white; a Unity gradient blends its keys at the given time.
		/// </summary>
		public Color Evaluate(float time) => Color.white;
	}

	public sealed class ParticleSystem : Component
	{
		// the modules are views on the settings held here, as in Unity
		internal Settings settings = new Settings();
		internal class Settings
		{
			public MinMaxGradient startColor = new MinMaxGradient(Color.white);
			public MinMaxCurve startSize = new MinMaxCurve(1f), startSpeed = new MinMaxCurve(5f), startLifetime = new MinMaxCurve(5f), startRotation = new MinMaxCurve(0f), gravityModifier = new MinMaxCurve(0f), rateOverTime = new MinMaxCurve(10f);
			public float duration = 5f, simulationSpeed = 1f;
			public bool loop = true, playOnAwake = true, emissionEnabled = true;
			public int maxParticles = 1000;
			public ParticleSystemSimulationSpace simulationSpace;
			public ParticleSystemStopBehavior stopAction;
		}

		bool playing;
		float startedAt;
		// a system that does not loop ends after its duration and the lifetime of its last particles
		bool Running => playing && (settings.loop || Time.time - startedAt < settings.duration + settings.startLifetime.constantMax);
		public bool isPlaying => Running;
		public bool isStopped => !Running;
		public bool isEmitting => Running;
		public bool isPaused { get; private set; }
		/// <summary>
		/// Always zero, as this stub spawns nothing; Unity counts live particles.
		/// </summary>
		public int particleCount => 0;
		/// <summary>
		/// Stored only and never advances, unlike Unity's playback position.
		/// </summary>
		public float time { get; set; }

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule(this);

		public void Play() => Play(true);
		public void Play(bool withChildren) { if (!Running) startedAt = Time.time; playing = true; isPaused = false; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Play(false); }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Stop(false); }
		/// <summary>
		/// Ignores stopBehavior, where Unity's StopEmittingAndClear also removes live particles.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => Stop(withChildren);
		public void Pause() { isPaused = true; playing = false; }
		/// <summary>
		/// Clear, Emit and Simulate do nothing; in Unity they remove, spawn or advance particles.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient startColor { get => ps.settings.startColor; set => ps.settings.startColor = value; }
			public MinMaxCurve startSize { get => ps.settings.startSize; set => ps.settings.startSize = value; }
			public MinMaxCurve startSpeed { get => ps.settings.startSpeed; set => ps.settings.startSpeed = value; }
			public MinMaxCurve startLifetime { get => ps.settings.startLifetime; set => ps.settings.startLifetime = value; }
			public MinMaxCurve startRotation { get => ps.settings.startRotation; set => ps.settings.startRotation = value; }
			public MinMaxCurve gravityModifier { get => ps.settings.gravityModifier; set => ps.settings.gravityModifier = value; }
			public float duration { get => ps.settings.duration; set => ps.settings.duration = value; }
			public float simulationSpeed { get => ps.settings.simulationSpeed; set => ps.settings.simulationSpeed = value; }
			public bool loop { get => ps.settings.loop; set => ps.settings.loop = value; }
			public bool playOnAwake { get => ps.settings.playOnAwake; set => ps.settings.playOnAwake = value; }
			public int maxParticles { get => ps.settings.maxParticles; set => ps.settings.maxParticles = value; }
			public ParticleSystemSimulationSpace simulationSpace { get => ps.settings.simulationSpace; set => ps.settings.simulationSpace = value; }
			public ParticleSystemStopBehavior stopAction { get => ps.settings.stopAction; set => ps.settings.stopAction = value; }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.settings.emissionEnabled; set => ps.settings.emissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => ps.settings.rateOverTime; set => ps.settings.rateOverTime = value; }
		}
		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			/// <summary>
			/// Auto-properties on a struct that each shape access builds anew, so values set
			/// through it are lost; Unity's module writes them to the system.
			/// </summary>
			public bool enabled { get; set; }
			public float radius { get; set; }
		}

		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Color color, colorMin, colorMax;
			public Gradient gradient;
			public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = color; colorMin = color; colorMax = color; gradient = null; }
			public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; color = max; colorMin = min; colorMax = max; gradient = null; }
			public MinMaxGradient(Gradient gradient) { mode = ParticleSystemGradientMode.Gradient; color = Color.white; colorMin = color; colorMax = color; this.gradient = gradient; }
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
			/// <summary>
			/// Returns color in every mode, so Gradient mode gives white; Unity evaluates the
			/// gradient.
			/// </summary>
			public Color Evaluate(float time) => color;
		}
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constant, constantMin, constantMax, curveMultiplier;
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constant; constantMax = constant; curveMultiplier = 1f; }
			public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; curveMultiplier = 1f; }
			public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
			public float Evaluate(float time) => constant;
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; }
		public float lengthScale { get; set; } = 2f;
		public float velocityScale { get; set; }
		public Mesh mesh { get; set; }
	}
}
