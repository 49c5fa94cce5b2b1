/*
 * Shows the player's first four inventory entries as equipment slot images, and moves those images
 * between the equipment panel and the inventory panel as input focus changes. OnUpdate sets each
 * slot's sprite, either the equipped item's texture or an empty outline chosen by slot type. Tick
 * places the slots, sizes the background for the first matching nearby interactable, and hands
 * that interactable to PartyManager. It then hit-tests the pointer against the slots to pick up an
 * item, swap items or show a tooltip. Slot indices 0 to 3 mean the same slot in Inventory,
 * SlotTypes and the InvSwap message.
 */
using Networking;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

internal class EquipmentDisplay : IDisposable
{
    /// <summary>
    /// Maps a slot-type name from ObjectDesc.SlotTypes to the index passed with "BlankEquipment" to
    /// GetSprite, which picks the empty-slot outline. A slot type missing from this table makes the
    /// lookup in OnUpdate throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, int> EquipmentOutlines = new Dictionary<string, int>()
    {
        { "Bow", 0 },
        { "Leather", 2 },
        { "Ring", 3 },
        { "Artifact", 4 },
        { "Sword", 5 },
        { "Wand", 6 },
        { "Dagger", 7 },
        { "Staff", 8 },
        { "Robe", 9 },
        { "Armor", 10 },
        { "Katana", 11 }
    };

    /// <summary>
    /// Local positions used while the slots are children of the inventory panel: one column at x =
    /// -425, spaced 80 units apart.
    /// </summary>
    static readonly Vector2 WEAPON_INV_POS = new Vector2(-425, -160);
    static readonly Vector2 GARMENT_INV_POS = new Vector2(-425, -240);
    static readonly Vector2 RING_INV_POS = new Vector2(-425, -320);
    static readonly Vector2 OTHER_INV_POS = new Vector2(-425, -400);
    /// <summary>
    /// Local positions under the equipment background: one row spaced 80 units apart and centred on
    /// zero (-120, -40, 40, 120).
    /// </summary>
    static readonly Vector2 WEAPON_EQ_POS = new Vector2(-120, -50);
    static readonly Vector2 GARMENT_EQ_POS = new Vector2(-40, -50);
    static readonly Vector2 RING_EQ_POS = new Vector2(40, -50);
    static readonly Vector2 OTHER_EQ_POS = new Vector2(120, -50);

    const int DEFAULT_MOVE_DISTANCE = 125;
    const int CONTAINER_MOVE_DISTANCE = 250;

    private readonly Player self;
    private readonly Image background;
    private readonly Image weaponSlot;
    private readonly Image garmentSlot;
    private readonly Image ringSlot;
    private readonly Image otherSlot;

    internal EquipmentDisplay(Player self)
    {
        this.self = self;
        // GameObject.Find returns null when no active object has the name, so these UI objects
        // must exist and be active when this display is built, or GetComponent throws.
        background = GameObject.Find("Equipment").GetComponent<Image>();
        weaponSlot = GameObject.Find("WeaponSlot").GetComponent<Image>();
        garmentSlot = GameObject.Find("GarmentSlot").GetComponent<Image>();
        ringSlot = GameObject.Find("RingSlot").GetComponent<Image>();
        otherSlot = GameObject.Find("OtherSlot").GetComponent<Image>();
        ringSlot.color = otherSlot.color = weaponSlot.color = garmentSlot.color = Color.white;
    }


    internal void OnUpdate()
    {
        // For each slot i (0 weapon, 1 garment, 2 ring, 3 other), show the equipped item's first
        // texture, or the blank outline for SlotTypes[i] when Inventory[i] is null.
        weaponSlot.sprite = self.Inventory[0] != null ? self.Inventory[0].BaseItem.Textures[0] : self.Manager.GameData.GetSprite("BlankEquipment", EquipmentOutlines[self.ObjectDesc.SlotTypes[0]]);
        garmentSlot.sprite = self.Inventory[1] != null ? self.Inventory[1].BaseItem.Textures[0] : self.Manager.GameData.GetSprite("BlankEquipment", EquipmentOutlines[self.ObjectDesc.SlotTypes[1]]);
        ringSlot.sprite = self.Inventory[2] != null ? self.Inventory[2].BaseItem.Textures[0] : self.Manager.GameData.GetSprite("BlankEquipment", EquipmentOutlines[self.ObjectDesc.SlotTypes[2]]);
        otherSlot.sprite = self.Inventory[3] != null ? self.Inventory[3].BaseItem.Textures[0] : self.Manager.GameData.GetSprite("BlankEquipment", EquipmentOutlines[self.ObjectDesc.SlotTypes[3]]);
    }

