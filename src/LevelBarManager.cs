/*
 * Shows experience progress: Initialize caches the LevelIndicator image and the text, then
 * OnUpdate animates the bar to Experience / ExperienceGoal of 300 units, e.g. 150 of 600 gives 75,
 * and prints the level.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelBarManager : MonoBehaviour, IInitializable {
    private const float FullLevelAmount = 300;

    private static GameObject indicator;
    private static TextMeshProUGUI levelText;

    public void Initialize() {
        indicator = GetComponentsInChildren<Image>(true).First(comp => comp.gameObject.name == "LevelIndicator").gameObject;
        levelText = gameObject.GetComponentInChildren<TextMeshProUGUI>(true);
    }

    internal static void OnUpdate(Player player) {
        indicator.AnimateSizeDelta(new Vector2(player.Experience / (float)player.ExperienceGoal * FullLevelAmount, indicator.GetComponent<RectTransform>().sizeDelta.y));
        levelText.text = $"Level {player.Level}";
    }
}
