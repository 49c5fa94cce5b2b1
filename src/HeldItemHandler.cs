/*
 * Tracks a single item the player is dragging: an icon that follows the cursor, plus static data
 * recording where the item came from. Both SetItem overloads refuse while something is already
 * held. The container form stores the owner, the container and the slot, and the vault form stores
 * the Item itself. GetItem reads the held item without releasing it. Dispatch hides the icon,
 * resets the state and returns either an ObjectSlot or the item's UUID. HasItem reads whether the
 * icon is active, so Start must run before any of these calls.
 */
using UnityEngine;
using UnityEngine.UI;

sealed class HeldItemHandler : MonoBehaviour {
    internal enum HeldType {
        None,
        Container,
        Vault
    }

    internal struct HeldItemData {
        internal SimpleEntity owner;
        internal IContainer container;
        internal byte slotId;
    }

    static GameObject self;
    static Image icon;

    internal static HeldType CurrentHeld = HeldType.None;
    /// <summary>
    /// Data holds a HeldItemData when CurrentHeld is Container, an Item when it is Vault, and null
    /// after Dispatch.
    /// </summary>
    internal static object Data { get; private set; }
    void Start() {
        icon = GetComponent<Image>();
        self = gameObject;
        self.SetActive(false);
    }

    void Update() {
        GameObjectUtils.Move(self, Input.mousePosition);
    }

    internal static bool HasItem() => self.activeSelf;

    internal static bool SetItem(SimpleEntity owner, byte slotId, Sprite image) {
        // Owners that do not implement IContainer are rejected, and nothing changes.
        if (HasItem() || !(owner is IContainer))
            return false;

        Data = new HeldItemData() {
            owner = owner,
            container = owner as IContainer,
            slotId = slotId
        };
        CurrentHeld = HeldType.Container;
        icon.sprite = image;
        self.SetActive(true);
        GameObjectUtils.Move(self, Input.mousePosition);
        return true;
    }

    internal static bool SetItem(Item item, Sprite image) {
        if (HasItem())
            return false;

        Data = item;
        CurrentHeld = HeldType.Vault;
        icon.sprite = image;
        self.SetActive(true);
        GameObjectUtils.Move(self, Input.mousePosition);
        return true;
    }

    internal static Item GetItem() {
        switch (CurrentHeld) {
            case HeldType.Container:
                HeldItemData containerItemData = (HeldItemData)Data;
                if (containerItemData.container == null)
                    return null;
                // Reads the container's slot at the time of the call, so it returns whatever that
                // slot holds now, not a copy taken when the drag began.
                return containerItemData.container.Inventory[containerItemData.slotId];
            case HeldType.Vault:
                return (Item)Data;
        }
        return null;
    }

    /// <summary>
    /// Returns null and leaves Data untouched when nothing was held, but the icon is hidden in
    /// every case.
    /// </summary>
    internal static object Dispatch() {
        self.SetActive(false);
        switch (CurrentHeld) {
            case HeldType.Container:
                CurrentHeld = HeldType.None;
                HeldItemData containerItemData = (HeldItemData)Data;
                Data = null;
                return new ObjectSlot() { ObjectId = containerItemData.owner.Id, SlotId = containerItemData.slotId };

            case HeldType.Vault:
                CurrentHeld = HeldType.None;
                var vaultItemData = (Item)Data;
                Data = null;
                return vaultItemData.UUID;
        }
        return null;
    }
}
