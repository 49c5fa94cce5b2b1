/*
 * Drives the vault screen: a singleton panel with a 7-column grid of the player's inventory slots
 * from index 4 on, and an 11 by 5 grid of 55 vault slots filled by the server. Opening, searching
 * and paging send a VaultRequest and disable the page buttons until OnResult stores the page
 * count, locked count and items and redraws the vault grid. Each frame, Update recolors the slots,
 * shows tooltips on hover and turns clicks into VaultInv, InvSwap or InvVault messages through
 * HeldItemHandler. Initialize builds every grid and SetPlayer sets the owner, so both must run
 * before results or frames are handled.
 */
using AssemblyCSharp;
using Networking;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class VaultDisplay : MonoBehaviour, IDisposable, IInitializable
{
    /// <summary>
    /// Vault slots shown per page. The last lockedAmount of them are drawn as locked.
    /// </summary>
    private const int VAULT_SIZE = 55;

    internal static VaultDisplay GetInstance;
    [SerializeField]
    private TMPro.TMP_InputField searchField;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button leftButton;
    [SerializeField]
    private Button rightButton;
    [SerializeField]
    private Sprite lockedSprite;

    private ServerPlayer owner;

    private List<GameObject> inventoryBackgrounds;
    private GameObject[] inventory;

    private List<GameObject> vaultBackgrounds;
    private GameObject[] vault;
    private Item[] vaultData;

    /// <summary>
    /// Page count and locked slot count come from the latest VaultResult. page is the 1-based page
    /// last requested.
    /// </summary>
    private byte pages;
    private byte lockedAmount;
    private byte page;

    public void Initialize()
    {
        // A second instance only logs a warning and stays unwired, with no grids built.
        if (GetInstance == null)
        {
            GetInstance = this;
            closeButton.onClick.AddListener(() => { Close(); });
            // Any change to the search text restarts at page 1 and requests the data again.
            searchField.onValueChanged.AddListener((string _) => { page = 1; RequestData(); });

            leftButton.onClick.AddListener(() => { DecrementPage(); });
            rightButton.onClick.AddListener(() => { IncrementPage(); });

            DisableButtons();

            inventoryBackgrounds = new List<GameObject>(InventoryDisplay.INVENTORY_SIZE);
            inventory = new GameObject[InventoryDisplay.INVENTORY_SIZE];
            for (int i = 0; i < InventoryDisplay.INVENTORY_SIZE; i++)
            {
                GameObject background = Instantiate(GamePrefabs.ItemBackground);
                background.transform.SetParent(gameObject.transform);
                // The name carries the real inventory index, i + 4, so Update can parse it
                // straight back into owner.Inventory. Cell 0 of this grid is named inv_4.
                background.name = "inv_" + (i + 4);
                background.SetScale(1f, 1f, 0f);
                (background.transform as RectTransform).sizeDelta = new Vector2(75f, 75f);
                // Seven columns 80 units apart, with each row 80 units lower. For example, i = 8
                // lands in column 1, row 1, at (-160, -230).
                background.MoveLocal(-240f + i % 7 * 80, -150 + (int)Math.Floor(i / 7f) * -80, 0f);
                inventoryBackgrounds.Add(background);

                GameObject itemObject = Instantiate(GamePrefabs.BaseItem);
                itemObject.transform.SetParent(background.transform);
                itemObject.MoveLocal(Vector3.zero);
                (itemObject.transform as RectTransform).sizeDelta = new Vector2(70f, 70f);
                itemObject.SetScale(1f, 1f, 0f);

                inventory[i] = itemObject;
            }

            vaultBackgrounds = new List<GameObject>(VAULT_SIZE);
            vault = new GameObject[VAULT_SIZE];
            for (int i = 0; i < VAULT_SIZE; i++)
            {
                GameObject background = Instantiate(GamePrefabs.ItemBackground);
                background.transform.SetParent(gameObject.transform);
                // Vault names hold the plain slot index, which Update and ValidForClass parse back
                // out.
                background.name = "vault_" + i;
                background.SetScale(1f, 1f, 0f);
                (background.transform as RectTransform).sizeDelta = new Vector2(75f, 75f);
                // Eleven columns from (-400, 320) at an 80-unit pitch. For example, i = 23 sits in
                // column 1, row 2, at (-320, 160).
                background.MoveLocal(-400 + i % 11 * 80, 320 + (int)Math.Floor(i / 11f) * -80, 0f);
                vaultBackgrounds.Add(background);

                GameObject itemObject = Instantiate(GamePrefabs.BaseItem);
                itemObject.transform.SetParent(background.transform);
                itemObject.MoveLocal(Vector3.zero);
                (itemObject.transform as RectTransform).sizeDelta = new Vector2(70f, 70f);
                itemObject.SetScale(1f, 1f, 0f);

                vault[i] = itemObject;
            }
        }
        else
            Debug.LogWarning("Only one VaultDisplay should be active at once");
    }

    internal void SetPlayer(Player player) => owner = player;

    /// <summary>
    /// Uses the player passed in, not the stored owner. Each cell maps to inventory index i + 4 and
    /// is shown only when that slot holds an item, using the item's first texture.
    /// </summary>
    internal void OnUpdate(Player owner)
    {
        for (int i = 0; i < InventoryDisplay.INVENTORY_SIZE; i++)
        {
            inventory[i].SetActive(owner.Inventory[i + 4] != null);
            inventory[i].GetComponent<Image>().sprite = owner.Inventory[i + 4]?.BaseItem.Textures.First();
        }
    }

    /// <summary>
    /// Needs owner set through SetPlayer, because reading the items uses its game data.
    /// </summary>
    internal void OnResult(VaultResult packet)
    {
        pages = packet.pages;
        lockedAmount = packet.lockedAmount;

        vaultData = Item.Read(packet.newInv, owner.Manager.GameData, true);

        for (int i = 0; i < VAULT_SIZE; i++)
        {
            // Locked slots are the tail of the grid: with lockedAmount 5, slots 50 to 54 show the
            // locked sprite whatever the data holds. Slots past the end of the data are hidden.
            if (i >= VAULT_SIZE - lockedAmount)
            {
                vault[i].SetActive(true);
                vault[i].GetComponent<Image>().sprite = lockedSprite;
            }
            else if (i >= vaultData.Length)
            {
                vault[i].SetActive(false);
            }
            else
            {
                vault[i].SetActive(vaultData[i] != null);
                vault[i].GetComponent<Image>().sprite = vaultData[i]?.BaseItem.Textures.First();
            }
        }

        // Page buttons become usable again only here, after a result arrives.
        CalculateButtons();
    }

    private void RequestData()
    {
        CameraScript.CurrentNetwork.SendMessage(new VaultRequest
        {
            Search = new VaultRequest.SearchData
            {
                Page = page,
                SearchTerm = searchField.text
            }
        });
        // Both buttons stay off until OnResult recalculates them, so no further page change can be
        // clicked before the reply.
        DisableButtons();
    }

    internal void Open()
    {
        // Gives the vault input focus and requests page 1 before showing the panel.
        InputHandler.Focus = typeof(VaultDisplay);

        page = 1;
        RequestData();

        gameObject.SetActive(true);
    }

    internal void Close()
    {
        // Focus returns to the map, and HeldItemHandler.Dispatch is called before the panel hides.
        InputHandler.Focus = typeof(Map);
        HeldItemHandler.Dispatch();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Also bounded by pages and by 1, independent of the button state.
    /// </summary>
    private void IncrementPage()
    {
        if (page < pages)
        {
            page++;
            RequestData();
        }
    }

    private void DecrementPage()
    {
        if (page > 1)
        {
            page--;
            RequestData();
        }
    }

    private void CalculateButtons()
    {
        // With a single page, both buttons end up disabled.
        rightButton.interactable = page != pages;
        leftButton.interactable = page != 1;
    }

    private void DisableButtons()
    {
        rightButton.interactable = false;
        leftButton.interactable = false;
    }

    private void Update()
    {
        // Nothing runs until SetPlayer has given the display an owner.
        if (owner == null)
            return;

        // Backgrounds are recolored first each frame, so the white hover highlight set below
        // overrides them for that frame. Locked tail slots get the locked color, items the player
        // cannot use get HIT, and everything else gets the normal color.
        vaultBackgrounds.ForEach(x => x.GetComponent<Image>().color = x.name.Replace("vault_", string.Empty).ByteParseFast() >= VAULT_SIZE - lockedAmount ? GameColors.ItemLockedBackground : ValidForClass(x) ? GameColors.ItemBackground : GameColors.HIT);
        inventoryBackgrounds.ForEach(x => x.GetComponent<Image>().color = InventoryDisplay.ValidForClass(x, owner) ? GameColors.ItemBackground : GameColors.HIT);

        List<UnityEngine.EventSystems.RaycastResult> hits = owner.Manager.Map.CurrentRaycast;

        foreach (UnityEngine.EventSystems.RaycastResult ray in hits.Where(x => inventoryBackgrounds.Contains(x.gameObject) && x.gameObject.GetComponent<Image>() != null))
        {
            // The name holds the real inventory index, so slotId indexes owner.Inventory directly.
            byte slotId = ray.gameObject.name.Replace("inv_", string.Empty).ByteParseFast();
            ray.gameObject.GetComponent<Image>().color = Color.white;

            // With nothing held, hovering an empty slot skips the rest of the loop, clicks
            // included. A filled slot shows its tooltip.
            if (HeldItemHandler.HasItem() == false)
            {
                if (owner.Inventory[slotId] == null)
                    continue;
                EquipmentTooltipHandler.SetItem(owner.Inventory[slotId], ray.gameObject.GetComponentsInChildren<Image>().First(x => x.name == "BaseItem(Clone)").sprite);
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (HeldItemHandler.HasItem() == false)
                {
                    Image image = ray.gameObject.GetComponentsInChildren<Image>().First(x => x.name == "BaseItem(Clone)");
                    if (image == null)
                        continue;
                    HeldItemHandler.SetItem(owner, slotId, image.sprite);
                }
                else
                {
                    // Dropping a vault item sends its Guid and the target slot. Any other held
                    // item is swapped only if this slot accepts it and its source container
                    // accepts this slot's item.
                    if (HeldItemHandler.CurrentHeld == HeldItemHandler.HeldType.Vault)
                    {
                        CameraScript.CurrentNetwork.SendMessage(new VaultInv
                        {
                            SlotId = slotId,
                            UUID = (Guid)HeldItemHandler.Dispatch()
                        });
                    }
                    else
                    {
                        if (owner.AuditItem(HeldItemHandler.GetItem(), slotId) && ((HeldItemHandler.HeldItemData)HeldItemHandler.Data).container.AuditItem(owner.Inventory[slotId], ((HeldItemHandler.HeldItemData)HeldItemHandler.Data).slotId))
                        {
                            CameraScript.CurrentNetwork.SendMessage(new InvSwap
                            {
                                SlotObject1 = (ObjectSlot)HeldItemHandler.Dispatch(),
                                SlotObject2 = new ObjectSlot
                                {
                                    ObjectId = owner.Id,
                                    SlotId = slotId
                                }
                            });
                        }
                    }
                }
            }
        }

        foreach (UnityEngine.EventSystems.RaycastResult ray in hits.Where(x => vaultBackgrounds.Contains(x.gameObject) && x.gameObject.GetComponent<Image>() != null))
        {
            byte slotId = (byte)ray.gameObject.name.Replace("vault_", string.Empty).IntParseFast();
            ray.gameObject.GetComponent<Image>().color = Color.white;

            if (HeldItemHandler.HasItem() == false)
            {
                // With nothing held, this bounds check also covers the pick-up below, so
                // vaultData[slotId] is in range there.
                if (vaultData == null || slotId >= vaultData.Length || vaultData[slotId] == null)
                    continue;
                EquipmentTooltipHandler.SetItem(vaultData[slotId], ray.gameObject.GetComponentsInChildren<Image>().First(x => x.name == "BaseItem(Clone)").sprite);
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (HeldItemHandler.HasItem() == false)
                {
                    if (vaultData[slotId] != null)
                        HeldItemHandler.SetItem(vaultData[slotId], ray.gameObject.GetComponentsInChildren<Image>().First(x => x.name == "BaseItem(Clone)").sprite);
                }
                else
                {
                    // Clicking a vault slot while holding a vault item dispatches it and sends
                    // nothing. Holding any other item sends InvVault with that item's source slot.
                    if (HeldItemHandler.CurrentHeld == HeldItemHandler.HeldType.Vault)
                    {
                        Debug.Log($"ignoring {(Guid)HeldItemHandler.Dispatch()}");
                    }
                    else
                    {
                        CameraScript.CurrentNetwork.SendMessage(new InvVault
                        {
                            SlotId = ((ObjectSlot)HeldItemHandler.Dispatch()).SlotId
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empty or out-of-range slots count as valid. Otherwise the item's type must match one of the
    /// owner's first four slot types.
    /// </summary>
    private bool ValidForClass(GameObject bg)
    {
        byte slotId = bg.gameObject.name.Replace("vault_", string.Empty).ByteParseFast();

        if (vaultData == null || slotId >= vaultData.Length || vaultData[slotId] == null)
            return true;

        for (int i = 0; i < 4; i++)
        {
            if (owner.ObjectDesc.SlotTypes[i] == vaultData[slotId].BaseItem.Type)
                return true;
        }
        return false;
    }

    private void OnDestroy() => Dispose();
    /// <summary>
    /// Clears the singleton only if it points at this instance, then drops the grids and removes
    /// the button and search listeners. OnDestroy calls this as well.
    /// </summary>
    public void Dispose()
    {
        if (GetInstance == this)
            GetInstance = null;
        inventory = null;
        inventoryBackgrounds = null;
        vault = null;
        vaultBackgrounds = null;
        closeButton.onClick.RemoveAllListeners();
        searchField.onValueChanged.RemoveAllListeners();
        rightButton.onClick.RemoveAllListeners();
        leftButton.onClick.RemoveAllListeners();
    }
}
