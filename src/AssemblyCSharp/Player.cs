/*
 * Represents the locally controlled player: it copies server stat updates into its own properties,
 * refreshes the equipment, inventory, vault, bar and post-effect displays after each update, and
 * turns fire input into locally spawned bullets plus PlayerShoot messages. Shoot and OnHit draw
 * from one random generator seeded from the map seed, so multishot and evasion rolls share a
 * single sequence. Each frame, Tick crossfades music on one named map according to the tile under
 * the player, then runs the base tick. The constructor connects the player to the display
 * singletons before its first OnUpdate, because that update refreshes them.
 */
global using AssemblyCSharp;
using Networking;
using System;
using System.Linq;
using UnityEngine;

namespace AssemblyCSharp
{
    internal sealed class Player : ServerPlayer, IContainer
    {
        internal Position LastPacket;

        internal int MaxMP { get; private set; }
        internal int MPBoost { get; private set; }
        internal int MP { get; private set; }
        internal int Level { get; private set; }
        internal int Experience { get; private set; }
        internal int ExperienceGoal { get; private set; }
        internal int Silver { get; private set; }
        internal int BigColor { get; private set; }
        internal int SmallColor { get; private set; }
        internal bool IgnoreGroundSpeed { get; private set; }

        /// <summary>
        /// Seeded from the map seed. Shoot and OnHit both advance it, so each roll depends on how
        /// many rolls this instance has already made.
        /// </summary>
        private readonly System.Random random;
        private readonly EquipmentDisplay equipmentDisplay;

        /// <summary>
        /// Id for the next bullet this player fires. Because it is a byte, it wraps from 255 back
        /// to 0 after 256 shots.
        /// </summary>
        private byte nextBulletId = 0;

        internal Player(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats, objectDesc, manager, false)
        {
            // Gives the player a 20 by 20 collider on its child object, which Dispose destroys
            // again.
            Child.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 0f);
            random = new System.Random(manager.Map.Info.Seed);
            LastPacket = new Position(0f, 0f);
            equipmentDisplay = new EquipmentDisplay(this);

            // The display singletons must know this player before OnUpdate below refreshes them.
            // For the same reason equipmentDisplay is created first, since OnUpdate calls it.
            InventoryDisplay.GetInstance.SetPlayer(this);
            VaultDisplay.GetInstance.SetPlayer(this);

            OnUpdate(Stats);
            // Snaps both the child transform and RenderedPosition to the starting position, since
            // RenderPosition does nothing for this class.
            Child.transform.position = RenderedPosition = Position;

            // The loader is notified last, once the player is fully set up.
            Manager.GameLoader.OnPlayerCreated(this);
        }

        /// <summary>
        /// The base class handles its own stats first, then each key listed below is copied into a
        /// property. Values must be boxed ints, or the casts throw InvalidCastException. Keys not
        /// listed, and Sink, are ignored.
        /// </summary>
        internal override void OnUpdate(ObjectStats stat)
        {
            base.OnUpdate(stat);
            for (int i = 0; i < stat.Stats.Length; i++)
            {
                object value = stat.Stats[i].Value;
                switch (stat.Stats[i].Key)
                {
                    case StatsType.MaxMP:
                        MaxMP = (int)value;
                        break;

                    case StatsType.MPBoost:
                        MPBoost = (int)value;
                        break;

                    case StatsType.MP:
                        MP = (int)value;
                        break;

                    case StatsType.Level:
                        Level = (int)value;
                        break;

                    case StatsType.Experience:
                        Experience = (int)value;
                        break;

                    case StatsType.ExperienceGoal:
                        ExperienceGoal = (int)value;
                        break;

                    case StatsType.Silver:
                        // Silver also pushes the new amount to the silver display before storing
                        // it.
                        Manager.SilverDisplay.SetAmount(((int)value), true);
                        Silver = ((int)value);
                        break;

                    case StatsType.BigColors:
                        BigColor = ((int)value);
                        break;

                    case StatsType.SmallColors:
                        SmallColor = ((int)value);
                        break;

                    case StatsType.Sink: break;
                }
            }

            // Every display is refreshed after every stat update, whichever keys changed.
            equipmentDisplay.OnUpdate();
            InventoryDisplay.GetInstance.OnUpdate();
            VaultDisplay.GetInstance.OnUpdate(this);
            HealthBarManager.OnUpdate(this);
            ManaBarManager.OnUpdate(this);
            LevelBarManager.OnUpdate(this);
            PostEffects.GetInstance.OnUpdate(this);

            // Recomputed on each update from inventory slot 3. It is true only while that slot
            // holds an item with exactly this name.
            IgnoreGroundSpeed = Inventory[3] != null && Inventory[3].BaseItem.Name == "Ocean Artifact";
        }

        internal override void OnGoTo(GoTo packet)
        {
            base.OnGoTo(packet);
            Child.transform.position = RenderedPosition = Position;
        }

        /// <summary>
        /// Each frame this advances the equipment display and, on the one map named below,
        /// crossfades four music tracks by the tile under the rendered position. base.Tick runs
        /// last.
        /// </summary>
        internal override void Tick()
        {
            equipmentDisplay.Tick();

            if (Manager.Map.Info.Name == "Gilgor's Realm")
            {
                // Each tile group raises one track by deltaTime / 3 and lowers the other three by
                // the same amount, clamped to 0..1, so a full fade takes three seconds. At 60 fps
                // each frame moves a volume by about 0.0056. Tiles not listed leave the volumes
                // unchanged.
                switch (Manager.Map.GetTile(RenderedPosition).Name)
                {
                    case "Beach Sand":
                    case "Not Flowing Sand":
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] + Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.UpdateVolume();
                        break;

                    case "Jungle Grass":
                    case "Forest Grass":
                    case "Swamp Grass":
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] + Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.UpdateVolume();
                        break;

                    case "Dead Grass":
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] + Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.UpdateVolume();
                        break;

