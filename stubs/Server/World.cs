// Stand-in for the game's server: the worlds, their objects, and what happens in them each tick.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    using Networking;

    class WorldObj
    {
        internal long Id;
        internal ObjDesc Desc;
        internal float X, Y;
        internal int Hp;
        internal ItemInst[] Items;
        internal Client Owner;
        internal PlacedObj Home;
        internal DateTime Since = DateTime.UtcNow;
        internal byte NextBullet;

        // What the clients were last told, to send only what changed.
        internal Dictionary<StatsType, object> Sent = new Dictionary<StatsType, object>();
        internal float SentX, SentY;

        internal Position Pos => new Position(X, Y);

        internal float Dist(float x, float y) => (float)Math.Sqrt((X - x) * (X - x) + (Y - y) * (Y - y));

        internal Dictionary<StatsType, object> Stats()
        {
            if (Owner != null)
                return Owner.Stats();
            Dictionary<StatsType, object> ret = new Dictionary<StatsType, object> { [StatsType.Name] = Desc.Name, [StatsType.Size] = Desc.Size };
            if (Desc.Enemy)
            {
                ret[StatsType.MaximumHP] = Desc.MaxHitPoints;
                ret[StatsType.Hp] = Hp;
            }
            if (Items != null)
                ret[StatsType.Inventory] = ItemInst.Write(Items, false);
            return ret;
        }

        internal ObjectDef Def() => new ObjectDef { ObjectType = Desc.Type, Stats = new ObjectStats { Id = Id, Pos = Pos, Stats = Stats().ToArray() } };
    }

    class World
    {
        internal static readonly List<World> All = new List<World>();
        static long nextId = 1;

        internal readonly int Id;
        internal readonly WorldDesc Desc;
        internal readonly int W, H;
        readonly ushort[,] tiles;
        readonly Dictionary<IntPosition, ObjectDef> walls = new Dictionary<IntPosition, ObjectDef>();
        internal readonly Dictionary<long, WorldObj> Objects = new Dictionary<long, WorldObj>();
        internal readonly Dictionary<(long, byte), int> EnemyBullets = new Dictionary<(long, byte), int>();
        readonly List<(DateTime, PlacedObj)> respawns = new List<(DateTime, PlacedObj)>();
        readonly DateTime started = DateTime.UtcNow;
        int tickId;

        internal World(int id, WorldDesc desc)
        {
            Id = id;
            Desc = desc;
            H = desc.Rows.Count;
            W = desc.Rows[0].Length;
            tiles = new ushort[W, H];
            // The first row is the top of the map.
            for (int r = 0; r < H; r++)
                for (int x = 0; x < W; x++)
                {
                    string[] cell = desc.Legend[desc.Rows[r][x].ToString()];
                    int y = H - 1 - r;
                    tiles[x, y] = Data.Ground(cell[0]);
                    if (cell[1] != null)
                        walls[new IntPosition(x, y)] = new ObjectDef
                        {
                            ObjectType = Data.Object(cell[1]).Type,
                            Stats = new ObjectStats { Id = nextId++, Pos = new Position(x, y), Stats = new KeyValuePair<StatsType, object>[] { new(StatsType.Size, 100) } }
                        };
                }
            foreach (PlacedObj p in desc.Objects)
                Spawn(p);
        }

        internal IEnumerable<Client> Players => Objects.Values.Where(o => o.Owner != null).Select(o => o.Owner).ToList();

        internal Position Spawn() => new Position(Desc.Spawn[0], Desc.Spawn[1]);

        internal long NewId() => nextId++;

        internal bool IsWall(int x, int y) => walls.ContainsKey(new IntPosition(x, y));

        internal bool Passable(Position p)
        {
            int x = (int)Math.Floor(p.X), y = (int)Math.Floor(p.Y);
            return x >= 0 && y >= 0 && x < W && y < H && !Data.Grounds[tiles[x, y]].NoWalk && !IsWall(x, y);
        }

        internal void Broadcast(Message m, Client except = null)
        {
            foreach (Client c in Players)
                if (c != except)
                    c.Send(m);
        }

        // Everything a client entering this world needs: the tiles, the objects (itself among them) and the walls.
        internal Update FullUpdate()
        {
            List<TileData> t = new List<TileData>();
            for (int x = 0; x < W; x++)
                for (int y = 0; y < H; y++)
                    t.Add(new TileData { Tile = tiles[x, y], X = x, Y = y });
            return new Update
            {
                Tiles = t.ToArray(),
                NewObjects = Objects.Values.Select(o => o.Def()).ToArray(),
                RemovedObjectIds = new long[0],
                NewStatics = walls.Values.ToArray(),
                RemovedStatics = new IntPosition[0]
            };
        }

        static Update Change(WorldObj added, long removed)
        {
            return new Update
            {
                Tiles = new TileData[0],
                NewObjects = added == null ? new ObjectDef[0] : new[] { added.Def() },
                RemovedObjectIds = added == null ? new[] { removed } : new long[0],
                NewStatics = new ObjectDef[0],
                RemovedStatics = new IntPosition[0]
            };
        }

        internal void Add(WorldObj o)
        {
            Objects[o.Id] = o;
            o.Sent = o.Stats();
            o.SentX = o.X;
            o.SentY = o.Y;
            Broadcast(Change(o, 0), o.Owner);
        }

        internal void Remove(WorldObj o)
        {
            if (Objects.Remove(o.Id))
                Broadcast(Change(null, o.Id));
        }

        void Spawn(PlacedObj p)
        {
            ObjDesc d = Data.Object(p.Name);
            Add(new WorldObj { Id = NewId(), Desc = d, X = p.X, Y = p.Y, Hp = d.MaxHitPoints, Home = p });
        }

        internal WorldObj AddBag(float x, float y, IEnumerable<ItemInst> items)
        {
            WorldObj bag = new WorldObj { Id = NewId(), Desc = Data.Object("Loot Bag"), X = x, Y = y, Items = new ItemInst[8] };
            int i = 0;
            foreach (ItemInst item in items)
                bag.Items[i++] = item;
            Add(bag);
            return bag;
        }

        // A dead enemy leaves a bag with its loot, as dull gear, and comes back after a while.
        internal void Kill(WorldObj enemy, Client killer)
        {
            Remove(enemy);
            AddBag(enemy.X, enemy.Y, enemy.Desc.Loot.Select(n => ItemInst.Of(n, (byte)(Data.Item(n).Usable ? 0 : 1))));
            respawns.Add((DateTime.UtcNow.AddSeconds(10), enemy.Home));
            killer.OnKill(enemy);
        }

        internal void Tick()
        {
            DateTime now = DateTime.UtcNow;
            foreach (var r in respawns.Where(r => r.Item1 <= now).ToList())
            {
                respawns.Remove(r);
                Spawn(r.Item2);
            }

            foreach (WorldObj o in Objects.Values.ToList())
            {
                if (o.Items != null && (o.Items.All(i => i == null) || now - o.Since > TimeSpan.FromMinutes(2)))
                    Remove(o);
                else if (o.Desc.Enemy && now - o.Since > TimeSpan.FromSeconds(2))
                    EnemyShoot(o, now);
            }

            tickId++;
            List<ObjectStats> statuses = new List<ObjectStats>();
            foreach (WorldObj o in Objects.Values)
            {
                if (tickId % 5 == 0)
                    o.Owner?.Regen();
                Dictionary<StatsType, object> now2 = o.Stats();
                KeyValuePair<StatsType, object>[] changed = now2.Where(kv => !o.Sent.TryGetValue(kv.Key, out object old) || !Same(old, kv.Value)).ToArray();
                if (changed.Length > 0 || o.X != o.SentX || o.Y != o.SentY)
                    statuses.Add(new ObjectStats { Id = o.Id, Pos = o.Pos, Stats = changed });
                o.Sent = now2;
                o.SentX = o.X;
                o.SentY = o.Y;
            }
            Broadcast(new NewTick
            {
                TickId = tickId,
                ServerTime = (long)(now - started).TotalMilliseconds,
                TPS = Program.TicksPerSecond,
                MSPT = (float)(DateTime.UtcNow - now).TotalMilliseconds,
                PlayersInWorld = (ushort)Players.Count(),
                UpdateStatuses = statuses.ToArray(),
                LightLevel = Desc.LightLevel
            });
        }

        static bool Same(object a, object b) => a is byte[] x && b is byte[] y ? x.SequenceEqual(y) : Equals(a, b);

        // Shoots at the nearest player in range, every two seconds.
        void EnemyShoot(WorldObj o, DateTime now)
        {
            WorldObj target = Objects.Values.Where(p => p.Owner != null && p.Dist(o.X, o.Y) < 7).OrderBy(p => p.Dist(o.X, o.Y)).FirstOrDefault();
            if (target == null)
                return;
            o.Since = now;
            JsonItem.CustomProjectile proj = o.Desc.Projectiles[0];
            EnemyBullets[(o.Id, o.NextBullet)] = proj.Damage;
            Broadcast(new EnemyShoot
            {
                OwnerId = o.Id,
                BulletId = o.NextBullet++,
                BulletIndex = 0,
                Angle = (float)Math.Atan2(target.Y - o.Y, target.X - o.X),
                Damage = (ushort)proj.Damage,
                NumShots = 1,
                AngleInc = 0,
                Offset = false
            });
        }
    }
}
