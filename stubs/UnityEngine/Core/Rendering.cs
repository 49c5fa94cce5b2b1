// Stand-in for the Unity engine (UnityEngine): URP Light2D, Volume, VolumeProfile, Vignette and post effects (hold values only)
using System;
using System.Collections.Generic;

namespace UnityEngine.Experimental.Rendering.Universal
{
	public sealed class Light2D : MonoBehaviour
	{
		public enum LightType { Parametric = 0, Freeform = 1, Sprite = 2, Point = 3, Global = 4 }
		public LightType lightType { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float pointLightOuterRadius { get; set; } = 1f;
		public float pointLightInnerRadius { get; set; }
		public float pointLightOuterAngle { get; set; } = 360f;
		public float pointLightInnerAngle { get; set; } = 360f;
		public float falloffIntensity { get; set; } = 0.5f;
		public float volumeIntensity { get; set; }
		public bool volumeIntensityEnabled { get; set; }
		public int lightOrder { get; set; }
		public Sprite lightCookieSprite { get; set; }
		public bool shadowsEnabled { get; set; }
		public float shadowIntensity { get; set; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

	public class VolumeParameter
	{
		public bool overrideState;
	}
	public class VolumeParameter<T> : VolumeParameter
	{
		public T value;
		public VolumeParameter() { }
		public VolumeParameter(T value, bool overrideState = false) { this.value = value; this.overrideState = overrideState; }
		public virtual void Override(T x) { overrideState = true; value = x; }
		public static implicit operator T(VolumeParameter<T> p) => p.value;
	}
	/// <summary>
	/// Min and max are ignored, so values are never clamped as in Unity.
	/// </summary>
	public class ClampedFloatParameter : VolumeParameter<float> { public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { } }
	public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { } }
	/// <summary>
	/// The minimum is ignored; Unity clamps values below it.
	/// </summary>
	public class MinFloatParameter : VolumeParameter<float> { public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { } }
	public class ColorParameter : VolumeParameter<Color> { public ColorParameter(Color value, bool overrideState = false) : base(value, overrideState) { } public ColorParameter(Color value, bool hdr, bool showAlpha, bool showEyeDropper, bool overrideState = false) : base(value, overrideState) { } }
	public class Vector2Parameter : VolumeParameter<Vector2> { public Vector2Parameter(Vector2 value, bool overrideState = false) : base(value, overrideState) { } }
	public class BoolParameter : VolumeParameter<bool> { public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState) { } }

	public class VolumeComponent : ScriptableObject
	{
		public bool active = true;
	}

	public sealed class VolumeProfile : ScriptableObject
	{
		public List<VolumeComponent> components = new List<VolumeComponent>();
		public bool TryGet<T>(out T component) where T : VolumeComponent
		{
			foreach (var c in components) if (c is T t) { component = t; return true; }
			component = null;
			return false;
		}
		/// <summary>
		/// The overrides flag is ignored; in Unity true marks every parameter overridden.
		/// </summary>
		public T Add<T>(bool overrides = false) where T : VolumeComponent
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			components.Add(c);
			return c;
		}
		public bool Has<T>() where T : VolumeComponent => TryGet<T>(out _);
	}

	public sealed class Volume : MonoBehaviour
	{
		public bool isGlobal = true;
		public float weight = 1f;
		public float priority;
		public VolumeProfile sharedProfile;
		/// <summary>
		/// Hands back the shared profile; Unity's profile getter first makes an instance copy.
		/// </summary>
		public VolumeProfile profile { get => sharedProfile; set => sharedProfile = value; }
	}
}

namespace UnityEngine.Rendering.Universal
{
	public sealed class Vignette : UnityEngine.Rendering.VolumeComponent
	{
		public UnityEngine.Rendering.ColorParameter color = new UnityEngine.Rendering.ColorParameter(Color.black, false, false, true);
		public UnityEngine.Rendering.Vector2Parameter center = new UnityEngine.Rendering.Vector2Parameter(new Vector2(0.5f, 0.5f));
		public UnityEngine.Rendering.ClampedFloatParameter intensity = new UnityEngine.Rendering.ClampedFloatParameter(0f, 0f, 1f);
		public UnityEngine.Rendering.ClampedFloatParameter smoothness = new UnityEngine.Rendering.ClampedFloatParameter(0.2f, 0.01f, 1f);
		public UnityEngine.Rendering.BoolParameter rounded = new UnityEngine.Rendering.BoolParameter(false);
	}
	public sealed class Bloom : UnityEngine.Rendering.VolumeComponent
	{
		public UnityEngine.Rendering.MinFloatParameter intensity = new UnityEngine.Rendering.MinFloatParameter(0f, 0f);
		public UnityEngine.Rendering.MinFloatParameter threshold = new UnityEngine.Rendering.MinFloatParameter(0.9f, 0f);
	}
}