                    case "Mountain Rock":
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Low] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Grass] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.DeepJungle] - Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] = Mathf.Clamp(AudioHandler.musicVolumes[(int)AudioHandler.SongTypes.Rim] + Time.deltaTime / 3f, 0f, 1f);
                        AudioHandler.UpdateVolume();
                        break;
                }
            }

            base.Tick();
        }

        /// <summary>
        /// Fires the item in inventory slot 0 toward angle, in radians. It returns false and sends
        /// nothing when the slot is empty or the item has no projectiles. Otherwise every bullet
        /// uses the item's first projectile.
        /// </summary>
        internal bool Shoot(float angle)
        {
            if (Inventory[0] == null || Inventory[0].BaseItem.Projectiles.Count < 1)
                return false;

            float arcGap = Inventory[0].BaseItem.ArcGap * Mathf.Deg2Rad;
            int shots = Inventory[0].BaseItem.Shots;

            // Only the highest owned multishot tier is rolled. Next(1, 101) gives 1..100, so tiers
            // 5 down to 1 trigger 50, 30, 14, 6 and 2 percent of the time. A trigger halves the
            // arc gap and triples the shots: 2 shots 10 degrees apart become 6 shots 5 degrees
            // apart.
            if (SkillTreeUI.HasSkill(SkillTree.SkillType.Multishot1))
            {
                if (SkillTreeUI.HasSkill(SkillTree.SkillType.Multishot5))
                {
                    if (random.Next(1, 101) <= 50)
                    {
                        arcGap /= 2;
                        shots *= 3;
                    }
                }
                else if (SkillTreeUI.HasSkill(SkillTree.SkillType.Multishot4))
                {
                    if (random.Next(1, 101) <= 30)
                    {
                        arcGap /= 2;
                        shots *= 3;
                    }
                }
                else if (SkillTreeUI.HasSkill(SkillTree.SkillType.Multishot3))
                {
                    if (random.Next(1, 101) <= 14)
                    {
                        arcGap /= 2;
                        shots *= 3;
                    }
                }
                else if (SkillTreeUI.HasSkill(SkillTree.SkillType.Multishot2))
                {
                    if (random.Next(1, 101) <= 6)
                    {
                        arcGap /= 2;
                        shots *= 3;
                    }
                }
                else
                {
                    if (random.Next(1, 101) <= 2)
                    {
                        arcGap /= 2;
                        shots *= 3;
                    }
                }
            }
            
            // Centers the fan on angle. With 3 shots and a 0.2 rad gap, the bullets leave at angle
            // - 0.2, angle and angle + 0.2.
            float bulletAngle = angle - arcGap * ((shots - 1) / 2f);
            for (int i = 0; i < shots; i++)
            {
                // Each bullet starts 0.9 units from the player along its own direction.
                Position bulletPosition = RenderedPosition + new Position(0.9f * Mathf.Cos(bulletAngle), 0.9f * Mathf.Sin(bulletAngle));
                CameraScript.CurrentNetwork.SendMessage(new PlayerShoot
                {
                    BulletId = nextBulletId,
                    Angle = bulletAngle,
                    Position = bulletPosition
                });

                // The local bullet gets the same id as the PlayerShoot message just sent for it.
                Shoot(nextBulletId, Inventory[0].BaseItem.Projectiles[0], bulletAngle, bulletPosition);
                bulletAngle += arcGap;
                nextBulletId++;
            }

            AudioHandler.PlayPitchedSound("Fantasy/Weapon UI 10", 1.75f);
            return true;
        }

        /// <summary>
        /// Fires one given projectile without reading the inventory or sending PlayerShoot, and
        /// returns the bullet id it used.
        /// </summary>
        internal byte Shoot(JsonItem.CustomProjectile proj, float angle, Position pos)
        {
            byte ret = nextBulletId;

            Shoot(nextBulletId, proj, angle, pos);
            nextBulletId++;

            AudioHandler.PlayPitchedSound("Fantasy/Weapon UI 10", 1.75f);
            return ret;
        }

        internal override bool OnHit(Projectile proj)
        {
            // Evasion is a percentage from 1 to 100 taken from the EVA stat; 100 or more always
            // dodges, 0 or less never does. A dodge sends nothing to the server.
            if (random.Next(1, 101) <= StatUtils.GetStats(this, (int)StatUtils.PlayerStats.EVA))
            {
                ApplyNotification("Evaded", GameColors.HP_GREEN, false);
                return false;
            }

            // The server is told only when the base class reports a hit. The message carries the
            // projectile's owner object id and bullet id from its Id pair.
            if (base.OnHit(proj))
            {
                CameraScript.CurrentNetwork.SendMessage(new PlayerHit
                {
                    ObjectId = proj.Id.Item1,
                    BulletId = proj.Id.Item2
                });
                AudioHandler.PlaySound("PlayerHurt");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing, because the child transform is placed directly in the constructor and in
        /// OnGoTo.
        /// </summary>
        protected override void RenderPosition()
        {
        }

        /// <summary>
        /// Removes the collider added in the constructor and drops the inventory before the base
        /// class disposes the rest.
        /// </summary>
        public override void Dispose()
        {
            UnityEngine.Object.Destroy(Child.GetComponent<BoxCollider>());
            Inventory = null;
            equipmentDisplay.Dispose();
            base.Dispose();
        }
    }
}
