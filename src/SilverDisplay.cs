/*
 * Builds a coin icon with a right-aligned amount label and, when the amount changes, floats a
 * small green or red change label beside the number that fades in, holds for a second, fades out
 * and is destroyed. SetAmount updates the number and either folds the new change into a change
 * label still on screen or starts the coroutine that creates one. The statusText field is shared
 * by both: it is set while a change label is arriving or holding, and the coroutine clears it
 * before the fade-out. An amount of -1 means "not yet set", so the first real value never shows a
 * change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#nullable enable
internal class SilverDisplay
{
    private readonly TextMeshProUGUI textComponent;
    private readonly GameObject icon = new GameObject("SilverCoin");
    private readonly GameObject text = new GameObject("Amount");
    /// <summary>
    /// Starts at -1 so the first SetAmount is treated as initial and shows no change label.
    /// </summary>
    private int amount;

    /// <summary>
    /// Non-null only while a change label is moving in or holding; null once it starts fading or
    /// before any exists.
    /// </summary>
    private TextMeshProUGUI? statusText;

    internal SilverDisplay(Transform parent, EmbeddedData gameData, Vector2 position)
    {
        icon.transform.SetParent(parent);
        text.transform.SetParent(icon.transform);

        var image = icon.AddComponent<Image>();
        image.sprite = gameData.GetSprite("Objects", 6);
        image.rectTransform.sizeDelta = new Vector2(40, 40);
        icon.transform.localPosition = position;

        textComponent = text.AddComponent<TextMeshProUGUI>();
        textComponent.alignment = TextAlignmentOptions.Right;
        textComponent.text = "-1";
        textComponent.font = GameFonts.DefaultTMP;
        textComponent.fontSize = 24;
        textComponent.fontStyle = FontStyles.Bold;
        textComponent.rectTransform.sizeDelta = new Vector2(200, 20);

        text.transform.SetParent(icon.transform);
        // Places the amount text to the left of the coin, since it is a child of the icon.
        textComponent.rectTransform.localPosition = new Vector2(-120, 0);

        amount = -1;
    }

    internal void SetAmount(int amount, bool showChange)
    {
        // An unchanged amount returns before touching the text, so no zero change is ever shown.
        if (amount == this.amount)
            return;

        var oldAmount = this.amount;
        this.amount = amount;

        textComponent.text = this.amount.ToString();

        // No change label for silent updates, for the first value after -1, or while the label is
        // inactive, because a coroutine cannot be started on an inactive object.
        if (!showChange || oldAmount == -1 || !textComponent.gameObject.activeInHierarchy)
            return;

        if (statusText != null)
        {
            // Merges with the label on screen: shown "+5", amount going from 10 to 7 gives 5 +
            // (-3) = 2, displayed as "+2" in green.
            var change = Utils.IntParseFast(statusText.text.TrimStart('+'));
            change += this.amount - oldAmount;
            statusText.text = $"{(change > 0 ? "+" : string.Empty)}{change}";
            Color color = change > 0 ? Color.green : Color.red;
            // Keeps the current alpha so a label that is still fading in is not made fully visible
            // at once.
            color.a = statusText.color.a;
            statusText.color = color;
        }
        else
            textComponent.StartCoroutine(StatusText(this.amount - oldAmount));
    }

    private System.Collections.IEnumerator StatusText(int change)
    {
        var go = new GameObject("SilverCoin");
        go.transform.SetParent(text.transform);

        statusText = go.AddComponent<TextMeshProUGUI>();
        statusText.alignment = TextAlignmentOptions.Right;
        statusText.text = $"{(change > 0 ? "+" : string.Empty)}{change}";
        statusText.color = change > 0 ? Color.green : Color.red;
        statusText.SetUIAlpha(0, false);
        statusText.font = GameFonts.DefaultTMP;
        statusText.fontSize = 16;
        statusText.fontStyle = FontStyles.Bold;
        statusText.rectTransform.sizeDelta = new Vector2(200, 10);
        statusText.transform.localPosition = Vector3.zero;
        statusText.transform.localScale = Vector2.one;

        // The label slides left by the preferred width of the amount text, measured once when the
        // coroutine starts.
        var preferredX = textComponent.GetPreferredValues().x;
        while (statusText.transform.localPosition.x != -preferredX)
        {
            yield return null;
            statusText.AnimateMoveLocal(new Vector2(-preferredX, 0));
            statusText.ChangeUIAlpha(5, false);
        }

        yield return new WaitForSeconds(1);

        // Clearing the shared field first makes SetAmount start a new label instead of editing
        // this one while it fades.
        var statusPointer = statusText;
        statusText = null;
        while (statusPointer.color.a != 0)
        {
            yield return null;
            statusPointer.ChangeUIAlpha(-5, false);
        }

        Object.Destroy(statusPointer.gameObject);
    }

    internal int GetAmount() => amount;
    internal void SetTextColor(Color color) => textComponent.color = color;
    internal void SetScale(float xScale, float yScale) => icon.SetScale(xScale, yScale, 1);
    internal bool Enabled
    {
        // Reads only the icon's state; the text follows because it is a child of the icon.
        get => icon.activeSelf;
        set
        {
            icon.SetActive(value);
            text.SetActive(value);
        }
    }
}
