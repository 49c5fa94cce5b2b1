/*
 * Plays the screen shown while moving between worlds. Load chooses the music and whether the
 * silver display is shown from the world name, reports the world to DiscordController, takes input
 * focus, and shows an opaque black background with a hidden white panel while the world name
 * slides up. StartAnimation later fades in the white panel, collapses it vertically and then
 * horizontally, hides the screen, starts the player's Appear coroutine and hands focus to Map.
 * DoneAnimating becomes true once the screen is hidden. The static fields are set only by the
 * first instance whose Start runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class LoadingHandler : MonoBehaviour {
    internal static LoadingHandler GetInstance;
    static Image blackBg;
    static Image whiteBG;
    static Text text;

    void Start() {
        if (GetInstance == null) {
            GetInstance = this;
            blackBg = gameObject.GetComponent<Image>();
            whiteBG = GameObject.Find("whiteBG").GetComponent<Image>();
            text = gameObject.GetComponentInChildren<Text>();
        }
        else {
            Debug.LogWarning("Only one LoadingHandler should be active at once");
        }
    }

    IEnumerator AnimateText() {
        text.gameObject.SetActive(true);
        GameObjectUtils.MoveLocal(text.gameObject, 0, -200);
        Utils.ChangeUIAlpha(text, -1000000, false);
        // Loops until the text's local y rounds to 0. The text starts 200 units below center and
        // moves a step each frame.
        while (Mathf.Round(text.transform.localPosition.y) != 0) {
            yield return new WaitForEndOfFrame();
            Utils.AnimateMoveLocal(text, Vector2.zero, 1);
            Utils.ChangeUIAlpha(text, 7.5F);
        }
    }

    internal void Load(string worldName, GameManager manager) {
        //Since we have the switch case here, might as well add world music as well.
        switch (worldName) {
            // Nexus and Home behave the same. Any world not named here turns the silver display
            // off.
            case "Nexus":
                AudioHandler.FadeOutMusic(.75f, "SafeZone");
                manager.SilverDisplay.Enabled = true;
                break;
            case "Home":
                AudioHandler.FadeOutMusic(.75f, "SafeZone");
                manager.SilverDisplay.Enabled = true;
                break;
            case "Gilgor's Realm":
                AudioHandler.SetMusic(new string[] { "Tropical", "Faron Woods" });
                manager.SilverDisplay.Enabled = true;
                break;
            default:
                AudioHandler.FadeOutMusic(.75f, "SafeZone");
                manager.SilverDisplay.Enabled = false;
                break;
        }
        DiscordController.GetInstance.OnWorldConnect(worldName);

        InputHandler.Focus = typeof(LoadingHandler);
        gameObject.SetActive(true);
        Utils.ChangeUIAlpha(blackBg, 1000000, false);
        Utils.ChangeUIAlpha(whiteBG, -1000000, false);
        GameObjectUtils.SetScale(whiteBG, 1, 1, 0);
        text.text = worldName;
        StartCoroutine(AnimateText());
    }

    IEnumerator Animate(Player player) {
        // Waits until the white panel's alpha is exactly 1 before the collapse begins.
        while (whiteBG.color.a != 1) {
            yield return new WaitForEndOfFrame();
            Utils.ChangeUIAlpha(whiteBG, 3.75F, false);
        }
        blackBg.color = Color.clear;
        text.gameObject.SetActive(false);
        AudioHandler.PlayPitchedSound("Fantasy/Special Click 13", 1.25F);
        float lastExec = Time.realtimeSinceStartup;
        while (whiteBG.transform.localScale.y > .005f) {
            yield return new WaitForEndOfFrame();
            // Each step is floored at 0.005 so the scale can reach the loop's end condition
            // instead of going to zero or below.
            GameObjectUtils.SetScale(whiteBG, 1, Mathf.Max(whiteBG.transform.localScale.y - GetTransitionSpeed(whiteBG.transform.localScale.y, Time.realtimeSinceStartup - lastExec), .005f));
            lastExec = Time.realtimeSinceStartup;
        }
        yield return new WaitForSeconds(.25f);
        AudioHandler.PlayPitchedSound("Fantasy/Special Click 13", .75F);
        lastExec = Time.realtimeSinceStartup;
        while (whiteBG.transform.localScale.x > .005f) {
            yield return new WaitForEndOfFrame();
            GameObjectUtils.SetScale(whiteBG, Mathf.Max(whiteBG.transform.localScale.x - GetTransitionSpeed(whiteBG.transform.localScale.x, Time.realtimeSinceStartup - lastExec), .005f), whiteBG.transform.localScale.y);
            lastExec = Time.realtimeSinceStartup;
        }
        gameObject.SetActive(false);
        player.CoroutineLoader.StartCoroutine(player.Appear());
        InputHandler.Focus = typeof(Map);
    }

    /// <summary>
    /// The step is scale^-5 * 0.75 * delta, clamped to 0.01..0.15, so the collapse speeds up as the
    /// panel shrinks. At scale 1 with delta 0.016, the step is 0.012. At scale 0.5, it is 32 * 0.75
    /// * 0.016 = 0.384, which is clamped to 0.15.
    /// </summary>
    float GetTransitionSpeed(float currentScale, float delta) => Mathf.Clamp(Mathf.Pow(currentScale, -5) * .75f * delta, .01f, .15f);

    internal void StartAnimation(Player player) => StartCoroutine(Animate(player));

    internal bool DoneAnimating() => !gameObject.activeSelf;
}
