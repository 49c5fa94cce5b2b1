/*
 * Routes input according to the static Focus type: Map for gameplay, InventoryDisplay, or
 * RecentChatHandler for chat. Tick is called with the GameManager, and FrameLock makes the next
 * Tick do nothing. EnterChat and ExitChat switch Focus and show or hide the chat objects. The
 * static movement and rotation getters return zero unless the map or the inventory has focus, so
 * the player can still move with the inventory open but not while chatting.
 */
using Networking;
using System;
using UnityEngine;
using UnityEngine.UI;

internal sealed class InputHandler : MonoBehaviour, IInitializable
{
    [SerializeField]
    private GameObject gameChat;
    [SerializeField]
    private GameObject chatInput;
    private bool FrameLocked = false;
    internal static InputHandler GetInstance;
    private float shotCooldown = 0;
    /// <summary>
    /// Starts at LoadingHandler, so Tick handles no input and the movement getters return zero
    /// until something else sets Focus.
    /// </summary>
    internal static Type Focus = typeof(LoadingHandler);

    public void Initialize()
    {
        // The first instance wins; any later one only logs a warning and leaves GetInstance
        // unchanged.
        if (GetInstance == null)
        {
            GetInstance = this;
        }
        else
        {
            Debug.LogWarning("Only one InputHandler should be active at once");
        }
        chatInput.SetActive(Focus == typeof(RecentChatHandler));
        gameChat.SetActive(Focus == typeof(RecentChatHandler));
    }

