/*
 * Keeps the latest lists of ignored and locked account ids sent by the server and answers
 * membership lookups against them. HandlePacket replaces both arrays whole with each packet. Until
 * the first packet arrives both arrays are null and every lookup returns false. Each lookup is a
 * linear scan of its array.
 */
using UnityEngine;

namespace Networking
{
    internal sealed class AccountListHandler : MessageHandlers<AccountList>
    {
        private static int[] ignored;
        private static int[] locked;

        public override Message.MessageID ID { get { return Message.MessageID.ACCOUNTLIST; } }

        protected override void HandlePacket(AccountList packet, GameManager manager)
        {
            ignored = packet.IgnoredIds;
            locked = packet.LockedIds;
        }

        internal static bool AccountLocked(int accountId)
        {
            if (locked == null)
                return false;
            for (int i = 0; i < locked.Length; i++) 
                if (locked[i] == accountId) 
                    return true;
            return false;
        }

        /// <summary>
        /// Same scan as AccountLocked, but keyed by the player's AccountId.
        /// </summary>
        internal static bool PlayerLocked(ServerPlayer player)
        {
            if (locked == null)
                return false;
            for (int i = 0; i < locked.Length; i++)
                if (locked[i] == player.AccountId)
                    return true;
            return false;
        }

        /// <summary>
        /// Reads the ignored list, not the locked one, so blocking and locking are tracked
        /// separately.
        /// </summary>
        internal static bool PlayerBlocked(ServerPlayer player)
        {
            if (ignored == null)
                return false;
            for (int i = 0; i < ignored.Length; i++)
                if (ignored[i] == player.AccountId)
                    return true;
            return false;
        }
    }
}
