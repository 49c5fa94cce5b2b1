/*
 * Runs the client's per-frame loop from the camera object. On start it publishes itself and its
 * camera as statics, builds the game manager and starts loading "Nexus". It then replaces any open
 * connection with a new one and sends a Hello carrying the stored credentials and FULL_BUILD. Each
 * frame, Update drains received messages, ticks input, moves the camera onto the player once a
 * movement handler exists, then ticks the map and particles. OnPlayerCreated hands the player to
 * movement and UI handlers, and Disconnect clears the network so Update stops early.
 */
using System;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Transform = UnityEngine.Transform;

public class CameraScript : MonoBehaviour
{
    internal const string BUILD_VERSION = "v1";
    internal const string MINOR_VERSION = "0.0";
    internal const string FULL_BUILD = "v1.0.0";
    /// <summary>
    /// Read once when the class loads; it is null if the variable is not set.
    /// </summary>
    internal static readonly string IP = Environment.GetEnvironmentVariable("GILGOR_HOST");

    [SerializeField]
    private InputHandler input;

    [SerializeField]
    internal Material StaticMaterial;

    [SerializeField]
    internal Material GameEntityMaterial;

    [SerializeField]
    internal Material PlayerMaterial;

    //static values for optimization
    internal static CameraScript GetInstance;
    internal static NetworkHandler CurrentNetwork;
    internal static Camera self;
    internal static float MiniMapViewDistance = 10f;

    /// <summary>
    /// Null until OnPlayerCreated and again after OnReconnect; Update follows the player only while
    /// it is set.
    /// </summary>
    internal static MovementHandler PlayerMovement;
    private static GameManager manager;

    /// <summary>
    /// Consumed at the start of the next Update, which clears it before acting so the scene change
    /// fires once.
    /// </summary>
    internal bool GoToTitleScreen;

    /// <summary>
    /// The first instance becomes the shared one; later instances only log a warning but still
    /// reconnect, closing the connection before, and overwrite the static network and manager.
    /// </summary>
    void Start()
    {
        if (GetInstance == null)
        {
            GetInstance = this;
        }
        else
        {
            Debug.LogWarning("Only one CameraScript should be active at once");
        }
        self = gameObject.GetComponent<Camera>();
        manager = GameManager.Initialize(this);
        LoadingHandler.GetInstance.Load("Nexus", manager);
        CurrentNetwork?.Dispose();
        CurrentNetwork = new NetworkHandler(manager);
        CurrentNetwork.BeginHandling();
        // OnEnable sends an identical Hello, so a field changed here must be changed there too.
        CurrentNetwork.SendMessage(new Hello
        {
            GUID = InterSceneData.Username,
            GameId = -1,
            Password = InterSceneData.Password,
            BuildVersion = FULL_BUILD,
            MapInfo = Array.Empty<byte>()
        });
    }

    /// <summary>
    /// Skips the first enable, because Start has not yet run and self is still null; later
    /// re-enables close any connection left open and open a new one.
    /// </summary>
    private void OnEnable()
    {
        if (self == null)
        {
            return;
        }
        // A receive of the connection closed before may have set the flag as it closed; it
        // concerns no new connection.
        GoToTitleScreen = false;
        LoadingHandler.GetInstance.Load("Nexus", manager);
        CurrentNetwork?.Dispose();
        CurrentNetwork = new NetworkHandler(manager);
        CurrentNetwork.BeginHandling();
        CurrentNetwork.SendMessage(new Hello
        {
            GUID = InterSceneData.Username,
            GameId = -1,
            Password = InterSceneData.Password,
            BuildVersion = FULL_BUILD,
            MapInfo = Array.Empty<byte>()
        });
    }

    void Update()
    {
        // Checked before the null-network return, so the flag still takes effect after Disconnect
        // has cleared CurrentNetwork.
        if (GoToTitleScreen)
        {
            GoToTitleScreen = false;
            InterSceneData.GoToTitleScreen();
        }
        if (CurrentNetwork == null)
        {
            return;
        }
        // Messages are processed first, so input, movement and the map tick in this frame all see
        // state from this frame's packets.
        CurrentNetwork.ProcessMessages();
        input.Tick(manager);
        if (PlayerMovement != null)
        {
            TickPlayerMovement();
        }
        manager.Map.Tick();
        ParticleHandler.Tick();
    }

    private void TickPlayerMovement()
    {
        // A null transform leaves the camera where it was this frame.
        Transform playerTransform = PlayerMovement.Tick();
        if (playerTransform == null)
        {
            return;
        }
        // Only x and y follow the player; z is pinned to -1 instead of copied.
        transform.position = new Vector3(playerTransform.position.x,playerTransform.position.y,-1);
        // Copying the player's rotation makes the whole view turn with the player.
        transform.rotation = playerTransform.rotation;
        if (PlayerPrefs.GetInt("cameraOffset") == 1)
        {
            // Translate works in the camera's own space after the rotation above, so the shift is
            // 3 units along the rotated up axis; at rotation 0 the camera ends at (x, y + 3, -1).
            transform.Translate(new Vector3(0, 3, 0));
        }
    }
    
    internal void OnPlayerCreated(Player player)
    {
        // The movement handler is built first and ticked at once, so the camera snaps to the new
        // player before the next frame.
        PlayerMovement = new MovementHandler(player);
        TickPlayerMovement();
        LoadingHandler.GetInstance.StartAnimation(player);
        StatsButtonHandler.SetOwner(player);
        PlayerListHandler.GetInstance.SetPlayer(player);
        MinimapHandler.GetInstance.SetPlayer(player);
        SkillTreeUI.Set(SetSkillTreeHandler.TreeData, SetSkillTreeHandler.UnlockedSkills, player);
    }

    public void OnInventoryExit()
    {
        InventoryDisplay.GetInstance.Toggle();
    }

    internal void OnReconnect()
    {
        // Stops the camera following until OnPlayerCreated supplies a new handler.
        PlayerMovement = null;
    }

    internal void Disconnect()
    {
        // Expects an open connection; afterwards Update returns right after its title-screen
        // check.
        CurrentNetwork.Dispose();
        CurrentNetwork = null;
    }
}