    internal void Tick(GameManager manager)
    {
        // A frame lock swallows exactly one Tick. A Tick with no player also returns early and
        // clears any pending lock.
        if (manager.Map.Player == null || FrameLocked)
        {
            FrameLocked = false;
            return;
        }
        if (Focus == typeof(Map))
        {
            // On a frame where O or the inventory key is pressed, no other gameplay input is read,
            // including firing and the cooldown countdown.
            if (Input.GetKeyDown(KeyCode.O))
            {
                OptionsHandler.Toggle();
            }
            else if (Input.GetKeyDown(OptionsHandler.GetKeyCode("invToggleKey")))
            {
                InventoryDisplay.GetInstance.Toggle();
            }
            else
            {
                if (Input.GetAxis("Mouse ScrollWheel") != 0)
                {
                    // Scrolling changes the minimap distance by twice the axis value, clamped to
                    // 0.5–10.
                    CameraScript.MiniMapViewDistance = Mathf.Clamp(CameraScript.MiniMapViewDistance + (Input.GetAxis("Mouse ScrollWheel") * 2), 0.5f, 10f);
                }
                if (Input.GetKeyDown(OptionsHandler.GetKeyCode("escapeKey")))
                {
                    // Sends Escape, loads the Nexus and calls OnReconnect(-1); no other gameplay
                    // keys are read on that frame.
                    CameraScript.CurrentNetwork.SendMessage(new Escape());
                    LoadingHandler.GetInstance.Load("Nexus", manager);
                    manager.Map.OnReconnect(-1);
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.Slash))
                    {
                        EnterChat("/");
                    }
                    if (Input.GetKeyDown(KeyCode.Z))
                    {
                        CameraScript.PlayerMovement.ResetRotation();
                    }
                    if (Input.GetKeyDown(KeyCode.X))
                    {
                        OptionsHandler.ToggleOption("cameraOffset");
                    }
                    if (!Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.Mouse0) && shotCooldown <= 0)
                    {
                        // Gives the world-space angle toward the cursor. With the cursor directly
                        // right of the player, dx = -d and dy = 0, so Atan2 gives -π/2 and the
                        // result is π/2 - π/2 = 0. Straight above gives -3π/2, which is the same
                        // as π/2.
                        float angle = -Mathf.Atan2(manager.Map.Player.RenderedPosition.X - CameraScript.self.ScreenToWorldPoint(Input.mousePosition).x, manager.Map.Player.RenderedPosition.Y - CameraScript.self.ScreenToWorldPoint(Input.mousePosition).y) - (Mathf.PI / 2);
                        if (manager.Map.Player.Shoot(angle))
                        {
                            // The cooldown is set only when Shoot reports success, and it is
                            // computed from the weapon in slot 0.
                            shotCooldown = StatUtils.GetShootCooldown(manager.Map.Player, manager.Map.Player.Inventory[0]);
                        }
                    }
                    else
                    {
                        // Drains in milliseconds on every frame the fire branch is not taken,
                        // including while the button is held and waiting. It can drop below zero,
                        // and the next shot overwrites it.
                        shotCooldown -= Time.deltaTime * 1000;
                    }

                    if (Input.GetKeyDown(OptionsHandler.GetKeyCode("HPBarToggleKey")))
                    {
                        OptionsHandler.ToggleOption("drawHPBars");
                    }

                    if (Input.GetKeyDown(OptionsHandler.GetKeyCode("chatKey")))
                    {
                        EnterChat();
                    }

                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        PauseHandler.GetInstance.Open();
                    }
                }
            }
        }
        else if (Focus == typeof(InventoryDisplay))
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(OptionsHandler.GetKeyCode("invToggleKey")))
            {
                InventoryDisplay.GetInstance.Toggle();
            }
        }
        else if (Focus == typeof(RecentChatHandler))
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ExitChat();
            }
            if (Input.GetKeyDown(OptionsHandler.GetKeyCode("chatKey")))
            {
                // The chat key sends the text only when it is not blank, and then leaves chat
                // either way.
                if (!Utils.IsNullOrWhiteSpace(chatInput.GetComponent<InputField>().text))
                    CameraScript.CurrentNetwork.SendMessage(new PlayerText()
                    {
                        Text = chatInput.GetComponent<InputField>().text
                    });
                ExitChat();
            }
        }
    }

    internal void FrameLock()
    {
        FrameLocked = true;
    }

    internal void EnterChat(string startChars = "")
    {
        Focus = typeof(RecentChatHandler);
        chatInput.SetActive(true);
        gameChat.SetActive(true);
        RecentChatHandler.SetActive(false);
        chatInput.GetComponent<InputField>().ActivateInputField();
        chatInput.GetComponent<InputField>().Select();
        gameChat.GetComponentInChildren<Scrollbar>(true).value = 0;

        chatInput.GetComponent<InputField>().text = startChars;
        if (!Utils.IsNullOrWhiteSpace(startChars))
        {
            // FixText waits one frame before moving the caret to the end of the prefilled text.
            // This only happens for non-blank prefill, such as the "/" from the Slash key.
            chatInput.GetComponent<InputField>().StartCoroutine(FixText());
        }
    }

    System.Collections.IEnumerator FixText()
    {
        yield return null;
        chatInput.GetComponent<InputField>().MoveTextEnd(false);
    }

    private void ExitChat()
    {
        Focus = typeof(Map);
        chatInput.SetActive(false);
        gameChat.SetActive(false);
        RecentChatHandler.SetActive(true);
        chatInput.GetComponent<InputField>().text = string.Empty;
    }

    internal static float GetHorizontalMovement()
    {
        return (Focus == typeof(Map) || Focus == typeof(InventoryDisplay)) ? Input.GetAxisRaw("Horizontal") : 0;
    }

    internal static float GetVerticalMovement()
    {
        return (Focus == typeof(Map) || Focus == typeof(InventoryDisplay)) ? Input.GetAxisRaw("Vertical") : 0;
    }

    static bool rotateLeftHeld = false;
    static bool rotateRightHeld = false;
    /// <summary>
    /// Returns 1 for left only, -1 for right only, and 0 for both or neither. The held flags
    /// persist across calls and change only on key-down and key-up edges.
    /// </summary>
    internal static float GetRotationDirection()
    {
        if (Focus != typeof(Map) && Focus != typeof(InventoryDisplay))
        {
            return 0;
        }

        KeyCode rotateLeftKey = OptionsHandler.GetKeyCode("rotLeftKey");

        if (Input.GetKeyDown(rotateLeftKey))
        {
            rotateLeftHeld = true;
        }
        else if (Input.GetKeyUp(rotateLeftKey))
        {
            rotateLeftHeld = false;
        }

        KeyCode rotateRightKey = OptionsHandler.GetKeyCode("rotRightKey");

        if (Input.GetKeyDown(rotateRightKey))
        {
            rotateRightHeld = true;
        }
        else if (Input.GetKeyUp(rotateRightKey))
        {
            rotateRightHeld = false;
        }

        if ((rotateLeftHeld && rotateRightHeld) || (!rotateLeftHeld && !rotateRightHeld))
        {
            return 0;
        }

        return rotateLeftHeld ? 1 : -1;
    }
}
