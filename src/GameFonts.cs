/*
 * Loads the default legacy and TextMeshPro fonts from Resources once, and offers Configure to
 * apply the legacy font, an alignment and a size (default 12) to a Text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class GameFonts {
    internal static void Configure(this Text text, TextAnchor anchor, int size = 12) {
        text.alignment = anchor;
        text.font = Default;
        text.fontSize = size;
    }

    internal static readonly Font Default = Resources.Load<Font>("Fonts/dlxfont");
    internal static readonly TMP_FontAsset DefaultTMP = Resources.Load<TMP_FontAsset>("Fonts/dlxfont SDF");
}
