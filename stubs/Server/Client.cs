// Stand-in for the game's server: one game connection on 127.0.0.1:2060 and the answers to its messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace GameServer
{
    using Networking;

    class Client
    {
        readonly TcpClient tcp;
        readonly NetworkStream stream;
        readonly byte[] buffer = new byte[0x40000];
        readonly Dictionary<byte, JsonItem.CustomProjectile> bullets = new Dictionary<byte, JsonItem.CustomProjectile>();
        VaultRequest.SearchData vaultSearch;
        World pendingWorld;

        internal Account Account;
        internal Hero Hero;
        internal World World;
        internal WorldObj Obj;

        internal Client(TcpClient tcp)
        {
            this.tcp = tcp;
            stream = tcp.GetStream();
        }

        internal void Run()
        {
            try
            {
                byte[] header = new byte[5];
                while (true)
                {
                    stream.ReadExactly(header, 0, 5);
                    int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 0));
                    byte[] body = new byte[length];
                    stream.ReadExactly(body, 0, length);
                    if (!Message.Packets.TryGetValue((Message.MessageID)header[4], out Message proto))
                        continue;
                    Message msg = proto.CreateInstance();
                    msg.Read(body);
                    lock (Program.Sync)
                        Handle(msg);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException))
                    Console.WriteLine("tcp error: " + e);
            }
            lock (Program.Sync)
                Leave();
            tcp.Close();
            Console.WriteLine($"tcp {Account?.Name ?? "-"} disconnected");
        }

        internal void Send(Message m)
        {
            try
            {
                int n = m.Write(buffer);
                stream.Write(buffer, 0, n);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                tcp.Close();
            }
        }

        void Handle(Message msg)
        {
            if (msg is Hello hello)
            {
                OnHello(hello);
                return;
            }
            if (Account == null)
                return;
            if (pendingWorld != null)
                switch (msg)
                {
                    case Create m: OnCreate(m); return;
                    case Load m: OnLoad(m); return;
                }
            if (Obj == null)
                return;
            switch (msg)
            {
                case Move m: Obj.X = Hero.X = m.Position.X; Obj.Y = Hero.Y = m.Position.Y; break;
                case PlayerShoot m: OnPlayerShoot(m); break;
                case EnemyHit m: OnEnemyHit(m); break;
                case SquareHit m: OnSquareHit(m); break;
                case PlayerHit m: OnPlayerHit(m); break;
                case UseItem m: OnUseItem(m); break;
                case InvSwap m: OnInvSwap(m); break;
                case InvDrop m: OnInvDrop(m); break;
                case InvClaim m: OnInvClaim(m); break;
                case VaultRequest m: vaultSearch = m.Search; SendVault(); break;
                case InvVault m: OnInvVault(m); break;
                case VaultInv m: OnVaultInv(m); break;
                case PolishItems m: OnPolish(m); break;
                case UsePortal m: OnUsePortal(m); break;
                case Teleport m: OnTeleport(m); break;
                case Escape: Leave(); break;
                case PlayerText m: World.Broadcast(new Text { Name = Account.Name, ObjectId = Obj.Id, Recipient = string.Empty, Message = m.Text, NameColor = 0x8900FF, TextColor = 0xFFFFFF }); break;
                case EditAccountList m: OnEditAccountList(m); break;
                case UseSkill m: OnUseSkill(m); break;
                case SetSkillTree m: OnSetSkillTree(m); break;
                case Paint m: OnPaint(m); break;
            }
        }

        void OnHello(Hello m)
        {
            Account acc = Account.Verify(m.GUID, m.Password);
            Console.WriteLine($"tcp hello {m.GUID} game {m.GameId}: {(acc == null ? "refused" : "ok")}");
            if (acc == null)
            {
                Send(new Failure
                {
                    ErrorId = 8,
                    ErrorDescription = JsonConvert.SerializeObject(new { title = "Login failed", titleColor = 0xFF0000FFu, description = "Incorrect username or password." })
                });
                return;
            }
            Leave();
            Account = acc;
            pendingWorld = m.GameId > 0 && m.GameId < World.All.Count ? World.All[m.GameId] : World.All[0];
            Send(new MapInfo
            {
                Width = (ushort)pendingWorld.W,
                Height = (ushort)pendingWorld.H,
                Name = pendingWorld.Desc.Name,
                Seed = 1000 + pendingWorld.Id,
                AllowTeleport = pendingWorld.Desc.AllowTeleport,
                Music = pendingWorld.Desc.Music,
                MaxPlayers = 50
            });
        }

        void OnCreate(Create m)
        {
            ObjDesc desc = m.ClassType < Data.Objects.Count ? Data.Objects[m.ClassType] : null;
            if (desc?.Class != "Player")
                Send(new Failure { ErrorId = 0, ErrorDescription = "Unknown class." });
            else if (Account.Chars.Count >= Account.MaxChars)
                Send(new Failure { ErrorId = 0, ErrorDescription = "No free character slot." });
            else
            {
                Hero hero = new Hero((ushort)(Account.Chars.Count == 0 ? 1 : Account.Chars.Max(c => c.Id) + 1), desc);
                Account.Chars.Add(hero);
                Enter(hero);
            }
        }

        void OnLoad(Load m)
        {
            Hero hero = Account.Chars.FirstOrDefault(c => c.Id == m.CharacterId);
            if (hero == null)
                Send(new Failure { ErrorId = 0, ErrorDescription = "Character not found." });
            else
                Enter(hero);
        }

        void Enter(Hero hero)
        {
            Leave();
            World = pendingWorld;
            pendingWorld = null;
            Hero = hero;
            bullets.Clear();
            if (hero.World != World.Desc.Name)
            {
                hero.World = World.Desc.Name;
                hero.X = World.Spawn().X;
                hero.Y = World.Spawn().Y;
            }
            Obj = new WorldObj { Id = World.NewId(), Desc = hero.Desc, X = hero.X, Y = hero.Y, Owner = this };
            Send(new CreateSuccess { ObjectID = Obj.Id, CharacterID = hero.Id });
            Send(new SetSkillTree { TreeData = hero.Tree, UnlockedSkills = new byte[0] });
            SendAccountList();
            World.Add(Obj);
            Send(World.FullUpdate());
            Console.WriteLine($"tcp {Account.Name} enters {World.Desc.Name} as {hero.Desc.Name} #{hero.Id} (object {Obj.Id})");
        }

        void Leave()
        {
            if (Obj == null)
                return;
            World.Remove(Obj);
            Obj = null;
            World = null;
        }

        internal Dictionary<StatsType, object> Stats()
        {
            Dictionary<StatsType, int> boosts = Hero.Boosts();
            int B(StatsType k) => boosts.TryGetValue(k, out int v) ? v : 0;
            return new Dictionary<StatsType, object>
            {
                [StatsType.Name] = Account.Name,
                [StatsType.Size] = 100,
                [StatsType.AccountId] = Account.Id,
                [StatsType.MaximumHP] = Hero.MaxHp,
                [StatsType.Hp] = Hero.Hp,
                [StatsType.HpBst] = B(StatsType.MaximumHP),
                // The client adds the boost to MaximumMP itself.
                [StatsType.MaximumMP] = Hero.Base(Hero.Desc.PlayerMagicPoint),
                [StatsType.MP] = Hero.Mp,
                [StatsType.MPBoost] = B(StatsType.MaximumMP),
                [StatsType.Level] = Hero.Level,
                [StatsType.Experience] = Hero.Exp,
                [StatsType.ExperienceGoal] = Hero.ExpGoal,
                [StatsType.Inventory] = ItemInst.Write(Hero.Inventory, false),
                [StatsType.Attack] = Hero.Base(Hero.Desc.PlayerAttack),
                [StatsType.AttackBst] = B(StatsType.Attack),
                [StatsType.Defense] = Hero.Base(Hero.Desc.PlayerDefense),
                [StatsType.DefenseBst] = B(StatsType.Defense),
                [StatsType.Speed] = Hero.Base(Hero.Desc.PlayerSpeed),
                [StatsType.SpeedBst] = B(StatsType.Speed),
                [StatsType.Vitality] = Hero.Base(Hero.Desc.PlayerVitality),
                [StatsType.VitalityBst] = B(StatsType.Vitality),
                [StatsType.Wisdom] = Hero.Base(Hero.Desc.PlayerWisdom),
                [StatsType.WisdomBst] = B(StatsType.Wisdom),
                [StatsType.Dexterity] = Hero.Base(Hero.Desc.PlayerDexterity),
                [StatsType.DexterityBst] = B(StatsType.Dexterity),
                [StatsType.Silver] = Account.Silver,
                [StatsType.BigColors] = Hero.BigColor,
                [StatsType.SmallColors] = Hero.SmallColor,
            };
        }

        // Once a second: health and mana come back with vitality and wisdom.
        internal void Regen()
        {
            Hero.Hp = Math.Min(Hero.MaxHp, Hero.Hp + 1 + Hero.Base(Hero.Desc.PlayerVitality) / 10);
            Hero.Mp = Math.Min(Hero.MaxMp, Hero.Mp + 1 + Hero.Base(Hero.Desc.PlayerWisdom) / 10);
        }

        internal void OnKill(WorldObj enemy)
        {
            Hero.Exp += enemy.Desc.Exp;
            while (Hero.Exp >= Hero.ExpGoal && Hero.Level < Hero.MaxLevel)
            {
                Hero.Exp -= Hero.ExpGoal;
                Hero.Level++;
                Hero.Hp = Hero.MaxHp;
                Hero.Mp = Hero.MaxMp;
                World.Broadcast(new Notification { ObjectId = Obj.Id, Text = "Level Up!", Color = new ARGB(0xFF00FF00) });
            }
            Hero.Exp = Math.Min(Hero.Exp, Hero.ExpGoal);
            if (!Hero.QuestDone)
            {
                Hero.QuestDone = true;
                Send(new QuestComplete { PercentDone = 100, Text = "Quest complete: defeat a " + enemy.Desc.Name });
            }
        }

        void OnPlayerShoot(PlayerShoot m)
        {
            ItemInst weapon = Hero.Inventory[0];
            if (weapon?.Desc.Projectiles == null)
                return;
            bullets[m.BulletId] = weapon.Desc.Projectiles[0];
            World.Broadcast(new AllyShoot { BulletId = m.BulletId, OwnerId = Obj.Id, ContainerType = weapon.Type, Angle = m.Angle }, this);
        }

        void OnEnemyHit(EnemyHit m)
        {
            if (!World.Objects.TryGetValue(m.TargetId, out WorldObj enemy) || !enemy.Desc.Enemy || !bullets.TryGetValue(m.BulletId, out var proj))
                return;
            if (!proj.MultiHit)
                bullets.Remove(m.BulletId);
            enemy.Hp -= proj.Damage;
            World.Broadcast(new Damage { TargetId = enemy.Id, Dmg = (ushort)proj.Damage, Pierce = proj.ArmorPiercing });
            if (enemy.Hp <= 0)
                World.Kill(enemy, this);
        }

        void OnSquareHit(SquareHit m)
        {
            if (World.IsWall(m.Square.X, m.Square.Y) && bullets.Remove(m.BulletId, out var proj))
                World.Broadcast(new ObjectDamage { Tile = m.Square, Damage = (ushort)proj.Damage });
        }

        void OnPlayerHit(PlayerHit m)
        {
            if (!World.EnemyBullets.Remove((m.ObjectId, m.BulletId), out int damage))
                return;
            int dealt = Math.Max(damage - Hero.Defense, damage * 15 / 100);
            Hero.Hp -= dealt;
            World.Broadcast(new Damage { TargetId = Obj.Id, Dmg = (ushort)dealt, Pierce = false });
            World.Broadcast(new ShowEffect { EffectType = EffectType.Flash, TargetId = Obj.Id, PosA = new Position(8, 0.3f), PosB = Position.Zero, Color = new ARGB(0xFFFF0000) });
            if (Hero.Hp > 0)
                return;
            // Defeated: back to the world's start, healed.
            Hero.Hp = Hero.MaxHp;
            Obj.X = Hero.X = World.Spawn().X;
            Obj.Y = Hero.Y = World.Spawn().Y;
            Send(new GoTo { ObjectId = Obj.Id, Position = Obj.Pos });
            World.Broadcast(new Notification { ObjectId = Obj.Id, Text = "Defeated!", Color = new ARGB(0xFFFF0000) });
        }

        // The player's own inventory, or a bag within reach.
        ItemInst[] Container(long id)
        {
            if (id == Obj.Id)
                return Hero.Inventory;
            if (World.Objects.TryGetValue(id, out WorldObj o) && o.Items != null && o.Dist(Obj.X, Obj.Y) <= 2)
                return o.Items;
            return null;
        }

        // The four equipment slots take only the class's slot types.
        bool Fits(ItemInst[] inv, int slot, ItemInst item) => item == null || inv != Hero.Inventory || slot >= 4 || Hero.Desc.SlotTypes[slot] == item.Desc.Type;

        void OnUseItem(UseItem m)
        {
            ItemInst[] inv = Container(m.SlotObject.ObjectId);
            ItemInst item = inv != null && m.SlotObject.SlotId < inv.Length ? inv[m.SlotObject.SlotId] : null;
            if (item == null || !item.Desc.Consumable)
                return;
            inv[m.SlotObject.SlotId] = null;
            foreach (EffectDesc e in item.Desc.ActivateEffects ?? new List<EffectDesc>())
                if (e.Effect == "Heal")
                {
                    int before = Hero.Hp;
                    Hero.Hp = Math.Min(Hero.MaxHp, Hero.Hp + e.Amount);
                    World.Broadcast(new ShowEffect { EffectType = EffectType.Heal, TargetId = Obj.Id, PosA = Position.Zero, PosB = Position.Zero, Color = new ARGB(0xFF00FF00) });
                    World.Broadcast(new Notification { ObjectId = Obj.Id, Text = "+" + (Hero.Hp - before), Color = new ARGB(0xFF00FF00) });
                }
        }

        void OnInvSwap(InvSwap m)
        {
            ItemInst[] a = Container(m.SlotObject1.ObjectId), b = Container(m.SlotObject2.ObjectId);
            int sa = m.SlotObject1.SlotId, sb = m.SlotObject2.SlotId;
            if (a == null || b == null || sa >= a.Length || sb >= b.Length || !Fits(a, sa, b[sb]) || !Fits(b, sb, a[sa]))
                return;
            (a[sa], b[sb]) = (b[sb], a[sa]);
        }

        void OnInvDrop(InvDrop m)
        {
            ItemInst item = m.SlotId < 32 ? Hero.Inventory[m.SlotId] : null;
            if (item == null)
                return;
            Hero.Inventory[m.SlotId] = null;
            WorldObj bag = World.Objects.Values.FirstOrDefault(o => o.Items != null && o.Dist(Obj.X, Obj.Y) < 1 && o.Items.Contains(null));
            if (bag == null)
                World.AddBag(Obj.X, Obj.Y, new[] { item });
            else
                bag.Items[Array.IndexOf(bag.Items, null)] = item;
        }

        void OnInvClaim(InvClaim m)
        {
            ItemInst[] bag = m.ContainerId == Obj.Id ? null : Container(m.ContainerId);
            if (bag == null)
                return;
            for (int i = 0; i < bag.Length; i++)
            {
                if (bag[i] == null || (m.SlotId != -1 && m.SlotId != i))
                    continue;
                int free = Array.IndexOf(Hero.Inventory, null, 4);
                if (free < 0)
                    return;
                Hero.Inventory[free] = bag[i];
                bag[i] = null;
            }
        }

        // One page of the vault, filtered by the last search; the last VaultLocked places of a page are locked.
        void SendVault()
        {
            string term = vaultSearch.SearchTerm ?? string.Empty;
            List<ItemInst> found = Account.Vault.Where(i => i.Desc.Name.Contains(term, StringComparison.OrdinalIgnoreCase)).ToList();
            int perPage = 55 - Account.VaultLocked;
            int pages = Math.Max(1, (found.Count + perPage - 1) / perPage);
            int page = Math.Clamp((int)vaultSearch.Page, 1, pages);
            Send(new VaultResult
            {
                newInv = ItemInst.Write(found.Skip((page - 1) * perPage).Take(perPage).ToList(), true),
                pages = (byte)pages,
                lockedAmount = (byte)Account.VaultLocked
            });
        }

        void OnInvVault(InvVault m)
        {
            ItemInst item = m.SlotId < 32 ? Hero.Inventory[m.SlotId] : null;
            if (item == null)
                return;
            Hero.Inventory[m.SlotId] = null;
            Account.Vault.Add(item);
            SendVault();
        }

        void OnVaultInv(VaultInv m)
        {
            int index = Account.Vault.FindIndex(i => i.UUID == m.UUID);
            if (index < 0 || m.SlotId >= 32 || !Fits(Hero.Inventory, m.SlotId, Account.Vault[index]))
                return;
            ItemInst old = Hero.Inventory[m.SlotId];
            Hero.Inventory[m.SlotId] = Account.Vault[index];
            if (old == null)
                Account.Vault.RemoveAt(index);
            else
                Account.Vault[index] = old;
            SendVault();
        }

        // Polishes every dull item (level 0) for 10 silver; the texts are the ones the client's dialog knows.
        void OnPolish(PolishItems m)
        {
            if (!World.Objects.TryGetValue(m.BlacksmithId, out WorldObj smith) || smith.Desc.Name != "Old Blacksmith")
                return;
            List<ItemInst> dull = Hero.Inventory.Where(i => i != null && i.Level == 0).ToList();
            string result = dull.Count == 0 ? "No Polishable Items" : Account.Silver < 10 ? "Insufficient Funds" : string.Empty;
            if (result.Length == 0)
            {
                Account.Silver -= 10;
                dull.ForEach(i => i.Level = 1);
            }
            Send(new Result { Success = result.Length == 0, Message = result });
        }

        void OnUsePortal(UsePortal m)
        {
            if (!World.Objects.TryGetValue(m.ObjectId, out WorldObj portal) || portal.Desc.Class != "Portal" || portal.Dist(Obj.X, Obj.Y) > 3)
                return;
            World target = World.All.FirstOrDefault(w => w.Desc.Name == portal.Desc.DungeonName);
            if (target == null)
                return;
            Leave();
            Send(new Reconnect { Name = target.Desc.Name, GameId = target.Id });
        }

        void OnTeleport(Teleport m)
        {
            if (!World.Objects.TryGetValue(m.ObjectId, out WorldObj target) || target.Owner == null || target == Obj)
                return;
            if (!World.Desc.AllowTeleport)
            {
                Send(new Text { Name = string.Empty, ObjectId = -1, Recipient = string.Empty, Message = "You cannot teleport in this world.", NameColor = 0xFF0000, TextColor = 0xFF0000 });
                return;
            }
            Obj.X = Hero.X = target.X;
            Obj.Y = Hero.Y = target.Y;
            Send(new GoTo { ObjectId = Obj.Id, Position = Obj.Pos });
        }

        void SendAccountList() => Send(new AccountList { LockedIds = Account.Locked.ToArray(), IgnoredIds = Account.Ignored.ToArray() });

        // List 0 locks a player, any other ignores one; a second request undoes the first.
        void OnEditAccountList(EditAccountList m)
        {
            List<int> list = m.AccountListId == 0 ? Account.Locked : Account.Ignored;
            if (!list.Remove(m.AccountId))
                list.Add(m.AccountId);
            SendAccountList();
        }

        int SkillPoints(IEnumerable<Skill> skills) => Hero.Level / 5 * 2 - skills.Sum(s => s.SkillPointCost);

        bool Usable(Skill s) => s.UsableClasses != null && s.UsableClasses.Any(c => c.ToString() == Hero.Desc.Name);

        // Kept only if every skill is the class's, its requirements (if any) are in the tree, and the points suffice.
        void OnSetSkillTree(SetSkillTree m)
        {
            HashSet<Skill> skills = SkillTree.Read(m.TreeData);
            if (skills.All(s => Usable(s) && (s.Requirements.Length == 0 || s.Requirements.Any(r => skills.Contains(Data.Skills[r])))) && SkillPoints(skills) >= 0)
                Hero.Tree = SkillTree.Write(skills);
        }

        void OnUseSkill(UseSkill m)
        {
            if (!Data.Skills.TryGetValue(m.Skill, out Skill skill) || !Hero.Skills().Contains(skill) || Hero.Mp < skill.ManaCost)
                return;
            foreach (Structures.ActivateEffect e in skill.ActivateEffects ?? new Structures.ActivateEffect[0])
            {
                if (e.Effect == Structures.ActivateEffects.Teleport)
                {
                    if (!World.Passable(m.Position) || Obj.Dist(m.Position.X, m.Position.Y) > e.MaximumDistance + 1)
                        return;
                    Obj.X = Hero.X = m.Position.X;
                    Obj.Y = Hero.Y = m.Position.Y;
                    Send(new GoTo { ObjectId = Obj.Id, Position = Obj.Pos });
                }
                else if (e.Effect == Structures.ActivateEffects.Shoot && skill.Projectile != null)
                {
                    bullets[m.BulletId] = skill.Projectile;
                    World.Broadcast(new SkillShoot { BulletId = m.BulletId, OwnerId = Obj.Id, Skill = skill.Type, StartingPos = m.Position, Angle = m.Angle, Damage = (short)skill.Projectile.Damage }, this);
                }
            }
            Hero.Mp -= skill.ManaCost;
        }

        void OnPaint(Paint m)
        {
            int rgb = m.Color.R << 16 | m.Color.G << 8 | m.Color.B;
            switch (m.Request)
            {
                case Paint.Type.SetBig: Hero.BigColor = rgb; break;
                case Paint.Type.SetSmall: Hero.SmallColor = rgb; break;
                case Paint.Type.RemoveBig: Hero.BigColor = -1; break;
                case Paint.Type.RemoveSmall: Hero.SmallColor = -1; break;
            }
        }
    }
}
