/*
 * Represents a player character whose state arrives from the server. OnUpdate decodes the stat
 * key/value pairs into the inventory, base-stat and boost arrays, the account id and the outfit
 * colours on the player shader. It then turns on a red flash when health is low. Tick swaps in a
 * sinking sprite while the player stands on a liquid tile. Players that are not the local Player
 * subclass also get a small name label.
 */
using System;
using UnityEngine;

internal class ServerPlayer : Character, IDisposable, IContainer
{
    /// <summary>
    /// Shader property ids are resolved once and shared, so material updates skip the string
    /// lookup.
    /// </summary>
    private readonly static int bigColorHash = Shader.PropertyToID("_BigColor");
    private readonly static int useBigColorHash = Shader.PropertyToID("_UseBigColor");
    private static readonly int smallColorHash = Shader.PropertyToID("_SmallColor");
    private static readonly int useSmallColorHash = Shader.PropertyToID("_UseSmallColor");
    private static readonly int flashRateHash = Shader.PropertyToID("_FlashRate");
    private static readonly int flashColorHash = Shader.PropertyToID("_FlashColor");

    internal int AccountId;

    internal override bool CanAppear()
    {
        return true;
    }

    /// <summary>
    /// Player material, which exposes the outfit colour and flash properties that OnUpdate sets.
    /// </summary>
    protected override Material Material()
    {
        return CameraScript.GetInstance.PlayerMaterial;
    }

    // stats
    public Item[] Inventory { get; set; }
    /// <summary>
    /// Index order is Hp, Mp, Attack, Defense, Speed, Vitality, Wisdom, Dexterity, then PetId at 8;
    /// Boosts uses the same indices 0 to 7.
    /// </summary>
    public int[] PlayerStats = new int[9];
    /// <summary>
    /// Nine slots like PlayerStats, but OnUpdate writes only indices 0 to 7.
    /// </summary>
    public int[] Boosts = new int[9];

    /// <summary>
    /// The base constructor may already call the overridden OnUpdate. This works because C# runs
    /// field initialisers, including the stat arrays, before the base constructor. The label is
    /// shrunk and moved below the sprite.
    /// </summary>
    internal ServerPlayer(ObjectStats stats, ObjectDescription objectDesc, GameManager manager, bool doOnUpdate = true)
        : base(stats, objectDesc, manager, doOnUpdate)
    {
        if (!(this is Player))
        {
            AddName();
            NameText.gameObject.SetScale(0.5f, 0.5f);
            NameText.gameObject.MoveLocal(0, -1.1f);
        }
    }

    /// <summary>
    /// Only keys present in this update are applied; absent stats keep their previous values.
    /// </summary>
    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        for (var i = 0; i < stat.Stats.Length; i++)
        {
            var value = stat.Stats[i].Value;
            switch (stat.Stats[i].Key)
            {
                case StatsType.Inventory:
                    // The whole inventory is replaced from the packed value on each update that
                    // carries it.
                    Inventory = Item.Read(value, Manager.GameData, false);
                    break;
                case StatsType.Attack: PlayerStats[(int)StatUtils.PlayerStats.ATK] = (int)value; break;
                case StatsType.AttackBst: Boosts[(int)StatUtils.PlayerStats.ATK] = (int)value; break;
                case StatsType.Defense: PlayerStats[(int)StatUtils.PlayerStats.DEF] = (int)value; break;
                case StatsType.DefenseBst: Boosts[(int)StatUtils.PlayerStats.DEF] = (int)value; break;
                case StatsType.Speed: PlayerStats[(int)StatUtils.PlayerStats.SPD] = (int)value; break;
                case StatsType.SpeedBst: Boosts[(int)StatUtils.PlayerStats.SPD] = (int)value; break;
                case StatsType.Dexterity: PlayerStats[(int)StatUtils.PlayerStats.DEX] = (int)value; break;
                case StatsType.DexterityBst: Boosts[(int)StatUtils.PlayerStats.DEX] = (int)value; break;
                case StatsType.Hp: PlayerStats[(int)StatUtils.PlayerStats.HP] = (int)value; break;
                case StatsType.HpBst: Boosts[(int)StatUtils.PlayerStats.HP] = (int)value; break;
                case StatsType.Mp: PlayerStats[(int)StatUtils.PlayerStats.MP] = (int)value; break;
                case StatsType.MpBst: Boosts[(int)StatUtils.PlayerStats.MP] = (int)value; break;
                case StatsType.Vitality: PlayerStats[(int)StatUtils.PlayerStats.VIT] = (int)value; break;
                case StatsType.VitalityBst: Boosts[(int)StatUtils.PlayerStats.VIT] = (int)value; break;
                case StatsType.Wisdom: PlayerStats[(int)StatUtils.PlayerStats.WIS] = (int)value; break;
                case StatsType.WisdomBst: Boosts[(int)StatUtils.PlayerStats.WIS] = (int)value; break;
                case StatsType.PetId: PlayerStats[8] = (int)value; break;

                case StatsType.AccountId: AccountId = (int)value; break;

                // -1 means no custom colour: the shader flag is turned off and the previous colour
                // value is simply left unused.
                case StatsType.OutfitBigColor:
                    {
                        int valueInt = (int)value;
                        if (valueInt != -1)
                        {
                            SpriteChild.material.SetColor(bigColorHash, new RGB(valueInt));
                            SpriteChild.material.SetInt(useBigColorHash, 1);
                        }
                        else
                        {
                            SpriteChild.material.SetInt(useBigColorHash, 0);
                        }
                        break;
                    }
                case StatsType.OutfitSmallColor:
                    {
                        int valueInt = (int)value;
                        if (valueInt != -1)
                        {
                            SpriteChild.material.SetColor(smallColorHash, new RGB(valueInt));
                            SpriteChild.material.SetInt(useSmallColorHash, 1);
                        }
                        else
                        {
                            SpriteChild.material.SetInt(useSmallColorHash, 0);
                        }
                        break;
                    }
            }
        }

        // The float cast avoids integer division: HP 20 of MaxHP 100 gives 0.2, which starts a
        // flash at rate 12. The red is multiplied by 5 to make it brighter. Otherwise the rate is
        // reset to 0.
        if ((float)HP / MaxHP <= 0.2f)
        {
            SpriteChild.material.SetFloat(flashRateHash, 12f);
            SpriteChild.material.SetColor(flashColorHash, Color.red * 5f);

        }
        else
            SpriteChild.material.SetFloat(flashRateHash, 0f);

    }

    /// <summary>
    /// The base Tick runs first so the rendered position used for the tile lookup is current.
    /// </summary>
    internal override void Tick()
    {
        base.Tick();

        if (Manager.Map.GetTile(RenderedPosition).Liquid)
        {
            // The sinking version is derived from whatever sprite is currently shown.
            SpriteChild.sprite = Utils.GetSinkingSprite(SpriteChild.sprite);
        }
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}
