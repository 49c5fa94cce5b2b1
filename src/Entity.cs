/*
 * Base type for map objects: it holds the id, manager, description and the latest stats packet.
 * OnUpdate copies position plus name, size, HP and max HP from each packet and ignores other keys,
 * so values absent from a packet keep their earlier value. OnGoTo moves the entity directly.
 */
using Networking;
using UnityEngine;

internal class Entity
{
    internal readonly long Id;

    internal Position Position { get; private set; }
    internal GameManager Manager { get; private set; }
    internal ObjectStats Stats { get; private set; }
    internal string Name { get; private set; }
    internal int Size { get; private set; }
    internal int HP { get; private set; }
    internal int MaxHP { get; private set; }
    public ObjectDescription ObjectDesc { get; set; }

    /// <summary>
    /// This constructor leaves Stats null and Position at its default.
    /// </summary>
    internal Entity(long id, ObjectDescription objectDesc, GameManager manager)
    {
        Id = id;
        ObjectDesc = objectDesc;
        Manager = manager;
    }

    /// <summary>
    /// Only the id and position come from the packet here; Name, Size and HP stay at defaults until
    /// OnUpdate runs.
    /// </summary>
    internal Entity(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : this(stats.Id, objectDesc, manager)
    {
        Stats = stats;
        Position = stats.Pos;
    }

    internal virtual void OnUpdate(ObjectStats stat)
    {
        Stats = stat;
        Position = stat.Pos;
        for (int i = 0; i < stat.Stats.Length; i++)
        {
            object value = stat.Stats[i].Value;
            // Values are unboxed with (int), so size and HP must arrive as boxed ints or the cast
            // throws.
            switch (stat.Stats[i].Key)
            {
                case StatsType.Name:
                    Name = value.ToString();
                    break;
                case StatsType.Size:
                    Size = (int)value;
                    break;
                case StatsType.Hp:
                    HP = (int)value;
                    break;
                case StatsType.MaxHp:
                    MaxHP = (int)value;
                    break;
            }
        }
    }

    internal virtual void OnGoTo(GoTo packet)
    {
        Position = packet.Position;
    }

    /// <summary>
    /// Does nothing here; Character.Dispose clears its own state and calls this last.
    /// </summary>
    public virtual void Dispose() { }
}
