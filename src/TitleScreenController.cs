/*
 * Drives the title screen: on Start it records where every Movable-tagged transform rests on each
 * canvas, then runs the LoadGame coroutine. LoadGame downloads and unpacks the game data,
 * initializes the other subsystems, tries an automatic login with stored credentials and finally
 * shows the start canvas. Every canvas change goes through MoveTo, which places the target
 * canvas's movables off-screen or at rest and sets MovingTo. Update then slides the movables of
 * every active canvas toward the target's first recorded origin each frame, and deactivates the
 * other canvases on arrival. Login state is kept in InterSceneData and PlayerPrefs, and the start
 * canvas's labels and buttons are rewired to match it.
 */
using core.models;
using Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleScreenController:MonoBehaviour
{
    /// <summary>
    /// Names each screen; Awaiting has no canvas in the maps and marks that no slide is in
    /// progress, so Update does nothing while it is set.
    /// </summary>
    public enum TitleScreenCanvas
    {
        Awaiting,
        Start,
        CharacterSelect,
        CharacterCreation,
        Blank,
        Credits,
        Loading
    }

    public Canvas CharacterSelectCanvas;
    public Canvas CharacterCreationCanvas;
    public Canvas BlankCanvas;
    public Canvas CreditCanvas;

    /// <summary>
    /// For each canvas, the rest positions of its Movable transforms in GetMovables order; MoveTo
    /// pairs these by index with a fresh GetMovables call, so the count and order of Movable
    /// children must not change after Start.
    /// </summary>
    private readonly Dictionary<TitleScreenCanvas, List<Vector3>> ComponentOrigins = new Dictionary<TitleScreenCanvas, List<Vector3>>();
    private readonly Dictionary<Canvas, TitleScreenCanvas> canvasToEnum = new Dictionary<Canvas, TitleScreenCanvas>();

    /// <summary>
    /// Offset for an entering canvas is one screen width plus 100, so it starts fully off-screen;
    /// on a 1920-wide screen it starts 2020 units away.
    /// </summary>
    private float SpawnDistance() => Screen.width + 100;
    internal TitleScreenCanvas MovingTo = TitleScreenCanvas.Awaiting;

    [SerializeField]
    private Canvas startCanvas, loadingCanvas;

    public UnityEngine.Tilemaps.Tilemap Stars;

    /// <summary>
    /// Built once, near the end of the data download in LoadGame.
    /// </summary>
    internal static EmbeddedData GameData;
    /// <summary>
    /// Fraction of the remaining gap covered per second in Update; a larger value makes slides
    /// faster.
    /// </summary>
    internal const float ANIMATION_SPEED = 7.5f;
    /// <summary>
    /// Moving is true while a frame's step is larger than one unit; initialized is set once
    /// LoadGame reaches its end.
    /// </summary>
    internal bool Moving, initialized;

    private Dictionary<TitleScreenCanvas, Canvas> enumToCanvas;
    /// <summary>
    /// Text form of the UTF-8 byte order mark; its length is how many characters LoadGame strips
    /// from the front of the server reply.
    /// </summary>
    private static readonly string byteOrderMarkUtf8 = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());

    private void Start()
    {
        // Built here because it reads the inspector-assigned canvases; OnEnable relies on this map
        // being null until Start has run.
        enumToCanvas = new Dictionary<TitleScreenCanvas, Canvas>
        {
            {TitleScreenCanvas.Start, startCanvas},
            {TitleScreenCanvas.CharacterSelect, CharacterSelectCanvas},
            {TitleScreenCanvas.CharacterCreation, CharacterCreationCanvas},
            {TitleScreenCanvas.Blank, BlankCanvas},
            {TitleScreenCanvas.Credits, CreditCanvas},
            {TitleScreenCanvas.Loading, loadingCanvas}
        };
        // All canvases are activated first because GetMovables finds only active children, so the
        // origins must be read while everything is active.
        SetActive(true);
        foreach (KeyValuePair<TitleScreenCanvas, Canvas> entry in enumToCanvas)
        {
            canvasToEnum.Add(entry.Value, entry.Key);
            ComponentOrigins.Add(entry.Key,
                            GetMovables(entry.Value)
                            .ToList()
                            .ConvertAll(x => x.position));
        }
        // Hides every canvas except the loading one, which stays up while LoadGame runs.
        SetActive(false, loadingCanvas);

        SetButtonToLoggedOut();

        // Takes the first instance found, inactive ones included; both handlers are initialized
        // before music is set and before any error dialog can open.
        Resources.FindObjectsOfTypeAll<AudioHandler>()[0].Initialize();
        AudioHandler.SetMusic(new string[] {"FirstSong"});
        Resources.FindObjectsOfTypeAll<QuickDialog>()[0].Initialize();

        StartCoroutine(LoadGame());
    }

    private void OnEnable()
    {
        // OnEnable runs before Start on the first activation, while the map is still null, so
        // setup is left to Start.
        if (enumToCanvas == null) return;
        // On later re-enables, this either jumps straight to character select when the flag is
        // set, or shows only the start canvas.
        if (InterSceneData.EnterSelectScreen)
        {
            InstantSwipe(CharacterSelectCanvas);
        }
        else
        {
            SetActive(false, startCanvas);
        }
    }

    internal IEnumerator LoadGame()
    {
        // Both labels are found by GameObject name; First throws if either one is missing.
        TextMeshProUGUI text = loadingCanvas.GetComponentsInChildren<TextMeshProUGUI>().Where(x => x.gameObject.name == "LoadingText").First();
        TextMeshProUGUI subtext = loadingCanvas.GetComponentsInChildren<TextMeshProUGUI>().Where(x => x.gameObject.name == "LoadingSubtext").First();

        text.color = Color.white;
        text.text = "Loading Reign of Gilgor";
        subtext.text = "Contacting server...";
        //Load game data from server
        UnityWebRequest www = UnityWebRequest.Get("http://" + (CameraScript.IP ?? "203.0.113.52") + ":3000/app/getGameData");
        yield return www.SendWebRequest();

        // On a transport or HTTP failure, the labels are cleared and a retry is offered that
        // restarts this whole coroutine.
        if (www.isNetworkError || www.isHttpError)
        {
            text.text = string.Empty;
            subtext.text = string.Empty;
            QuickDialog.GetInstance.Open("Error", "Cannot access Reign of Gilgor servers.", "Retry", () => StartCoroutine(LoadGame()));
            yield break;
        }
        else
        {
            // A reply containing an Error tag is shown in red with the tags stripped, and loading
            // stops with no retry.
            if (www.downloadHandler.text.Contains("<Error>"))
            {
                text.color = Color.red;
                text.text = www.downloadHandler.text.Replace("<Error>", string.Empty).Replace("</Error>", string.Empty);
                subtext.text = string.Empty;
                yield break;
            }

            try
            {
                // The reply is taken to begin with the byte order mark, which is removed before
                // XML parsing.
                StringReader stringReader = new StringReader(www.downloadHandler.text.Remove(0, byteOrderMarkUtf8.Length));
                XElement serverData = XElement.Load(stringReader);
                // Each section's text is turned into bytes, decompressed, read as ASCII and stored
                // in a static field of EmbeddedData; the constructor below follows these
                // assignments.
                EmbeddedData.OBJECTJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(serverData.Element("Objects").Value)));
                EmbeddedData.GROUNDJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(serverData.Element("Ground").Value)));
                EmbeddedData.ITEMJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(serverData.Element("Items").Value)));
                EmbeddedData.PROJECTILEJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(serverData.Element("Projectiles").Value)));
                EmbeddedData.SKILLJSON = Encoding.ASCII.GetString(Compressor.Decompress(Utils.StringToByteArray(serverData.Element("Skills").Value)));
                stringReader.Dispose();
                GameData = new EmbeddedData(Stars);
            }
            catch (Exception e)
            {
                // Any parse, conversion or decompression failure shows its message in red, logs it
                // and halts loading with no retry.
                text.color = Color.red;
                text.text = e.Message;
                subtext.text = string.Empty;
                Debug.LogError(e);
                yield break;
            }
        }

        //Load packets
        Message.InitMessagePackets();
        MessageHandler.Init();

        //Load skills
        SkillTree.Init();

        //Load all other initializable stuff
        Type initializableType = typeof(IInitializable);
        // Picks every type in the interface's assembly that is assignable to IInitializable,
        // except the interface itself; each is initialized through the first loaded object of that
        // type.
        IEnumerable<Type> types = initializableType.Assembly.GetTypes().Where(x => initializableType.IsAssignableFrom(x) && x != initializableType);
        foreach (Type type in types)
        {
            LoadClass(type, subtext);
        }

        //Generate Starfield
        Stars.GetComponent<StarRandomizer>().CreateStars();

        //Check if player has already logged in
        if (!Utils.IsNullOrWhiteSpace(PlayerPrefs.GetString("validUsername", string.Empty)))
        {
            // This runs only when a username was saved by an earlier login made with save set.
            text.text = "Logging in to Reign of Gilgor";
            subtext.text = string.Empty;
            // Credentials are escaped so reserved characters survive in the query string.
            www = UnityWebRequest.Get("http://" + (CameraScript.IP ?? "203.0.113.52") + ":3000/account/verify?username=" + Uri.EscapeDataString(PlayerPrefs.GetString("validUsername", string.Empty)) + "&password=" + Uri.EscapeDataString(PlayerPrefs.GetString("validPassword", string.Empty)));
            yield return www.SendWebRequest();


            if (www.isNetworkError || www.isHttpError)
            {
                // A failure here also retries the entire load, including the game data download.
                QuickDialog.GetInstance.Open("Error", "Cannot access Reign of Gilgor servers.", "Retry", () => StartCoroutine(LoadGame()));
                yield break;
            }
            else
            {
                if (www.downloadHandler.text.Contains("<Error>"))
                {
                    // Rejected stored credentials are cleared, so the next launch skips this
                    // check.
                    Logout();
                }
                else
                {
                    //Login complete
                    OnLoginComplete(PlayerPrefs.GetString("validUsername", string.Empty), PlayerPrefs.GetString("validPassword", string.Empty), true);
                }
            }
        }
        GC.Collect();
        initialized = true;
        // This is an instant move to the start canvas; the next Update sees a zero gap and hides
        // every other canvas, including the loading canvas.
        InstantSwipe(startCanvas);
    }

    private void LoadClass(Type type, TextMeshProUGUI output)
    {
        // The search covers loaded objects, inactive ones included, so a disabled component is
        // still found.
        UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(type);

        if (objects.Length == 0)
        {
            Debug.LogError(string.Format("Cannot find class {0} while loading the game", type));
            return;
        }

        (objects[0] as IInitializable).Initialize();
        // The subtext ends up naming the last type initialized.
        output.text = string.Format("Initializing {0}", type);
    }

    private void Update()
    {
        if (MovingTo == TitleScreenCanvas.Awaiting) return;
        // The step is the remaining horizontal gap between the target's first movable and its
        // first origin, times ANIMATION_SPEED and the frame time, which gives an ease-out; a
        // 2020-unit gap at 60 fps moves about 252 units this frame.
        float toMove = -((GetMovables(enumToCanvas[MovingTo]).First().position.x - GetAnchor(MovingTo).x)) * ANIMATION_SPEED * Time.deltaTime;
        Moving = Math.Abs(toMove) > 1;
        // Every active movable on every canvas shifts by the same step, so the previous screen
        // slides out as the target slides in.
        GetAllMovables().ForEach(transform => transform.Translate(toMove, 0, 0));
        // Being within one unit of the origin counts as arrival; all other canvases are then
        // deactivated and the slide ends.
        if (Math.Abs(GetMovables(enumToCanvas[MovingTo]).First().position.x - GetAnchor(MovingTo).x) < 1)
        {
            SetActive(false, enumToCanvas[MovingTo]);
            MovingTo = TitleScreenCanvas.Awaiting;
        }
    }

    /// <summary>
    /// Stores the credentials for the next scene; with save false the persisted ones are cleared,
    /// so the next launch will not log in automatically.
    /// </summary>
    public void OnLoginComplete(string username, string password, bool save)
    {
        InterSceneData.Username = username;
        InterSceneData.Password = password;
        if (save)
        {
            PlayerPrefs.SetString("validUsername", username);
            PlayerPrefs.SetString("validPassword", password);
        }
        else
        {
            PlayerPrefs.SetString("validUsername", string.Empty);
            PlayerPrefs.SetString("validPassword", string.Empty);
        }

        // Passing true includes inactive children, so the labels are found even while the start
        // canvas is hidden.
        startCanvas.GetComponentsInChildren<TextMeshProUGUI>(true).Where(x => x.gameObject.name == "LoggedInText").First().text = "Logged in as: " + username;
        startCanvas.GetComponentsInChildren<TextMeshProUGUI>(true).Where(x => x.gameObject.name == "LoginButtonText").First().text = "Logout";
        Button login = startCanvas.GetComponentsInChildren<Button>(true).Where(x => x.gameObject.name == "LoginButton").First();
        // Old listeners are removed first, so repeated logins do not stack handlers on the button.
        login.onClick.RemoveAllListeners();
        login.onClick.AddListener(() => Logout());
        startCanvas.GetComponentsInChildren<Button>(true).Where(x => x.gameObject.name == "PlayButton").First().interactable = true;
    }

    /// <summary>
    /// Clears both the in-memory and the persisted credentials, then restores the logged-out
    /// buttons.
    /// </summary>
    public void Logout()
    {
        InterSceneData.Username = string.Empty;
        InterSceneData.Password = string.Empty;
        PlayerPrefs.SetString("validUsername", string.Empty);
        PlayerPrefs.SetString("validPassword", string.Empty);
        SetButtonToLoggedOut();
    }

    private void SetButtonToLoggedOut()
    {
        startCanvas.GetComponentsInChildren<TextMeshProUGUI>(true).Where(x => x.gameObject.name == "LoggedInText").First().text = "Logged out";
        startCanvas.GetComponentsInChildren<TextMeshProUGUI>(true).Where(x => x.gameObject.name == "LoginButtonText").First().text = "Login";
        // Play stays disabled until a login completes.
        startCanvas.GetComponentsInChildren<Button>(true).Where(x => x.gameObject.name == "PlayButton").First().interactable = false;
        Button login = startCanvas.GetComponentsInChildren<Button>(true).Where(x => x.gameObject.name == "LoginButton").First();
        login.onClick.RemoveAllListeners();
        login.onClick.AddListener(() => LoginDialog.GetInstance.Open());
    }

    public void OnPlay()
    {
        SwipeRightTo(CharacterSelectCanvas);
    }

    public void SwipeLeftTo(Canvas canvas) => MoveTo(canvas, -1);
    public void SwipeRightTo(Canvas canvas) => MoveTo(canvas, 1);
    public void InstantSwipe(Canvas canvas) => MoveTo(canvas, 0);

    /// <summary>
    /// Activates the target, records it as the slide target, and puts each of its movables at its
    /// origin shifted by dir times SpawnDistance: 1 to the right, -1 to the left, 0 exactly at
    /// rest.
    /// </summary>
    private void MoveTo(Canvas canvas, int dir)
    {
        TitleScreenCanvas canvasType = canvasToEnum[canvas];
        canvas.gameObject.SetActive(true);
        MovingTo = canvasType;
        List<Vector3> origins = ComponentOrigins[canvasType];
        Transform[] movable = GetMovables(canvas).ToArray();
        // The loop count comes from the stored origins, paired by index with the current movables.
        for (int i = 0; i < origins.Count; i++)
        {
            movable[i].position = new Vector2(origins[i].x + dir * SpawnDistance(), origins[i].y);
        }
    }

    /// <summary>
    /// Only active canvases contribute, because GetMovables skips inactive children.
    /// </summary>
    private List<Transform> GetAllMovables()
    {
        List<Transform> movable = new List<Transform>();
        foreach (Canvas canvas in enumToCanvas.Values)
        {
            foreach (Transform child in GetMovables(canvas))
            {
                movable.Add(child);
            }
        }
        return movable;
    }

    /// <summary>
    /// This includes the canvas's own transform if it is tagged, and only active transforms.
    /// </summary>
    private static IEnumerable<Transform> GetMovables(Canvas canvas) => canvas.GetComponentsInChildren<Transform>().Where(child => child.CompareTag("Movable"));
    /// <summary>
    /// The anchor is the first recorded origin, which matches the first movable that Update
    /// measures.
    /// </summary>
    private Vector2 GetAnchor(TitleScreenCanvas canvas) => ComponentOrigins[canvas].First();

    /// <summary>
    /// Sets every canvas except ignore; a null ignore affects all of them.
    /// </summary>
    private void SetActive(bool active, Canvas ignore = null)
    {
        foreach (Canvas entry in enumToCanvas.Values.Where(canvas => canvas != ignore))
        {
            entry.gameObject.SetActive(active);
        }
    }
}
