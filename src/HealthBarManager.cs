/*
 * Drives the local player's health bar as a singleton. The static OnUpdate stores the entity and
 * refreshes the HP text, and Update eases the colour and width each frame. Initialize must run
 * before any static call, because every static call goes through getInstance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class HealthBarManager : MonoBehaviour, IInitializable
{
    private const float FullHealthAmountX = 525f;
    private const float FullHealthAmountY = 50f;
    private static HealthBarManager getInstance;
    private TMPro.TextMeshProUGUI healthText;
	private Image indicator;
    private Color desiredColor;
    private Entity player;

    public void Initialize()
    {
        // Inactive children are included; First throws if no child Image is named HealthIndicator.
        indicator = gameObject.GetComponentsInChildren<Image>(true).First(comp => comp.gameObject.name == "HealthIndicator");
        healthText = gameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>(true);
        getInstance = this;
        OnSettingChanged();
    }

    internal static void OnUpdate(Entity player)
	{
        getInstance.player = player;
        getInstance.healthText.text = $"{getInstance.player.HP}/{getInstance.player.MaxHP}";
    }

    private void Update()
    {
        // Moves the colour part of the way toward the target each frame; at 60 fps, 8 × deltaTime
        // covers about 13% of the remaining gap.
        indicator.color = Color.Lerp(indicator.color, desiredColor, 8 * Time.deltaTime);
        if (player != null)
        {
            // Width is the HP fraction of 525; for example, 150 of 300 HP gives 262.5 at height
            // 50.
            indicator.AnimateSizeDelta(new Vector2(((float)player.HP) / player.MaxHP * FullHealthAmountX, FullHealthAmountY));
        }
    }

    internal static void Recovering(bool val) => getInstance.desiredColor = val ? Color.green : Color.red;

    /// <summary>
    /// The text is shown only when the stored drawStatText value is 1; the default of 0 hides it.
    /// </summary>
    internal static void OnSettingChanged() => getInstance.healthText.gameObject.SetActive(PlayerPrefs.GetInt("drawStatText", 0) == 1);
}
