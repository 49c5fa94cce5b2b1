/*
 * Drives a six-wedge radial menu for swapping equipment. While one of four keys is held, Set fills
 * the wedges with inventory items matching that equipment slot's type, and Update highlights the
 * wedge in the mouse's direction. The slots array maps each wedge to an inventory index, and
 * currentSlotSelected holds the chosen index. Releasing the key makes Set send one InvSwap
 * exchanging that item with the equipment slot. Initialize must run before Update.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public sealed class ItemSelectionHandler : MonoBehaviour, IInitializable
{
    [SerializeField] private Image TopSection;
    [SerializeField] private Image TopLeftSection;
    [SerializeField] private Image BottomLeftSection;
    [SerializeField] private Image BottomSection;
    [SerializeField] private Image BottomRightSection;
    [SerializeField] private Image TopRightSection;

    private Image[] all;
    private Image[] allItems;
    private byte[] slots;
    private int displaying = 0;

    private byte currentSlotSelected;
    private Color selectedColor;

    public void Initialize()
    {
        // Wedges are stored clockwise from the top, which is the index order the angle tests in
        // Update rely on.
        all = new Image[6];
        all[0] = TopSection;
        all[1] = TopRightSection;
        all[2] = BottomRightSection;
        all[3] = BottomSection;
        all[4] = BottomLeftSection;
        all[5] = TopLeftSection;

        allItems = new Image[all.Length];
        for (int i = 0; i < all.Length; i++)
        {
            // First throws if a wedge has no child Image whose name contains "Item"; inactive
            // children are searched too.
            allItems[i] = all[i].GetComponentsInChildren<Image>(
                true).Where(x => x.name.Contains("Item")).First();
        }

        slots = new byte[all.Length];
        for (int i = 0; i < slots.Length; i++)
        {
            // 255 marks a wedge with no item, so Update cannot select it.
            slots[i] = 255;
        }
        for (int i = 0; i < all.Length; i++)
        {
            all[i].gameObject.SetActive(false);
        }
        selectedColor = GameColors.GILGOR_PURPLE;
        selectedColor.a = 0.5f;
    }

    private void Set(int numPressed, Player player)
    {
        // Update calls this every frame, so this early return rebuilds the wedges only when the
        // held key changes.
        if (displaying == numPressed)
            return;

        for (int i = 0; i < all.Length; i++)
        {
            all[i].gameObject.SetActive(numPressed != 0);
        }
        if (numPressed == 0) //Selected
        {
            // On release, displaying still holds the previous key, so weapon key 1 swaps
            // currentSlotSelected with equipment slot 0. displaying cannot be 0 here, because the
            // early return already catches 0 to 0.
            CameraScript.CurrentNetwork.SendMessage(new Networking.InvSwap
            {
                SlotObject1 = new ObjectSlot()
                {
                    ObjectId = player.Id,
                    SlotId = currentSlotSelected
                },

                SlotObject2 = new ObjectSlot()
                {
                    ObjectId = player.Id,
                    SlotId = (byte)(displaying - 1)
                }
            });
            displaying = numPressed;
            return;
        }

        int invIdx = 0;
        string slotType = player.ObjectDesc.SlotTypes[numPressed - 1];
        for (byte i = 0; i < player.Inventory.Length; i++)
        {
            // At most six matching items are shown; later matches are dropped.
            if (invIdx >= allItems.Length)
                break;

            Item item = player.Inventory[i];
            if (item == null)
                continue;

            if (item.BaseItem.Type == slotType)
            {
                allItems[invIdx].gameObject.SetActive(true);
                allItems[invIdx].sprite = item.BaseItem.Textures[0];
                slots[invIdx] = i;
                // Keeps the last match as the default, so releasing without hovering any wedge
                // still swaps that item.
                currentSlotSelected = i;
                invIdx++;
            }
        }
        // Unused wedges hide their icon and are marked empty, but the wedge itself stays visible.
        for (int i = invIdx; i < all.Length; i++)
        {
            allItems[i].gameObject.SetActive(false);
            slots[i] = 255;
        }
        displaying = numPressed;
    }

    private void Update()
    {
        if (GameManager.GetInstance == null)
            return;

        Player player = GameManager.GetInstance.Map.Player;
        if (player == null)
            return;

        int input = 0;
        if (InputHandler.Focus == typeof(Map))
        {
            // Only one key counts per frame, checked in this order. While focus is elsewhere none
            // counts, which acts as a release.
            if (Input.GetKey(OptionsHandler.GetKeyCode("weaponOpenKey"))) input = 1;
            else if (Input.GetKey(OptionsHandler.GetKeyCode("garmentOpenKey"))) input = 2;
            else if (Input.GetKey(OptionsHandler.GetKeyCode("ringOpenKey"))) input = 3;
            else if (Input.GetKey(OptionsHandler.GetKeyCode("artifactOpenKey"))) input = 4;
        }
        Set(input, player);

        if (input == 0)
            return;

        for (int i = 0; i < all.Length; i++)
        {
            // All wedges are reset to half-transparent white each frame before the hovered one is
            // tinted.
            all[i].color = new Color(1, 1, 1, 0.5f);
        }
        Vector3 mousePos = CameraScript.self.ScreenToWorldPoint(Input.mousePosition);
        // Worked case: a mouse straight above the player gives Atan2(0, negative) = π, and minus
        // π/2 leaves π/2, which falls in the Top range below.
        float rad = Utils.ConvertToPositiveRad(Mathf.Atan2(player.RenderedPosition.X - mousePos.x,
            player.RenderedPosition.Y - mousePos.y) - (Mathf.PI / 2));

        // Each range spans 60 degrees and the bounds are strict. An angle exactly on a border, or
        // one pointing at an empty wedge, changes nothing and keeps the earlier selection.
        if (rad > Mathf.PI * 1 / 3 && rad < Mathf.PI * 2 / 3 && slots[0] != 255)
        {
            TopSection.color = selectedColor;
            currentSlotSelected = slots[0];
        }
        else if (rad > Mathf.PI * 2 / 3 && rad < Mathf.PI && slots[1] != 255)
        {
            TopRightSection.color = selectedColor;
            currentSlotSelected = slots[1];
        }
        else if (rad > 0 && rad < Mathf.PI * 1 / 3 && slots[5] != 255)
        {
            TopLeftSection.color = selectedColor;
            currentSlotSelected = slots[5];
        }
        else if (rad > Mathf.PI && rad < Mathf.PI * 4 / 3 && slots[2] != 255)
        {
            BottomRightSection.color = selectedColor;
            currentSlotSelected = slots[2];
        }
        else if (rad > Mathf.PI * 4 / 3 && rad < Mathf.PI * 5 / 3 && slots[3] != 255)
        {
            BottomSection.color = selectedColor;
            currentSlotSelected = slots[3];
        }
        else if (rad > Mathf.PI * 5 / 3 && rad < Mathf.PI * 2 && slots[4] != 255)
        {
            BottomLeftSection.color = selectedColor;
            currentSlotSelected = slots[4];
        }
    }
}
