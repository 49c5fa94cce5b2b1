/*
 * Plays pooled sound effects and layered background music through static methods backed by one
 * scene instance. Initialize must run before any static call: it records the instance, collects
 * the music AudioSources on this GameObject, seeds their per-layer volumes and creates the random
 * generator. Sound effects go through GetSource, which reuses an idle pooled source or creates a
 * new child source until MaxAudios exist. Music volume is master × music preference × the layer's
 * own factor wherever it is set, and FadeOutMusic keeps at most one fade coroutine running, on the
 * first music player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;


public class AudioHandler : MonoBehaviour, IInitializable
{
	/// <summary>Max number of audio sources that can be playing simultaneously.</summary>
	private const int MaxAudios = 16;

	private static System.Random rand;
	/// <summary>
	/// Effect sources, filled lazily by GetSource; the capacity set here is what caps growth.
	/// </summary>
	private readonly static List<AudioSource> audios = new List<AudioSource>(MaxAudios);

	// Singleton Accessor
	private static AudioHandler getInstance;

	private static AudioSource[] musicPlayers;
	private static Coroutine fadeCoroutine;
	/// <summary>
	/// Per-layer music volume factors, indexed by SongTypes and parallel to musicPlayers.
	/// </summary>
	internal static float[] musicVolumes;

	public void Initialize()
	{
		// Set GetInstance
		if (getInstance == null)
		{
			getInstance = this;
		}
		else if (getInstance != this)
		{
			Debug.LogWarning("Only one AudioHandler should be active at once");
		}

		// Load settings
		musicPlayers = gameObject.GetComponents<AudioSource>();
		musicVolumes = new float[musicPlayers.Length];
		// Indexing by SongTypes needs at least four AudioSources on this GameObject; only the Low
		// layer starts audible.
		musicVolumes[(int)SongTypes.Low] = 1.0f;
		musicVolumes[(int)SongTypes.Grass] = 0.0f;
		musicVolumes[(int)SongTypes.DeepJungle] = 0.0f;
		musicVolumes[(int)SongTypes.Rim] = 0.0f;

		// Applies the saved preferences to the music players using the factors just set.
		UpdateVolume();


		// The random-pitch PlaySound uses this generator, so it cannot be called before
		// Initialize.
		rand = new System.Random();
	}
	private static AudioSource GetSource()
	{
		// Destroyed sources compare equal to null in Unity and are skipped; the first idle live
		// one is reused.
		IEnumerable<AudioSource> emptySources = audios.Where(x => x != null && !x.isPlaying);

		if (emptySources.Count() > 0)
		{
			return emptySources.First();
		}

		// The list never grows past its initial capacity, so creation stops at MaxAudios entries,
		// and destroyed entries still hold their slots.
		if (audios.Count < audios.Capacity)
		{
			GameObject gm = new GameObject("AudioPlayer");
			gm.transform.SetParent(getInstance.transform);
			AudioSource source = gm.AddComponent<AudioSource>();
			// New sources start at master × sfx volume, the same product UpdateVolume applies.
			source.volume = PlayerPrefs.GetFloat("masterVolume", 1) * PlayerPrefs.GetFloat("sfxVolume", 1);
			audios.Add(source);

			return source;
		}

		// If there are no available audio players
		return null;
	}
	internal static void PlaySound(string soundName)
	{
		AudioSource source = GetSource();

		// When every pooled source is busy the sound is silently dropped.
		if (source == null)
		{
			return;
		}

		// Clips are loaded by name from the Sounds/Sounds Resources folder.
		source.clip = Resources.Load<AudioClip>("Sounds/Sounds/" + soundName);
		source.pitch = 1;
		source.Play();
	}
	internal enum SongTypes
	{
		Low,
		Grass,
		DeepJungle,
		Rim
	}
	internal static void PlayPitchedSound(string soundName)
	{
		// Delegates to the random-pitch PlaySound overload with a 0.33 range, not to the
		// fixed-pitch overload below.
		PlaySound(soundName, 0.33f);
	}
	internal static void PlayPitchedSound(string soundName, float pitch)
	{
		AudioSource source = GetSource();

		if (source == null)
		{
			return;
		}

		source.clip = Resources.Load<AudioClip>("Sounds/Sounds/" + soundName);
		source.pitch = pitch;
		source.Play();
	}
	internal static void PlaySound(string soundName, float maxPitchDiff)
	{
		AudioSource source = GetSource();

		if (source == null)
		{
			return;
		}

		source.clip = Resources.Load<AudioClip>("Sounds/Sounds/" + soundName);
		// Pitch is drawn in hundredths: for maxPitchDiff 0.33 the call is Next(67, 134), which
		// returns 67 to 133 and gives a pitch of 0.67 to 1.33.
		source.pitch = rand.Next(100 - (int)(maxPitchDiff * 100), 101 + (int)(maxPitchDiff * 100)) / 100f;
		source.Play();
	}
	public void UIPlaySound(string soundName)
	{
		PlaySound(soundName, 0.33f);
	}


	internal static void SetMusicVolume(int index, float value)
	{
		musicVolumes[index] = value;

		// For example, master 0.8, music 0.5 and a layer factor of 1.0 give a volume of 0.4.
		musicPlayers[index].volume = PlayerPrefs.GetFloat("masterVolume", 1) * PlayerPrefs.GetFloat("musicVolume", 1) * musicVolumes[index];
	}
	internal static void SetMusic(params string[] musicName)
	{
		// Every layer is stopped first, so layers not named in this call stay silent.
		for (int i = 0; i < musicPlayers.Length; i++)
		{
			musicPlayers[i].Stop();
		}

		// Names map to layers by position, so their count must not exceed musicPlayers.Length.
		for (int i = 0; i < musicName.Length; i++)
		{
			musicPlayers[i].clip = Resources.Load<AudioClip>("Sounds/Music/" + musicName[i]);

			// Stops any running fade so it cannot keep lowering the volume set below.
			if (fadeCoroutine != null)
			{
				getInstance.StopCoroutine(fadeCoroutine);
			}

			musicPlayers[i].volume = PlayerPrefs.GetFloat("masterVolume", 1) * PlayerPrefs.GetFloat("musicVolume", 1) * musicVolumes[i];
			musicPlayers[i].Play();
		}
	}
	internal static void FadeOutMusic(float fadeSeconds, string playAfter = null)
	{
		// Returns early when the requested track is already on the first layer, so that music is
		// neither faded nor restarted.
		if (playAfter != null && musicPlayers[0].clip.name == playAfter)
		{
			return;
		}

		if (fadeCoroutine != null)
		{
			getInstance.StopCoroutine(fadeCoroutine);
		}

		// A blank playAfter leaves the music silent after the fade; otherwise SetMusic starts that
		// track once the fade ends.
		fadeCoroutine = getInstance.StartCoroutine(getInstance.FadeOut(musicPlayers[0], fadeSeconds, string.IsNullOrWhiteSpace(playAfter) ? new UnityAction(() => { }) : new UnityAction(() => SetMusic(playAfter))));
	}
	private IEnumerator FadeOut(AudioSource source, float fadeSeconds, UnityAction onComplete)
	{
		float startVolume = source.volume;
		float elapsedSeconds = 0;

		// Volume drops linearly and reaches zero after fadeSeconds; e.g. start 0.6 with a 2 s fade
		// is 0.3 after 1 s. The callback runs once the volume reads zero.
		while (source.volume != 0)
		{
			yield return null;

			elapsedSeconds += Time.deltaTime;
			source.volume = startVolume - (elapsedSeconds / fadeSeconds) * startVolume;
		}

		onComplete();
	}
	private IEnumerator FadeIn(AudioSource source, float fadeSeconds)
	{
		// The target is master × music without a layer factor; the clamp lets the loop end exactly
		// on it.
		float desiredVolume = PlayerPrefs.GetFloat("masterVolume", 1) * PlayerPrefs.GetFloat("musicVolume", 1);
		float elapsedSeconds = 0;
		source.volume = 0;
		while (source.volume != desiredVolume)
		{
			yield return null;

			elapsedSeconds += Time.deltaTime;
			source.volume = Mathf.Clamp((elapsedSeconds / fadeSeconds) * desiredVolume, 0, desiredVolume);
		}
	}

	/// <summary>
	/// Reapplies the saved preferences to every live effect source and every music layer; call it
	/// after those preferences change.
	/// </summary>
	internal static void UpdateVolume()
	{
		float masterVol = PlayerPrefs.GetFloat("masterVolume", 1);
		float sfxVol = PlayerPrefs.GetFloat("sfxVolume", 1);

		foreach (var source in audios.Where(x => x != null))
		{
			source.volume = masterVol * sfxVol;
		}

		for (int i = 0; i < musicPlayers.Length; i++)
		{
			musicPlayers[i].volume = masterVol * PlayerPrefs.GetFloat("musicVolume", 1) * musicVolumes[i];
		}
	}
}
