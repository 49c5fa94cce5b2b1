/*
 * Base type for every network message and the registry of them. At startup InitMessagePackets
 * builds one prototype per concrete subclass, keyed by ID; the receive path looks a prototype up
 * by the frame's id byte, calls CreateInstance for a fresh object, and Read(byte[]) fills it from
 * the body. On send, Write(byte[]) frames the subclass's body with a length and id header in the
 * caller's buffer. Subclasses supply ID, CreateInstance and the two protected Read and Write
 * halves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Networking
{
    internal abstract class Message
    {
        /// <summary>
        /// FAILURE has no explicit value, so it is 0; every other value is set explicitly, and all
        /// of them are below 256, which the single id byte in each frame requires.
        /// </summary>
        internal enum MessageID
        {
            FAILURE,
            CREATE_SUCCESS = 58,
            CREATE = 48,
            PLAYERSHOOT = 41,
            MOVE = 24,
            PLAYERTEXT = 9,
            TEXT = 34,
            SERVERPLAYERSHOOT = 1,
            DAMAGE = 52,
            UPDATE = 44,
            NOTIFICATION = 20,
            NEWTICK = 31,
            INVSWAP = 64,
            USEITEM = 3,
            SHOWEFFECT = 78,
            HELLO = 86,
            GOTO = 92,
            INVDROP = 97,
            RECONNECT = 68,
            MAPINFO = 28,
            LOAD = 63,
            SETCONDITION = 36,
            TELEPORT = 5,
            USEPORTAL = 23,
            DEATH = 12,
            BUY = 77,
            RESULT = 56,
            AOE = 7,
            PLAYERHIT = 37,
            ENEMYHIT = 94,
            OTHERHIT = 6,
            SQUAREHIT = 59,
            EDITACCOUNTLIST = 87,
            ACCOUNTLIST = 53,
            QUESTOBJID = 4,
            NAMERESULT = 62,
            CREATEGUILD = 11,
            GUILDRESULT = 95,
            GUILDREMOVE = 75,
            GUILDINVITE = 85,
            ALLYSHOOT = 49,
            ENEMYSHOOT = 90,
            REQUESTTRADE = 82,
            TRADEREQUESTED = 51,
            TRADESTART = 74,
            CHANGETRADE = 101,
            TRADECHANGED = 38,
            ACCEPTTRADE = 26,
            CANCELTRADE = 22,
            TRADEDONE = 35,
            TRADEACCEPTED = 100,
            ESCAPE = 16,
            INVITEDTOGUILD = 14,
            JOINGUILD = 67,
            CHANGEGUILDRANK = 81,
            PLAYSOUND = 17,
            RESKIN = 46,

            SWITCH_MUSIC = 150,
            QUEST_COMPLETE = 160,

            REQUESTGAMBLE = 162,
            GAMBLEREQUESTED = 163,
            GAMBLESTART = 164,
            CHANGEGAMBLE = 165,
            GAMBLECHANGED = 166,
            GAMBLECONFIRMED = 167,
            CANCELGAMBLE = 168,
            GAMBLECANCELLED = 169,
            GAMBLEDONE = 170,
            CONFIRMGAMBLE = 171,

            PING = 8,
            PONG = 173,
            TIMECHECK = 174,
            SERVERTIME = 175,

            INVCLAIM = 176,
            INVVAULT = 177,
            POLISH_ITEMS = 178,
            VAULTREQUEST = 179,
            VAULTRESULT = 180,
            VAULTINV = 181,
            OBJECT_DAMAGE = 182,

            PAINT = 183,

            SET_SKILL_TREE = 184,
            USE_SKILL = 185,
            SKILL_SHOOT = 186
        }

        /// <summary>
        /// Filled only by InitMessagePackets; it must run before anything is received, or every
        /// lookup by id fails.
        /// </summary>
        internal static Dictionary<Message.MessageID, Message> Packets = new Dictionary<Message.MessageID, Message>();
        internal abstract MessageID ID { get; }

        /// <summary>
        /// Scans this assembly for non-abstract Message subclasses and creates each with its
        /// parameterless constructor. Dictionary.Add throws on a repeated key, so two subclasses
        /// reporting the same ID, or a second call, end the scan with an exception.
        /// </summary>
        internal static void InitMessagePackets()
        {
            Type messageType = typeof(Message);
            var messageTypes = from x in messageType.Assembly.GetTypes()
                                       where messageType.IsAssignableFrom(x) && x != messageType && !x.IsAbstract
                                       select x;
            int count = 0;
            foreach (var type in messageTypes)
            {
                Message packet = (Message)Activator.CreateInstance(type);
                count++;
                Packets.Add(packet.ID, packet);
            }
            UnityEngine.Debug.Log("Packets: " + count);
        }

        internal abstract Message CreateInstance();
        /// <summary>
        /// Takes the body only, without the 5-byte header, and wraps it in a stream for the
        /// subclass's Read.
        /// </summary>
        internal void Read(byte[] body)
        {
            Read(new NReader(new MemoryStream(body)));
        }
        protected abstract void Read(NReader rdr);
        /// <summary>
        /// The body is serialized into a scratch stream first, because its length must be known
        /// before the header is written. The frame then goes into buff as length, id byte and body:
        /// a 10-byte body returns 15.
        /// </summary>
        internal int Write(byte[] buff)
        {
            MemoryStream data = new MemoryStream();
            NWriter wtr = new NWriter(data);
            Write(wtr);
            var raw = data.ToArray();
            data.Dispose();
            wtr.Dispose();

            // The stream over buff is capped at exactly the frame length, so buff must hold body
            // plus header.
            data = new MemoryStream(buff, 0, raw.Length + NetworkHandler.HEADER_SIZE);
            wtr = new NWriter(data);
            wtr.Write(raw.Length);
            wtr.Write((byte)ID);
            wtr.Write(raw);
            data.Dispose();
            wtr.Dispose();
            return raw.Length + NetworkHandler.HEADER_SIZE;
        }
        protected abstract void Write(NWriter wtr);

        /// <summary>
        /// GetProperties without flags returns public properties only, so the internal ones most
        /// messages use are left out; a Failure prints as {ErrorId: 3, ErrorDescription: ...}.
        /// </summary>
        public override string ToString()
        {
            var res = new StringBuilder("{");
            var properties = GetType().GetProperties();
            for (var i = 0; i < properties.Length; i++)
            {
                if (i != 0)
                    res.Append(", ");
                res.AppendFormat("{0}: {1}", properties[i].Name, properties[i].GetValue(this, null));
            }
            res.Append("}");
            return res.ToString();
        }
    }
}
