/*
 * Draws the inventory as a grid of 28 slot backgrounds, 7 per row, each holding an item image for
 * inventory slots 4 to 31. Initialize and SetPlayer must both run before OnUpdate or Update, which
 * read the grid and the owner without null checks. OnUpdate refreshes the icons. Each frame,
 * Update slides the panel according to InputHandler.Focus, tints the slots, and turns hovers, keys
 * and clicks into drop, vault, use and swap network messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class InventoryDisplay : MonoBehaviour, IInitializable, IDisposable {
    /// <summary>
    /// Set by the first Initialize and cleared by Dispose; a second display logs a warning and
    /// leaves the first as the instance.
    /// </summary>
    internal static InventoryDisplay GetInstance { get; private set; }

    internal const int INVENTORY_SIZE = 28;

    [SerializeField] private GameObject keybindTip;

    private Player owner;

    private List<GameObject> backgrounds;
    private GameObject[] items;

    public void Initialize() {
        if (GetInstance == null)
            GetInstance = this;
        else
            Debug.LogWarning("Only one InventoryDisplay should be active at once");

        backgrounds = new List<GameObject>(INVENTORY_SIZE);
        items = new GameObject[INVENTORY_SIZE];
        for (var i = 0; i < INVENTORY_SIZE; i++) {
            var bg = Instantiate(GamePrefabs.ItemBackground);
            bg.transform.SetParent(gameObject.transform);
            // The name stores the inventory slot id (i + 4); Update and ValidForClass parse it
            // back, so renaming breaks slot lookup.
            bg.name = $"{i + 4}";
            bg.SetScale(1f, 1f);
            // Columns sit 110 units apart starting at x = -300, and rows 110 units down from the
            // prefab's height; e.g. i = 9 lands in column 2, row 1, at x = -80.
            bg.MoveLocal(-300 + i % 7 * 110, GamePrefabs.ItemBackground.transform.localPosition.y + (int)Math.Floor(i / 7f) * -110);
            backgrounds.Add(bg);

            var item = Instantiate(GamePrefabs.BaseItem);
            item.transform.SetParent(bg.transform);
            item.MoveLocal(Vector3.zero);
            (item.transform as RectTransform).sizeDelta = new Vector2(80f, 80f);
            item.SetScale(1f, 1f);
            items[i] = item;
        }
    }

    internal void SetPlayer(Player owner) {
        this.owner = owner;
    }

    internal void OnUpdate() {
        for (var i = 0; i < INVENTORY_SIZE; i++) {
            items[i].SetActive(owner.Inventory[i + 4] != null);
            items[i].GetComponent<Image>().sprite = owner.Inventory[i + 4]?.BaseItem.Textures.First();
        }
    }

    internal void ForceOpen() {
        InputHandler.Focus = typeof(InventoryDisplay);
        gameObject.SetActive(true);
    }

    internal void Toggle() {
        if (!gameObject.activeSelf) {
            InputHandler.Focus = typeof(InventoryDisplay);
            gameObject.SetActive(true);
            gameObject.MoveLocal(0, -Screen.height);
        } else {
            // Closing releases any held item and hands focus back to the map; the panel stays
            // active until Update has moved it off screen.
            HeldItemHandler.Dispatch();
            InputHandler.Focus = typeof(Map);
        }
    }

    private void Update() {
        if (InputHandler.Focus == typeof(InventoryDisplay)) {
            gameObject.AnimateMoveLocal(new Vector2(0, 325f), 1.5f);
        } else {
            gameObject.AnimateMoveLocal(new Vector2(0, Screen.height + 325f), 1.5f);
            // The panel is deactivated only once the slide-out has come within 25 units of its
            // target, so the closing animation can play.
            if (gameObject.transform.localPosition.y >= Screen.height + 300)
                gameObject.SetActive(false);
        }

        keybindTip.SetActive(false);

        // Every frame resets the tints: the normal colour where ValidForClass allows the item, the
        // HIT colour otherwise; the hover loop below then whitens the hovered slot.
        backgrounds.ForEach(x => x.GetComponent<Image>().color = ValidForClass(x, owner) ? GameColors.ItemBackground : GameColors.HIT);

        // highlight hovered item + execute input
        foreach (var hit in owner.Manager.Map.CurrentRaycast.Where(x => backgrounds.Contains(x.gameObject) && x.gameObject.GetComponent<Image>() != null)) {
            var slotId = Utils.ByteParseFast(hit.gameObject.name);
            hit.gameObject.GetComponent<Image>().color = Color.white;

            if (!HeldItemHandler.HasItem()) {
                if (owner.Inventory[slotId] == null)
                    continue;

                keybindTip.SetActive(true);
                // Drop and vault each fire once per key press.
                if (Input.GetKeyDown(KeyCode.X))
                    CameraScript.CurrentNetwork.SendMessage(new Networking.InvDrop { SlotId = slotId });

                if (Input.GetKeyDown(KeyCode.C))
                    CameraScript.CurrentNetwork.SendMessage(new Networking.InvVault { SlotId = slotId });

                if (Input.GetMouseButtonDown(2))
                    CameraScript.CurrentNetwork.SendMessage(new Networking.UseItem { SlotObject = new ObjectSlot { SlotId = slotId, ObjectId = owner.Id }, ItemUsePos = Position.Zero });

                EquipmentTooltipHandler.SetItem(owner.Inventory[slotId], hit.gameObject.GetComponentsInChildren<Image>().First(x => x.name == $"BaseItem(Clone)").sprite);
            }

            // A left click picks up the hovered slot's image when nothing is held. Otherwise it
            // swaps only if AuditItem allows each item in the other's slot, and Dispatch releases
            // the held item as the swap's first slot.
            if (Input.GetMouseButtonDown(0)) {
                if (!HeldItemHandler.HasItem()) {
                    var item = hit.gameObject.GetComponentsInChildren<Image>().First(x => x.name == $"BaseItem(Clone)");
                    if (item != null)
                        HeldItemHandler.SetItem(owner, slotId, item.sprite);
                } else if (
                    ItemUtils.AuditItem(owner, HeldItemHandler.GetItem(), slotId) &&
                    ItemUtils.AuditItem(((HeldItemHandler.HeldItemData)HeldItemHandler.Data).container, owner.Inventory[slotId], ((HeldItemHandler.HeldItemData)HeldItemHandler.Data).slotId)
                )
                    CameraScript.CurrentNetwork.SendMessage(new Networking.InvSwap {
                        SlotObject1 = (ObjectSlot)HeldItemHandler.Dispatch(),
                        SlotObject2 = new ObjectSlot { ObjectId = owner.Id, SlotId = slotId }
                    });
            }
        }
    }

    /// <summary>
    /// Returns true when the inventory is missing, the slot is empty or the item is not Usable;
    /// otherwise the item's type must equal one of the owner's first four SlotTypes.
    /// </summary>
    internal static bool ValidForClass(GameObject bg, ServerPlayer owner) {
        var slotId = Utils.ByteParseFast(bg.gameObject.name.Replace("inv_", string.Empty));
        if (owner.Inventory == null || owner.Inventory[slotId] == null || !owner.Inventory[slotId].BaseItem.Usable)
            return true;

        for (var i = 0; i < 4; i++)
            if (owner.ObjectDesc.SlotTypes[i] == owner.Inventory[slotId].BaseItem.Type)
                return true;

        return false;
    }

    private void OnDestroy() => Dispose();
    public void Dispose() {
        GetInstance = null;
        backgrounds = null;
        items = null;
        owner = null;
    }
}
