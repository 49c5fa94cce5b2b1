/*
 * Decides each tick which interaction control is shown: PreTick clears the claim, callers then
 * claim with TryDefault or TryContainer, and PostTick fades the chosen control in and the other
 * out and runs the stored callback on the interact key. The last claim before PostTick wins, since
 * each claim overwrites currentEnabled and callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PartyManager : MonoBehaviour
{
    internal static string currentEnabled;
    
    private static UnityEngine.Events.UnityAction callback;
    private static Button allUseButton;
    private static Text allUseTooltip, allUseText;
    private static GenericInventory containerDisplay;

    private void Start()
    {
        allUseButton = GameObject.Find("AllUseButton").GetComponent<Button>();
        allUseTooltip = GameObject.Find("AllUseButtonTooltip").GetComponent<Text>();
        allUseText = GameObject.Find("AllUseButtonText").GetComponent<Text>();
        containerDisplay = GameObject.Find("ContainerDisplay").GetComponent<GenericInventory>();
        currentEnabled = String.Empty;
        
        allUseButton.onClick.AddListener(() =>
        {
            // The callback is read at click time, so the button does whatever the latest claim
            // stored, and nothing when none did.
            callback?.Invoke();
        });
    }

    internal static void PreTick()
    {
        currentEnabled = "";
        // Hidden every tick; only a TryContainer call in the same tick shows it again.
        containerDisplay.SetEnabled(false);
    }

    internal static void PostTick()
    {
        switch (currentEnabled)
        {
            case "Default":
                allUseButton.gameObject.ChangeChildrenUIAlpha(7.5f);
                containerDisplay.gameObject.ChangeChildrenUIAlpha(-7.5f);
                break;
            case "Container":
                containerDisplay.gameObject.ChangeChildrenUIAlpha(7.5f);
                allUseButton.gameObject.ChangeChildrenUIAlpha(-7.5f);
                break;
            case "NPC":
                allUseButton.gameObject.ChangeChildrenUIAlpha(7.5f);
                containerDisplay.gameObject.ChangeChildrenUIAlpha(-7.5f);
                break;
            // An unclaimed tick also clears the callback, so neither the button nor the interact
            // key acts.
            default:
                allUseButton.gameObject.ChangeChildrenUIAlpha(-7.5f);
                containerDisplay.gameObject.ChangeChildrenUIAlpha(-7.5f);
                callback = null;
                break;
        }
        
        // GetKeyDown gives one activation per press, and only while the map has input focus.
        if (InputHandler.Focus == typeof(Map) && Input.GetKeyDown(OptionsHandler.GetKeyCode("interactKey")))
            if (callback != null)
            {
                AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
                callback();
            }
    }

    internal static bool TryDefault(string tooltipText, string buttonText, UnityEngine.Events.UnityAction callback)
    {
        currentEnabled = "Default";
        // The parameter shares the field's name, hence the class prefix.
        PartyManager.callback = callback;
        allUseText.text = buttonText;
        allUseTooltip.text = tooltipText;
        return true;
    }

    internal static bool TryContainer(SimpleEntity container)
    {
        // Non-containers return false and leave the tick's claim as it was.
        if (!(container is IContainer))
            return false;

        // A shown container carries no callback, so the interact key and the button do nothing.
        callback = null;
        currentEnabled = "Container";
        containerDisplay.Set(container);
        containerDisplay.SetEnabled(true);
        return true;
    }
}
