/*
 * An 8-slot container panel. Initialize builds a 4×2 grid of slot backgrounds, each with an item
 * image; Set copies a container's inventory into it; and Tick, while enabled, reads the current UI
 * raycast and input to send claim, use or swap messages to the server. Each background's name is
 * its slot index, which Tick parses back. Initialize must run before Set or Tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


#pragma warning disable IDE0051, IDE1006

internal sealed class GenericInventory : MonoBehaviour, IInitializable
{
    private const int SIZE = 8;

    private SimpleEntity owner;
    private List<GameObject> backgrounds;
    private GameObject[] itemsGO;
    private Item[] items;

    private bool ticking = false;
    private Color invalidColor = GameColors.HIT;

    public void Initialize()
    {
        backgrounds = new List<GameObject>(SIZE);
        itemsGO = new GameObject[SIZE];
        items = new Item[SIZE];

        // Slot backgrounds use the hit colour at 25% alpha.
        invalidColor.a = 0.25f;

        for (var i = 0; i < SIZE; i++)
        {
            var background = Instantiate(GamePrefabs.ItemBackground);
            background.transform.SetParent(base.gameObject.transform);
            background.name = i.ToString();
            GameObjectUtils.SetScale(background, 0.8f, 0.8f, 0);
            // Four slots per row, 80 apart. For example, i = 5 gives x = 80, y = -80, the second
            // column of the second row.
            GameObjectUtils.MoveLocal(background, i % 4 * 80, (int)Math.Floor(i / 4f) * -80, 0);
            background.GetComponent<Image>().color = invalidColor;

            backgrounds.Add(background);

            var itemObject = Instantiate(GamePrefabs.BaseItem);
            itemObject.transform.SetParent(background.transform);
            GameObjectUtils.MoveLocal(itemObject, Vector3.zero);
            GameObjectUtils.SetScale(itemObject, 90, 90, 0);
            itemsGO[i] = itemObject;
        }
    }

    internal void SetEnabled(bool val)
    {
        ticking = val;
        if (val)
            Tick();
    }

    internal void Set(SimpleEntity owner)
    {
        // A non-container is ignored and the previous owner and items stay as they were.
        if (!(owner is IContainer container))
            return;
        this.owner = owner;
        for(var i = 0; i < SIZE; i++)
        {
            // Slots beyond the container's length, or with no item, are hidden and cleared, so a
            // smaller container still fills all 8 slots.
            if(i > container.Inventory.Length - 1 || container.Inventory[i] == null) {
                itemsGO[i].SetActive(false);
                items[i] = null;
                continue;
            }
            itemsGO[i].SetActive(true);
            itemsGO[i].GetComponent<Image>().sprite = container.Inventory[i].BaseItem.Textures.First();
            items[i] = container.Inventory[i];
        }
    }
    
    private bool ValidForClass(JsonItem item)
    {
        // Compares the item type with the local player's first four slot types.
        for(var i = 0; i < 4; i++) {
            if (owner.Manager.Map.Player.ObjectDesc.SlotTypes[i] == item.Type)
                return true;
        }
        return false;
    }

    internal void Tick()
    {
        if (!ticking)
            return;
        // Pressing the interact key on another entity's container sends an InvClaim with SlotId -1
        // instead of a slot index, then ends the tick.
        if(owner.Id != owner.Manager.Map.PlayerId && Input.GetKeyDown(OptionsHandler.GetKeyCode("interactKey"))) {
            CameraScript.CurrentNetwork.SendMessage(new Networking.InvClaim { ContainerId = owner.Id, SlotId = -1 });
            AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
            return;
        }

        // Only hits on this panel's backgrounds count; the background's name gives the slot index.
        foreach (var result in owner.Manager.Map.CurrentRaycast.Where(IsSlotBackground)) {
            byte index = Utils.ByteParseFast(result.gameObject.name);
            // With nothing held, a filled slot is either used with a middle click or shows its
            // tooltip on hover.
            if (!HeldItemHandler.HasItem()) {
                if (items[index] == null)
                    continue;
                if (Input.GetMouseButtonDown(2))
                {
                    CameraScript.CurrentNetwork.SendMessage(new Networking.UseItem()
                    {
                        SlotObject = new ObjectSlot()
                        {
                            SlotId = index,
                            ObjectId = owner.Id
                        },
                        ItemUsePos = Position.Zero
                    });
                }
                else
                {
                    EquipmentTooltipHandler.SetItem(items[index], result.gameObject.GetComponentsInChildren<Image>().First(x => x.name.Equals("BaseItem(Clone)")).sprite);
                }
            }

            if (Input.GetMouseButtonDown(0)) {
                if (!HeldItemHandler.HasItem()) { //If the player isn't holding any item
                    // Control-left-click on a container that is not the player's claims that one
                    // slot and ends the tick.
                    if(Input.GetKey(KeyCode.LeftControl) && owner.Id != owner.Manager.Map.PlayerId) {
                        CameraScript.CurrentNetwork.SendMessage(new Networking.InvClaim { ContainerId = owner.Id, SlotId = index });
                        AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
                        return;
                    }
                    var itemImage = result.gameObject.GetComponentsInChildren<Image>().First(x => x.name.Equals("BaseItem(Clone)"));
                    if (itemImage != null)
                        HeldItemHandler.SetItem(owner, index, itemImage.sprite); //Take item from slot
                }
                else {
                    // A swap is sent only if both moves pass AuditItem: the held item into this
                    // slot, and this slot's item back into the slot the held item came from.
                    // Dispatch supplies that original slot.
                    if (ItemUtils.AuditItem(owner as IContainer, HeldItemHandler.GetItem(), index) &&
                       ItemUtils.AuditItem(((HeldItemHandler.HeldItemData)HeldItemHandler.Data).container, (owner as IContainer).Inventory[index], ((HeldItemHandler.HeldItemData)HeldItemHandler.Data).slotId)) {
                        CameraScript.CurrentNetwork.SendMessage(new Networking.InvSwap
                        {
                            SlotObject1 = (ObjectSlot)HeldItemHandler.Dispatch(),
                            SlotObject2 = new ObjectSlot
                            {
                                ObjectId = owner.Id,
                                SlotId = index
                            }
                        }); //Swap items with server
                    }
                }
            }
        }
    }

    /// <summary>
    /// A hit counts only if it is one of this panel's backgrounds and has an Image.
    /// </summary>
    private bool IsSlotBackground(RaycastResult x) => backgrounds.Contains(x.gameObject) && x.gameObject.GetComponent<Image>() != null;
}
