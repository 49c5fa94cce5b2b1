/*
 * Holds shared UI colors as static fields, parsed from hex strings when this component's Start
 * runs. Until then, every field holds the default Color with all components zero. Other UI code
 * reads these fields: the tooltip uses HIT, COMMON and UNCOMMON, and HeaderColor uses
 * GILGOR_PURPLE. A GameColors component must therefore be active in the scene, and its Start must
 * run before those readers draw. A failed parse only logs an error, and Start goes on to the next
 * color.
 */
using UnityEngine;

sealed class GameColors : MonoBehaviour {
    internal static Color GILGOR_PURPLE;
    internal static Color MINIMAP_SELF;
    internal static Color MINIMAP_OTHERPLAYER;
    internal static Color INVENTORY_HIGHLIGHT;
    internal static Color MINIMAP_ENEMY;
    internal static Color HP_GREEN;
    internal static Color HP_OUT_GREEN;
    internal static Color HP_ORANGE;
    internal static Color HP_OUT_ORANGE;
    internal static Color HP_RED;
    internal static Color HP_OUT_RED;
    internal static Color HIT;
    internal static Color ArmorBreak;
    internal static Color ItemBackground;
    internal static Color ItemLockedBackground;
    internal static Color PortalFlash;
    internal static Color SKILL_ENABLED;
    internal static Color SKILL_DISABLED;
    internal static Color SKILL_CONNECTOR_ENABLED;
    internal static Color COMMON;
    internal static Color UNCOMMON;
    /// <summary>
    /// TryParseHtmlString reads "#RRGGBB" strings, and a color given without an alpha part gets
    /// full alpha. Each line writes straight into its static field through the out parameter.
    /// </summary>
    void Start() {
        if (!ColorUtility.TryParseHtmlString("#8900FF", out GILGOR_PURPLE))       Debug.LogError("Error loading color 8900FF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#00F9FF", out MINIMAP_SELF))        Debug.LogError("Error loading color 00F9FF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#007AFF", out MINIMAP_OTHERPLAYER)) Debug.LogError("Error loading color 007AFF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FFF8A8", out INVENTORY_HIGHLIGHT)) Debug.LogError("Error loading color FFF8A8 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FF0F0F", out MINIMAP_ENEMY))       Debug.LogError("Error loading color FF0F0F in GameColors.cs");

        // The HP colors come in pairs: a bright fill and a darker color with the same hue for each
        // of green, orange and red.
        if (!ColorUtility.TryParseHtmlString("#00ee00", out HP_GREEN)) Debug.LogError("Error loading color 00cc00 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#003500", out HP_OUT_GREEN)) Debug.LogError("Error loading color 003500 in GameColors.cs");

        if (!ColorUtility.TryParseHtmlString("#FF8000", out HP_ORANGE)) Debug.LogError("Error loading color FF8000 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#4e2700", out HP_OUT_ORANGE)) Debug.LogError("Error loading color 4e2700 in GameColors.cs");

        if (!ColorUtility.TryParseHtmlString("#e60000", out HP_RED)) Debug.LogError("Error loading color e60000 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#350000", out HP_OUT_RED)) Debug.LogError("Error loading color 350000 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FF7070", out HIT))        Debug.LogError("Error loading color FF7070 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#A300A3", out ArmorBreak))        Debug.LogError("Error loading color A300A3 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#BFBFBF", out ItemBackground)) Debug.LogError("Error loading color BFBFBF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#808080", out ItemLockedBackground)) Debug.LogError("Error loading color 808080 in GameColors.cs");

        if (!ColorUtility.TryParseHtmlString("#553763", out PortalFlash)) Debug.LogError("Error loading color 553763 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#00FFFF", out SKILL_ENABLED)) Debug.LogError("Error loading color 00FFFF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#404040", out SKILL_DISABLED)) Debug.LogError("Error loading color 404040 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#007272", out SKILL_CONNECTOR_ENABLED)) Debug.LogError("Error loading color 007272 in GameColors.cs");

        // These hex values are the same ones used in the "Common" and "Uncommon" name tags that
        // EquipmentTooltipHandler writes, so the tooltip's background and its label color match.
        if (!ColorUtility.TryParseHtmlString("#3FFF00", out COMMON)) Debug.LogError("Error loading color 404040 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#278C8A", out UNCOMMON)) Debug.LogError("Error loading color 007272 in GameColors.cs");
    }
}
