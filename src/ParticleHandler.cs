using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Token: 0x020006D4 RID: 1748
internal sealed class ParticleHandler : MonoBehaviour, IInitializable
{
	// Token: 0x06002B19 RID: 11033 RVA: 0x0017E00F File Offset: 0x0017C20F
	public void Initialize()
	{
		// This must run before any particle is created or returned, because new and returned
		// instances are parented under holder.
		ParticleHandler.holder = base.gameObject;
		ParticleHandler.particleRandom = new System.Random();
	}

	// Token: 0x06002B1A RID: 11034 RVA: 0x0017E028 File Offset: 0x0017C228
	private static ParticleSystem LoadParticle(string type, bool force = false)
	{
		// Particles are off unless the "particleMaster" preference is non-zero, and force bypasses
		// that setting. Callers then get null and must check for it.
		if (!force && PlayerPrefs.GetInt("particleMaster", 0) == 0)
		{
			return null;
		}
		List<ParticleSystem> list;
		// type must be a key of stringToSystem and also the prefab name, because Tick finds the
		// pool again from the instance name. The pool lists are declared above the dictionary, so
		// static initialisers run first and it holds non-null lists.
		if (!ParticleHandler.stringToSystem.TryGetValue(type, out list))
		{
			Debug.LogError("Couldn't find particle system list with the name " + type);
			return null;
		}
		ParticleSystem result;
		// A pooled instance is reused when one is free, and otherwise a new one is made from the
		// prefab. Pools start empty and grow to the peak number in use at once.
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

	// Token: 0x06002B1B RID: 11035 RVA: 0x0017E0B0 File Offset: 0x0017C2B0
	internal static void CreateHitParticle(Position pos, SpriteRenderer sr)
	{
		ParticleSystem particleSystem = ParticleHandler.LoadParticle("HitParticle", false);
		if (particleSystem == null)
		{
			return;
		}
		// This effect sits at z -0.2, while CreateParticle uses z 0.
		particleSystem.gameObject.Move(pos.X, pos.Y, -0.2f);
		particleSystem.gameObject.SetRotation(180f, 0f, Map.Rotation);
		ParticleSystem.MainModule main = particleSystem.main;
		// Two colours sampled from the sprite form the range each particle's start colour is
		// picked from. sr must be non-null here.
		main.startColor = new ParticleSystem.MinMaxGradient(Utils.GetRandomColor(sr.sprite, ParticleHandler.particleRandom), Utils.GetRandomColor(sr.sprite, ParticleHandler.particleRandom));
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
	}

	// Token: 0x06002B1C RID: 11036 RVA: 0x0017E170 File Offset: 0x0017C370
	internal static void CreateProjectileDeathParticle(Position pos, SpriteRenderer sr)
	{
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

	// Token: 0x06002B1D RID: 11037 RVA: 0x0017E250 File Offset: 0x0017C450
	internal static void CreatePlayerSpawnProjectile(Position pos)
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

	// Token: 0x06002B1E RID: 11038 RVA: 0x0017E298 File Offset: 0x0017C498
	internal static ParticleSystem CreateParticle(string name, Position pos, bool force = false)
	{
		// The returned system stays tracked and goes back to the pool once it stops playing, so
		// callers should not keep using it after that.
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

	// Token: 0x06002B1F RID: 11039 RVA: 0x0017E2E4 File Offset: 0x0017C4E4
	internal static ParticleSystem CreateParticle(string name, Transform parent, Vector2 pos, bool force = false)
	{
		ParticleSystem particleSystem = ParticleHandler.LoadParticle(name, force);
		if (particleSystem == null)
		{
			return null;
		}
		// SetParent keeps the world transform, which changes the local scale under a scaled
		// parent. The scale is reset afterwards so the effect follows the parent's scale.
		particleSystem.transform.SetParent(parent);
		particleSystem.gameObject.MoveLocal(pos);
		particleSystem.gameObject.SetRotation(Map.Rotation);
		particleSystem.gameObject.SetScale(Vector2.one);
		particleSystem.Play();
		ParticleHandler.activeSystems.Add(particleSystem);
		return particleSystem;
	}

	// Token: 0x06002B20 RID: 11040 RVA: 0x0017E34C File Offset: 0x0017C54C
	internal static void Tick()
	{
		// A new list is built instead of removing entries, because List.ForEach throws if the list
		// changes during the loop.
		List<ParticleSystem> newActiveSystems = new List<ParticleSystem>();
		List<ParticleSystem> list;
		ParticleHandler.activeSystems.ForEach(delegate(ParticleSystem system)
		{
			if (!system.isPlaying)
			{
				system.gameObject.transform.SetParent(ParticleHandler.holder.transform);
				system.gameObject.SetScale(Vector3.one);
				system.gameObject.SetActive(false);
				// Unity names instances "<prefab>(Clone)", and stripping the suffix recovers the
				// pool key. An unknown name is logged, and the system is left inactive and no
				// longer tracked.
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

	// Token: 0x06002B21 RID: 11041 RVA: 0x0017E3B0 File Offset: 0x0017C5B0
	internal static void StopAll()
	{
		List<ParticleSystem> list;
		// Unlike Tick, this returns every tracked system to its pool, whether or not it is still
		// playing.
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

	// Token: 0x04002E45 RID: 11845
	private static GameObject holder;

	// Token: 0x04002E46 RID: 11846
	private static System.Random particleRandom;

	// Token: 0x04002E47 RID: 11847
	private static List<ParticleSystem> activeSystems = new List<ParticleSystem>();

	// Token: 0x04002E48 RID: 11848
	private static readonly List<ParticleSystem> hitParticleSystems = new List<ParticleSystem>();

	// Token: 0x04002E49 RID: 11849
	private static readonly List<ParticleSystem> projectileDeathParticleSystems = new List<ParticleSystem>();

	// Token: 0x04002E4A RID: 11850
	private static readonly List<ParticleSystem> playerSpawnSystems = new List<ParticleSystem>();

	// Token: 0x04002E4B RID: 11851
	private static readonly List<ParticleSystem> magicSystems = new List<ParticleSystem>();

	// Token: 0x04002E4C RID: 11852
	private static readonly List<ParticleSystem> portalSystems = new List<ParticleSystem>();

	// Token: 0x04002E4D RID: 11853
	private static readonly List<ParticleSystem> reaperSystems = new List<ParticleSystem>();

	// Token: 0x04002E4E RID: 11854
	private static readonly List<ParticleSystem> customMagicSystems = new List<ParticleSystem>();

	// Token: 0x04002E4F RID: 11855
	private static readonly List<ParticleSystem> healSystems = new List<ParticleSystem>();

	// Token: 0x04002E50 RID: 11856
	private static readonly List<ParticleSystem> instantHealSystems = new List<ParticleSystem>();

	// Token: 0x04002E51 RID: 11857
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
