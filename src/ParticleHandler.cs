/*
 * Pools Unity particle systems by prefab name. Creation methods take an idle system from the
 * matching pool or instantiate a new one, play it and add it to the active list. Tick moves
 * stopped systems back to their pools, and StopAll returns all active ones. Initialize must run
 * first, since it sets the holder object and the random source used for colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal sealed class ParticleHandler : MonoBehaviour, IInitializable
{
	public void Initialize()
	{
		ParticleHandler.holder = base.gameObject;
		ParticleHandler.particleRandom = new System.Random();
	}

	/// <summary>
	/// Returns null when the particleMaster preference is 0 or unset unless force is true, so
	/// callers must handle null. A reused system is removed from its pool and reactivated; a new
	/// one comes from the prefab of the same name, parented under the holder, and Unity names it
	/// with a "(Clone)" suffix.
	/// </summary>
	private static ParticleSystem LoadParticle(string type, bool force = false)
	{
		if (!force && PlayerPrefs.GetInt("particleMaster", 0) == 0)
		{
			return null;
		}
		List<ParticleSystem> list;
		if (!ParticleHandler.stringToSystem.TryGetValue(type, out list))
		{
			Debug.LogError("Couldn't find particle system list with the name " + type);
			return null;
		}
		ParticleSystem result;
		if (list.Count > 0)
		{
			result = list.First<ParticleSystem>();
			list.Remove(result);
			result.gameObject.SetActive(true);
		}
		else
		{
			result = UnityEngine.Object.Instantiate<GameObject>(GamePrefabs.GetObject(type)).GetComponent<ParticleSystem>();
			result.transform.SetParent(ParticleHandler.holder.transform);
		}
		return result;
	}

	internal static void CreateHitParticle(Position pos, SpriteRenderer sr)
	{
		// The system is placed at z -0.2 and rotated by Map.Rotation about z. Its start colour is
		// a random gradient between two colours sampled from the struck sprite with the shared
		// random source.
		ParticleSystem particleSystem = ParticleHandler.LoadParticle("HitParticle", false);
		if (particleSystem == null)
		{
			return;
		}
		particleSystem.gameObject.Move(pos.X, pos.Y, -0.2f);
		particleSystem.gameObject.SetRotation(180f, 0f, Map.Rotation);
		ParticleSystem.MainModule main = particleSystem.main;
		main.startColor = new ParticleSystem.MinMaxGradient(Utils.GetRandomColor(sr.sprite, ParticleHandler.particleRandom), Utils.GetRandomColor(sr.sprite, ParticleHandler.particleRandom));
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
	}

	internal static void CreateProjectileDeathParticle(Position pos, SpriteRenderer sr)
	{
		// Same setup as the hit particle, except nothing happens when no sprite renderer is given.
		if (sr == null)
		{
			return;
		}
		ParticleSystem particleSystem = ParticleHandler.LoadParticle("ProjectileDeathParticle", false);
		if (particleSystem == null)
		{
			return;
		}
		particleSystem.gameObject.Move(pos.X, pos.Y, -0.2f);
		particleSystem.gameObject.SetRotation(180f, 0f, Map.Rotation);
		ParticleSystem.MainModule main = particleSystem.main;
		main.startColor = new ParticleSystem.MinMaxGradient(Utils.GetRandomColor(sr.sprite, ParticleHandler.particleRandom), Utils.GetRandomColor(sr.sprite, ParticleHandler.particleRandom));
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
	}

	internal static void CreatePlayerSpawnParticle(Position pos)
	{
		ParticleSystem particleSystem = ParticleHandler.LoadParticle("PlayerSpawnParticle", false);
		if (particleSystem == null)
		{
			return;
		}
		particleSystem.gameObject.Move(pos.X, pos.Y, -0.2f);
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
	}

	/// <summary>
	/// Returns the playing system, or null when particles are off and force is false, or when the
	/// name has no pool.
	/// </summary>
	internal static ParticleSystem CreateParticle(string name, Position pos, bool force = false)
	{
		ParticleSystem particleSystem = ParticleHandler.LoadParticle(name, force);
		if (particleSystem == null)
		{
			return null;
		}
		particleSystem.gameObject.Move(pos.X, pos.Y, 0f);
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
		return particleSystem;
	}

	/// <summary>
	/// Reparents the system under the given transform, places it at a local offset and resets its
	/// scale; Tick or StopAll later moves it back under the holder.
	/// </summary>
	internal static ParticleSystem CreateParticle(string name, Transform parent, Vector2 pos, bool force = false)
	{
		ParticleSystem particleSystem = ParticleHandler.LoadParticle(name, force);
		if (particleSystem == null)
		{
			return null;
		}
		particleSystem.transform.SetParent(parent);
		particleSystem.gameObject.MoveLocal(pos);
		particleSystem.gameObject.SetRotation(Map.Rotation);
		particleSystem.gameObject.SetScale(Vector2.one);
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
		return particleSystem;
	}

	/// <summary>
	/// Meant to be called regularly: it rebuilds the active list from systems still playing, while
	/// stopped ones are reparented to the holder, reset in scale, deactivated and returned to their
	/// pool.
	/// </summary>
	internal static void Tick()
	{
		List<ParticleSystem> newActiveSystems = new List<ParticleSystem>();
		List<ParticleSystem> list;
		ParticleHandler.activeSystems.ForEach(delegate(ParticleSystem system)
		{
			if (!system.isPlaying)
			{
				system.gameObject.transform.SetParent(ParticleHandler.holder.transform);
				system.gameObject.SetScale(Vector3.one);
				system.gameObject.SetActive(false);
				// The pool is found from the object name with "(Clone)" removed; a system whose
				// name matches no pool is logged and then dropped from both lists.
				if (!ParticleHandler.stringToSystem.TryGetValue(system.gameObject.name.Replace("(Clone)", string.Empty), out list))
				{
					Debug.LogError("Couldn't find particle system list with the name " + system.gameObject.name.Replace("(Clone)", string.Empty));
					return;
				}
				list.Add(system);
				return;
			}
			newActiveSystems.Add(system);
		});
		ParticleHandler.activeSystems = newActiveSystems;
	}

	/// <summary>
	/// Unlike Tick, this returns every active system to its pool whether or not it is still
	/// playing, deactivating each without calling Stop.
	/// </summary>
	internal static void StopAll()
	{
		List<ParticleSystem> list;
		ParticleHandler.activeSystems.ForEach(delegate(ParticleSystem system)
		{
			system.gameObject.transform.SetParent(ParticleHandler.holder.transform);
			system.gameObject.SetScale(Vector3.one);
			system.gameObject.SetActive(false);
			if (!ParticleHandler.stringToSystem.TryGetValue(system.gameObject.name.Replace("(Clone)", string.Empty), out list))
			{
				Debug.LogError("Couldn't find particle system list with the name " + system.gameObject.name.Replace("(Clone)", string.Empty));
				return;
			}
			list.Add(system);
		});
		ParticleHandler.activeSystems = new List<ParticleSystem>();
	}

	private static GameObject holder;

	private static System.Random particleRandom;

	private static List<ParticleSystem> activeSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> hitParticleSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> projectileDeathParticleSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> playerSpawnSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> magicSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> portalSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> reaperSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> customMagicSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> healSystems = new List<ParticleSystem>();

	private static readonly List<ParticleSystem> instantHealSystems = new List<ParticleSystem>();

	/// <summary>
	/// Maps each prefab name to its idle pool. Loading and returning both look up by this name, so
	/// a new effect needs a prefab of the same name and an entry here.
	/// </summary>
	private static readonly Dictionary<string, List<ParticleSystem>> stringToSystem = new Dictionary<string, List<ParticleSystem>>
	{
		{
			"HitParticle",
			ParticleHandler.hitParticleSystems
		},
		{
			"ProjectileDeathParticle",
			ParticleHandler.projectileDeathParticleSystems
		},
		{
			"PlayerSpawnParticle",
			ParticleHandler.playerSpawnSystems
		},
		{
			"MagicParticle",
			ParticleHandler.magicSystems
		},
		{
			"PortalParticle",
			ParticleHandler.portalSystems
		},
		{
			"ReaperParticle",
			ParticleHandler.reaperSystems
		},
		{
			"CustomMagicParticle",
			ParticleHandler.customMagicSystems
		},
		{
			"HealParticle",
			ParticleHandler.healSystems
		},
		{
			"InstantHealParticle",
			ParticleHandler.instantHealSystems
		}
	};
}
