/*
 * Extension check for whether an item may go into a container slot, based on the slot type list in
 * the container's ObjectDesc.
 */
using System;
using UnityEngine;

internal static class ItemUtils
{
    /// <summary>
    /// Rejects only when a type is listed for the slot and it is neither All nor the item's base
    /// type; with slot types [Weapon, All], a Ring is refused in slot 0 but accepted in slot 1 or
    /// slot 5.
    /// </summary>
    internal static bool AuditItem(this IContainer container, Item item, Int32 slot)
    {
        if (item == null)
            return true;
        if (container.ObjectDesc.SlotTypes == null)
            return true;
        if (!(slot < container.ObjectDesc.SlotTypes.Count))
            return true;
        if (container.ObjectDesc.SlotTypes[slot] == "All")
            return true;
        if (item.BaseItem.Type == container.ObjectDesc.SlotTypes[slot])
            return true;
        return false;
    }
}
