/*
 * One shared instance collects the world name, the class played, the player counts and a session
 * start time from network events. After each change it pushes the whole presence to the Discord
 * client.
 */
using System;
using Networking;

/// <summary>
/// Rich presence: the world, the class played and the players in the world, handed to Discord's
/// client whenever one of them changes.
/// </summary>
internal sealed class DiscordController
{
    internal static readonly DiscordController GetInstance = new DiscordController();

    private readonly Discord.DiscordClient client = new Discord.DiscordClient();

    private string world;
    private string playerClass;
    private int players;
    private int maxPlayers;
    private long startTimestamp;

    internal void OnWorldConnect(string worldName)
    {
        world = worldName;
        // Joining a world resets the count and restarts the elapsed-time clock.
        players = 0;
        startTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        UpdatePresence();
    }

    internal void OnMapInfo(MapInfo packet)
    {
        world = packet.Name;
        maxPlayers = packet.MaxPlayers;
        UpdatePresence();
    }

    internal void OnPlayerAdded(ObjectDescription desc)
    {
        playerClass = desc.Name;
        UpdatePresence();
    }

    internal void OnNewTick(NewTick packet)
    {
        // Ticks repeat the count, so only a change is passed on.
        if (packet.PlayersInWorld == players)
            return;
        players = packet.PlayersInWorld;
        UpdatePresence();
    }

    private void UpdatePresence()
    {
        // Until OnPlayerAdded sets a class, the state reads Loading.
        client.SetPresence("In " + world, playerClass == null ? "Loading" : "Playing as " + playerClass, players, maxPlayers, startTimestamp);
    }
}
