/*
 * Builds a tabbed options menu from a fixed table of settings and keeps each setting in
 * PlayerPrefs under its internal name: toggles as 0/1 ints, key bindings as KeyCode ints and
 * sliders as floats. Other code reads and flips settings through the static ToggleOption and
 * GetKeyCode, which look up the same table. Opening places the panel at y 1000 and Update slides
 * it to the centre, while closing slides it off below. Changing tab swipes the old rows out and
 * builds new ones, and a shared counter lets each tab change halt every swipe still running. Start
 * must run before the static methods, since it sets the panel references and the instance used for
 * coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OptionsHandler : MonoBehaviour
{
    /// <summary>
    /// One settings row. The type string picks the row kind: "bool" and "key" build a clickable
    /// line, and any other value builds a slider. onChanged runs after a toggle or slider change
    /// but not after a key is rebound, and defaultKey only matters for "key" rows.
    /// </summary>
    private struct Option
    {
        internal string internalName;
        internal string clientName;
        internal string type;
        internal string tab;
        internal UnityEngine.Events.UnityAction onChanged;
        internal KeyCode defaultKey;
    }

    /// <summary>
    /// Each tab shows its entries in this list order, so moving an entry moves its row on screen.
    /// Internal names are the PlayerPrefs keys, so a renamed entry no longer reads its saved value.
    /// </summary>
    private static readonly List<Option> options = new List<Option>
    {
        new Option {tab = "General", internalName = "drawHPBars", clientName = "HP Bars", type = "bool"},
        new Option {tab = "General", internalName = "drawStatText", clientName = "Health Meter Text", type = "bool", onChanged = () => {HealthBarManager.OnSettingChanged(); ManaBarManager.OnSettingChanged(); }},
        new Option {tab = "General", internalName = "cameraOffset", clientName = "Offset Camera", type = "bool"},
        
        new Option {tab = "Controls", internalName = "interactKey", clientName = "Interact", type = "key", defaultKey = KeyCode.LeftShift},
        new Option {tab = "Controls", internalName = "escapeKey", clientName = "Nexus", type = "key", defaultKey = KeyCode.R},
        new Option {tab = "Controls", internalName = "rotLeftKey", clientName = "Rotate Left", type = "key", defaultKey = KeyCode.Q},
        new Option {tab = "Controls", internalName = "rotRightKey", clientName = "Rotate Right", type = "key", defaultKey = KeyCode.E},
        new Option {tab = "Controls", internalName = "invToggleKey", clientName = "Inventory", type = "key", defaultKey = KeyCode.T},
        new Option {tab = "Controls", internalName = "chatKey", clientName = "Open Chat", type = "key", defaultKey = KeyCode.Return},
        new Option {tab = "Controls", internalName = "HPBarToggleKey", clientName = "Toggle HP Bars", type = "key", defaultKey = KeyCode.H},
        
        new Option {tab = "Controls", internalName = "weaponOpenKey", clientName = "Open Weapon Selector", type = "key", defaultKey = KeyCode.Alpha1},
        new Option {tab = "Controls", internalName = "garmentOpenKey", clientName = "Open Garment Selector", type = "key", defaultKey = KeyCode.Alpha2},
        new Option {tab = "Controls", internalName = "ringOpenKey", clientName = "Open Ring Selector", type = "key", defaultKey = KeyCode.Alpha3},
        new Option {tab = "Controls", internalName = "artifactOpenKey", clientName = "Open Artifact Selector", type = "key", defaultKey = KeyCode.Alpha4},

        new Option {tab = "Controls", internalName = "useSkill0Key", clientName = "Use First Skill", type = "key", defaultKey = KeyCode.Space},
        new Option {tab = "Controls", internalName = "useSkill1Key", clientName = "Use Second Skill", type = "key", defaultKey = KeyCode.F1},
        new Option {tab = "Controls", internalName = "useSkill2Key", clientName = "Use Third Skill", type = "key", defaultKey = KeyCode.F2},
        new Option {tab = "Controls", internalName = "useSkill3Key", clientName = "Use Fourth Skill", type = "key", defaultKey = KeyCode.F3},
        new Option {tab = "Controls", internalName = "useSkill4Key", clientName = "Use Fifth Skill", type = "key", defaultKey = KeyCode.F4},

        new Option {tab = "Video", internalName = "particleMaster", clientName = "Particle Master", type = "bool"},
        
        new Option {tab = "Audio", internalName = "masterVolume", clientName = "Master Volume", type = "slider", onChanged = () => {AudioHandler.UpdateVolume(); }},
        new Option {tab = "Audio", internalName = "musicVolume", clientName = "Music Volume", type = "slider", onChanged = () => {AudioHandler.UpdateVolume(); }},
        new Option {tab = "Audio", internalName = "sfxVolume", clientName = "SFX Volume", type = "slider", onChanged = () => {AudioHandler.UpdateVolume(); }},
    };

    private static bool open = false;
    private static OptionsHandler behaviour;
    /// <summary>
    /// The key row waiting for a new binding, paired with its row object; null when no rebind is
    /// pending.
    /// </summary>
    private Tuple<Option, GameObject> currentKeyOption = null;
    private static GameObject background, content;
    /// <summary>
    /// Bumped on each tab change; swipe coroutines record it when they start and stop once it
    /// differs.
    /// </summary>
    private static int updateCount = 0;

    /// <summary>
    /// Compared against Option.tab to pick rows and against the cases in TabButtonPressed to pick a
    /// swipe direction.
    /// </summary>
    private static string currentTab = "General";
    /// <summary>
    /// Rows of the tab on screen; SwipeView hands them to exit coroutines and then empties the
    /// list.
    /// </summary>
    private static readonly List<GameObject> currentView = new List<GameObject>();
    
    private void Start()
    {
        behaviour = this;
        background = GameObject.Find("OptionsBackground");
        content = GameObject.Find("OptionsContent");
        // Direction 0 starts rows at x -1100, as a positive direction does, before the panel is
        // hidden.
        SetView(0);
        background.SetActive(false);
        open = false;
    }

    private void Update()
    {
        if (open)
        {
            // Repeated each frame while open, this moves the panel from the y 1000 start set in
            // Toggle toward the centre.
            Utils.AnimateMoveLocal(background, Vector2.zero, 1);

            if (Input.GetKeyDown(KeyCode.O) || Input.GetKeyDown(KeyCode.Escape))
                Toggle();

            // A key that closed the menu this frame is not taken as the binding.
            if (open && currentKeyOption != null)
            {
                // While a rebind is pending, every KeyCode is polled each frame and the first one
                // held, in the order Enum.GetValues returns, is saved; because GetKey reports held
                // keys, a key already down when the row was clicked binds at once.
                foreach(KeyCode newKey in Enum.GetValues(typeof(KeyCode)))
                {
                    // The left mouse button is skipped, so clicking, including the click that
                    // picked the row, never becomes a binding.
                    if (newKey == KeyCode.Mouse0)
                        continue;

                    if (Input.GetKey(newKey))
                    {
                        PlayerPrefs.SetInt(currentKeyOption.Item1.internalName, (int)newKey);
                        currentKeyOption.Item2.GetComponentsInChildren<UnityEngine.UI.Text>().First(x => x.gameObject.name == "OptionLineValue").text = newKey.ToString();
                        currentKeyOption.Item2.GetComponentInChildren<UnityEngine.UI.Image>().color = GameColors.GILGOR_PURPLE;
                        // Clearing the pending row ends the polling until another key row is
                        // clicked.
                        currentKeyOption = null;
                        break;
                    }
                }
            }
        }
        else if (currentKeyOption != null)
        {
            // Closing drops the pending rebind and shows the row's stored key again.
            ResetKeyRow();
            currentKeyOption = null;
        }
    }

    /// <summary>
    /// Shows the pending key row's stored binding again, in the row's normal colour.
    /// </summary>
    private void ResetKeyRow()
    {
        // Falls back to the option's defaultKey when nothing is saved, so an unbound row shows its
        // default.
        currentKeyOption.Item2.GetComponentsInChildren<UnityEngine.UI.Text>().First(x => x.gameObject.name == "OptionLineValue").text = ((KeyCode)PlayerPrefs.GetInt(currentKeyOption.Item1.internalName, (int)currentKeyOption.Item1.defaultKey)).ToString();
        currentKeyOption.Item2.GetComponentInChildren<UnityEngine.UI.Image>().color = GameColors.GILGOR_PURPLE;
    }

    internal static bool ToggleOption(string internalOptionName)
    {
        Option opt = options.First(x => x.internalName == internalOptionName);
        if (Utils.IsNullOrWhiteSpace(opt.internalName))
            Debug.LogError("Cannot find option with name: " + internalOptionName);

        // Any stored value other than 0 counts as enabled, so an unset or 0 value becomes 1 and
        // the method returns true, while 1 becomes 0 and it returns false.
        bool newValue = PlayerPrefs.GetInt(opt.internalName, 0) == 0;
        PlayerPrefs.SetInt(opt.internalName, newValue ? 1 : 0);
        // Hooks run after the save, so any read of the setting inside them sees the new value.
        if (opt.onChanged != null)
            opt.onChanged();
        return newValue;
    }

    internal static KeyCode GetKeyCode(string internalName)
    {
        Option opt = options.First(x => x.internalName == internalName);
        if (Utils.IsNullOrWhiteSpace(opt.internalName))
            Debug.LogError("Cannot find option with name: " + internalName);

        // Falls back to the table's defaultKey when nothing is saved; for example an unbound
        // "escapeKey" returns R.
        return (KeyCode) PlayerPrefs.GetInt(opt.internalName, (int) opt.defaultKey);
    }

    private void OptionClicked(Option option, GameObject obj)
    {
        // Only "bool" and "key" rows get this click handler; sliders save through SliderChanged.
        AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
        if (option.type == "bool")
        {
            bool newValue = ToggleOption(option.internalName);
            obj.GetComponentsInChildren<UnityEngine.UI.Text>().First(x => x.gameObject.name == "OptionLineValue").text =
                newValue ? "Enabled" : "Disabled";
            obj.GetComponentInChildren<UnityEngine.UI.Image>().color = newValue ? Color.green : Color.red;
        }
        else if (option.type == "key")
        {
            // Only one rebind can be pending: a previously pending row shows its stored key again
            // before this row takes over.
            if (currentKeyOption != null)
                ResetKeyRow();

            obj.GetComponentsInChildren<UnityEngine.UI.Text>().First(x => x.gameObject.name == "OptionLineValue").text =
                "Press Key...";
            obj.GetComponentInChildren<UnityEngine.UI.Image>().color = Color.green;

            // Update finishes the binding on a later frame.
            currentKeyOption = Tuple.Create(option, obj);
        }
    }

    private void SliderChanged(Option option, float newValue)
    {
        // Saved before the hook runs; the audio entries then call AudioHandler.UpdateVolume.
        PlayerPrefs.SetFloat(option.internalName, newValue);
        if (option.onChanged != null)
            option.onChanged();
    }

    private IEnumerator SwipeOption(GameObject option)
    {
        int startUpdateCount = updateCount;
        // Steps each frame until the rounded x reaches -200 or a tab change bumps updateCount,
        // which leaves the row wherever it stopped.
        while (Mathf.Round(option.transform.localPosition.x) != -200 && startUpdateCount == updateCount)
        {
            Utils.AnimateMoveLocal(option, new Vector2(-200, option.transform.localPosition.y), 1);
            yield return new WaitForEndOfFrame();
        }
    }

    private void SetView(int dir)
    {
        // The pending row is dropped without restoring its text, since that row is about to swipe
        // out.
        currentKeyOption = null;
        
        // Old rows are sent out before the new rows are built, so currentView ends up holding only
        // the new tab's rows.
        SwipeView(dir);
        Option[] localOptions = options.Where(option => option.tab == currentTab).ToArray();
        for (int i = 0; i < localOptions.Length; i++)
        {
            Option option = localOptions[i];

            GameObject optionObject;
            if (option.type == "bool" || option.type == "key")
            {
                optionObject = Instantiate(GamePrefabs.OptionLine);
                optionObject.GetComponent<UnityEngine.UI.Text>().text = option.clientName;
                optionObject.transform.SetParent(content.transform);
                // A negative direction starts rows at x +1100, otherwise at -1100, and SwipeOption
                // then brings each to -200. Row i gets y 150 - i*40, so the fourth row sits at 30.
                optionObject.MoveLocal((dir < 0 ? 1 : -1) * 1100, 150 - i * 40, 0);
                optionObject.SetScale(1, 1, 1);
                if (option.type == "bool")
                {
                    bool value = PlayerPrefs.GetInt(option.internalName, 0) == 1;
                    optionObject.GetComponentsInChildren<UnityEngine.UI.Text>().First(x => x.gameObject.name == "OptionLineValue")
                        .text = value ? "Enabled" : "Disabled";
                    optionObject.GetComponentInChildren<UnityEngine.UI.Image>().color = value ? Color.green : Color.red;
                }
                else if (option.type == "key")
                {
                    optionObject.GetComponentsInChildren<UnityEngine.UI.Text>()
                        .First(x => x.gameObject.name == "OptionLineValue").text = ((KeyCode) PlayerPrefs.GetInt(option.internalName, (int) option.defaultKey)).ToString();
                    optionObject.GetComponentInChildren<UnityEngine.UI.Image>().color = GameColors.GILGOR_PURPLE;
                }
                
                // option and optionObject are declared inside the loop, so each listener captures
                // its own row.
                optionObject.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    OptionClicked(option, optionObject);
                });
            }
            else
            {
                optionObject = Instantiate(GamePrefabs.OptionSlider);

                optionObject.GetComponent<UnityEngine.UI.Text>().text = option.clientName;
                optionObject.transform.SetParent(content.transform);
                optionObject.MoveLocal((dir < 0 ? 1 : -1) * 1100, 150 - i * 40, 0);
                optionObject.SetScale(1, 1, 1);

                Slider slider = optionObject.GetComponentInChildren<Slider>();
                // An unset slider reads 1.
                slider.value = PlayerPrefs.GetFloat(option.internalName, 1);
                
                // The handler ignores its argument and reads slider.value, which already holds the
                // new value.
                slider.onValueChanged.AddListener(a =>
                {
                    SliderChanged(option, slider.value);
                });
            }
            
            // Tracked so the next SwipeView removes this row.
            StartCoroutine(SwipeOption(optionObject));
            currentView.Add(optionObject);
        }
    }
    private IEnumerator SwipeAndDestroyOption(GameObject option, int dir)
    {
        int startUpdateCount = updateCount;
        // Listeners are removed before the exit slide, so a departing row cannot change a setting.
        UnityEngine.UI.Button button = option.GetComponentInChildren<UnityEngine.UI.Button>();
        if (button != null)
            button.onClick.RemoveAllListeners();
        
        Slider slider = option.GetComponentInChildren<Slider>();
        if (slider != null)
            slider.onValueChanged.RemoveAllListeners();
        
        // A negative direction exits left to -1100, matching new rows that enter from +1100;
        // otherwise rows exit right.
        if (dir < 0)
        {
            while (Mathf.Round(option.transform.localPosition.x) != -1100 && startUpdateCount == updateCount)
            {
                Utils.AnimateMoveLocal(option, new Vector2(-1100, option.transform.localPosition.y), 1);
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            while (Mathf.Round(option.transform.localPosition.x) != 1100 && startUpdateCount == updateCount)
            {
                Utils.AnimateMoveLocal(option, new Vector2(1100, option.transform.localPosition.y), 1);
                yield return new WaitForEndOfFrame();
            }
        }

        // Reached when the row arrives or a later tab change stops the loop, so the row is
        // destroyed either way.
        Destroy(option);
    }

    private void SwipeView(int dir)
    {
        foreach(GameObject option in currentView)
            StartCoroutine(SwipeAndDestroyOption(option, dir));
        
        currentView.Clear();
    }

    private IEnumerator LeaveView()
    {
        // The target of -1005 lies below the -1000 exit threshold, so the panel crosses the
        // threshold on its way to the target.
        while (background.transform.localPosition.y > -1000)
        {
            Utils.AnimateMoveLocal(background, new Vector2(0, -1005), 1);
            yield return new WaitForEndOfFrame();
        }

        // Until this runs the panel stays active, so Toggle and ForceOpen still treat it as shown
        // during the slide.
        background.SetActive(false);
    }

    internal static void ForceOpen()
    {
        // Opens only; a panel already shown is left as it is.
        if (!background.activeSelf)
            Toggle();
    }

    internal static void Toggle()
    {
        if (!background.activeSelf)
        {
            // Placed above the screen so Update's animation slides it down.
            background.MoveLocal(0, 1000, 0);
            background.SetActive(true);
            open = true;
            // Input focus moves to this menu; closing hands it back to Map.
            InputHandler.Focus = typeof(OptionsHandler);
        }
        else
        {
            open = false;
            InputHandler.Focus = typeof(Map);
            InputHandler.GetInstance.FrameLock();
            // Toggle is static, so the close slide runs as a coroutine on the instance saved by
            // Start.
            behaviour.StartCoroutine(behaviour.LeaveView());
        }
    }

    public void ExitButtonPressed()
    {
        Toggle();
    }

    public void TabButtonPressed(string tabToEnter)
    {
        // Clicking the current tab does nothing, so its rows are not rebuilt.
        if (tabToEnter == currentTab)
            return;

        string previousTab = currentTab;
        currentTab = tabToEnter;
        // Bumped before SetView, so running swipes stop while the coroutines SetView starts record
        // the new count.
        updateCount++;

        // Tabs run General, Controls, Video, Audio: moving to a later tab passes -1 and moving
        // back passes 1. For example Video from Audio gives 1, from General or Controls gives -1;
        // General is always reached backwards and Audio always forwards. A name outside these
        // cases changes currentTab but builds no rows.
        switch (tabToEnter)
        {
            case "General":
                SetView(1);
                break;
            case "Controls":
                SetView(previousTab == "General" ? -1 : 1);
                break;
            case "Video":
                SetView(previousTab == "Audio" ? 1 : -1);
                break;
            case "Audio":
                SetView(-1);
                break;
        }
    }
}