    internal void Tick()
    {
        // While the inventory has focus, the slots are reparented under the inventory panel and
        // slide to the column positions. Otherwise they go back under the background and slide to
        // the row.
        if (InputHandler.Focus == typeof(InventoryDisplay))
        {
            weaponSlot.gameObject.transform.SetParent(InventoryDisplay.GetInstance.gameObject.transform);
            garmentSlot.gameObject.transform.SetParent(InventoryDisplay.GetInstance.gameObject.transform);
            ringSlot.gameObject.transform.SetParent(InventoryDisplay.GetInstance.gameObject.transform);
            otherSlot.gameObject.transform.SetParent(InventoryDisplay.GetInstance.gameObject.transform);
            weaponSlot.AnimateMoveLocal(WEAPON_INV_POS, 1.5f);
            garmentSlot.AnimateMoveLocal(GARMENT_INV_POS, 1.5f);
            ringSlot.AnimateMoveLocal(RING_INV_POS, 1.5f);
            otherSlot.AnimateMoveLocal(OTHER_INV_POS, 1.5f); 

            // This branch looks only for a Container. The first one found grows the background to
            // 350 high and is passed to TryContainer. Every other kind of interactable is ignored
            // here.
            foreach (SimpleEntity entity in self.Manager.Map.GetInteractables())
            {
                if (entity is Container)
                {
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 350));
                    PartyManager.TryContainer(entity);
                    break;
                }
            }
        }
        else
        {
            weaponSlot.gameObject.transform.SetParent(background.transform);
            garmentSlot.gameObject.transform.SetParent(background.transform);
            ringSlot.gameObject.transform.SetParent(background.transform);
            otherSlot.gameObject.transform.SetParent(background.transform);
            
            weaponSlot.AnimateMoveLocal(WEAPON_EQ_POS, 1.5f);
            garmentSlot.AnimateMoveLocal(GARMENT_EQ_POS, 1.5f);
            ringSlot.AnimateMoveLocal(RING_EQ_POS, 1.5f);
            otherSlot.AnimateMoveLocal(OTHER_EQ_POS, 1.5f);
            // Height 100 marks that nothing has matched yet. Each matching case below overwrites
            // it, so a value still at 100 after the loop means the panel shrinks back to its base
            // size.
            float panelHeight = 100;
            
            // The first interactable that matches any case wins and the loop breaks, so the order
            // of GetInteractables decides which one is shown when several are nearby. A Container
            // uses a 350-high panel and every other case uses 225.
            foreach (SimpleEntity entity in self.Manager.Map.GetInteractables())
            {
                if (entity is Container)
                {
                    panelHeight = 350;
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 350));
                    PartyManager.TryContainer(entity);
                    break;
                }
                else if (entity is Portal)
                {
                    panelHeight = 225;
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 225));
                    // The lambda captures entity, so pressing Enter later sends UsePortal carrying
                    // that portal's Id.
                    PartyManager.TryDefault(entity.ObjectDesc.DungeonName, "Enter", new UnityAction(() =>
                    {
                        CameraScript.CurrentNetwork.SendMessage(new UsePortal()
                        {
                            ObjectId = entity.Id
                        });
                    }));
                    break;
                }
                else if (entity.ObjectDesc.Name.Equals("Old Blacksmith"))
                {
                    panelHeight = 225;
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 225));
                    PartyManager.TryDefault(entity.ObjectDesc.Name, "Talk", new UnityAction(() =>
                    {
                        // Opens a dialog whose confirm action sends PolishItems with this
                        // blacksmith's Id. The dialog result is handled through
                        // OldBlacksmithConversion.
                        QuickDialog.GetInstance.Open(entity.ObjectDesc.Name,
                            "Greetings Traveler! I hear you've been collecting broken equipment from around the Realm... Although they may look dull, they hold immense power. For 10 <sprite=6> I will polish all of your equipment for you.",
                            "Polish 10 <sprite=6>",
                            () => CameraScript.CurrentNetwork.SendMessage(new PolishItems() { BlacksmithId = entity.Id }),
                            DialogResultConversions.OldBlacksmithConversion);
                    }));
                    break;
                }
                else if (entity.ObjectDesc.Name.Equals("Vault Terminal"))
                {
                    panelHeight = 225;
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 225));
                    PartyManager.TryDefault(entity.ObjectDesc.Name, "Open", new UnityAction(() => VaultDisplay.GetInstance.Open()));
                    break;
                }
                else if (entity.ObjectDesc.Name.Equals("Character Painter"))
                {
                    panelHeight = 225;
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 225));
                    PartyManager.TryDefault(entity.ObjectDesc.Name, "Open", new UnityAction(() => CharacterPainterUI.Open()));
                    break;
                }
                else if (entity.ObjectDesc.Name.Equals("Skill Manager"))
                {
                    panelHeight = 225;
                    background.gameObject.AnimateSizeDelta(new Vector2(370, 225));
                    PartyManager.TryDefault(entity.ObjectDesc.Name, "Open", new UnityAction(() => SkillTreeUI.Open(self)));
                    break;
                }
            }

            if (panelHeight == 100)
            {
                background.gameObject.AnimateSizeDelta(new Vector2(370, 100));
            }
        }


        // Scans CurrentRaycast in order. The first entry that is one of the four slot objects sets
        // slotId and captures that slot's current sprite; 255 means the pointer is over no slot.
        var list = self.Manager.Map.CurrentRaycast;
        byte slotId = 255;
        Sprite slotSprite = null;
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i].gameObject == weaponSlot.gameObject)
            {
                slotId = 0;
                slotSprite = weaponSlot.sprite;
                break;
            }
            if (list[i].gameObject == garmentSlot.gameObject)
            {
                slotId = 1;
                slotSprite = garmentSlot.sprite;
                break;
            }

            if (list[i].gameObject == ringSlot.gameObject)
            {
                slotId = 2;
                slotSprite = ringSlot.sprite;
                break;
            }

            if (list[i].gameObject == otherSlot.gameObject)
            {
                slotId = 3;
                slotSprite = otherSlot.sprite;
                break;
            }
        }

        if (slotId != 255)
        {
            // Clicks count only while the inventory panel object is active, and only on the frame
            // the left mouse button goes down.
            if (InventoryDisplay.GetInstance.gameObject.activeSelf && Input.GetMouseButtonDown(0))
            {
                if (!HeldItemHandler.HasItem())
                {
                    // With nothing held, clicking a filled slot picks up its item along with its
                    // sprite. Clicking an empty slot does nothing.
                    if (slotSprite != null && self.Inventory[slotId] != null)
                    {
                        HeldItemHandler.SetItem(self, slotId, slotSprite);
                    }
                }
                else
                {
                    // With an item held, both directions of the swap are checked. The held item
                    // must fit this slot, and this slot's item (possibly null) must fit the held
                    // item's source container and slot. Only when both pass does Dispatch release
                    // the held item, whose slot is paired with this player's slot in InvSwap.
                    if (ItemUtils.AuditItem(self, HeldItemHandler.GetItem(), slotId)
                        && ItemUtils.AuditItem(((HeldItemHandler.HeldItemData)HeldItemHandler.Data).container, self.Inventory[slotId], ((HeldItemHandler.HeldItemData)HeldItemHandler.Data).slotId))
                    {
                        CameraScript.CurrentNetwork.SendMessage(new InvSwap()
                        {
                            SlotObject1 = (ObjectSlot)HeldItemHandler.Dispatch(),
                            SlotObject2 = new ObjectSlot()
                            {
                                ObjectId = self.Id,
                                SlotId = slotId
                            }
                        });
                    }
                }
            }

            // Hovering over a filled slot sets its tooltip on every Tick, whether or not a click
            // happened.
            if (self.Inventory[slotId] != null)
            {
                EquipmentTooltipHandler.SetItem(self.Inventory[slotId], slotSprite);
            }
        }
    }

    public void Dispose()
    {
        
    }
}
