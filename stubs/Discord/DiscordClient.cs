// Stand-in for Discord's client (the desktop program showing rich presence): it receives the presence and prints it.
using System;

namespace Discord
{
    public sealed class DiscordClient
    {
        public void SetPresence(string details, string state, int partySize, int partyMax, long startTimestamp)
        {
            Console.WriteLine($"[Discord] {details} | {state} | {partySize}/{partyMax} players | since {startTimestamp}");
        }
    }
}
