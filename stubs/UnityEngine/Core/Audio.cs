// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener (hold values, play nothing)
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
		public int samples => (int)(length * frequency);
		public int channels => 2;
		public int frequency => 44100;
		public bool LoadAudioData() => true;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, length = lengthSamples / (float)frequency };
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		float vol = 1f;
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float time { get; set; }
		public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f));
		public void Play() { playing = clip != null; startedAt = Time.time; time = 0; }
		/// <summary>
		/// Both delayed forms start at once and ignore the delay, unlike Unity.
		/// </summary>
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) => Play();
		/// <summary>
		/// Plays nothing and leaves isPlaying unchanged; Unity plays the clip here.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void UnPause() { playing = clip != null; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
