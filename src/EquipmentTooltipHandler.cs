/*
 * Shows a tooltip panel at the mouse cursor describing an equipment item. SetItem(Item, Sprite)
 * activates the panel, moves it to the cursor, sets the icon and checks whether the player's class
 * can use the item. The private overload then walks every child Image, Text and TextMeshProUGUI
 * under the panel and fills in, resizes or hides each one by its GameObject name. The panel, icon
 * and a reused StringBuilder are static fields set in Start, so SetItem and ClearItem only work
 * after Start has run. Update hides the panel every frame, so it stays visible only in frames
 * where SetItem is called after that Update, and LateUpdate hides it again whenever
 * HeldItemHandler is showing a held item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public sealed class EquipmentTooltipHandler : MonoBehaviour {
    static GameObject self;
    static Image itemIcon;
    static StringBuilder ExtDataBuilder;
    void Start() {
        self = gameObject;
        // Searches inactive children too; First throws if no child Image is named "Image".
        itemIcon = GetComponentsInChildren<Image>(true).First(x => x.gameObject.name == "Image");
        ExtDataBuilder = new StringBuilder();
        // The panel starts hidden until the first SetItem.
        self.SetActive(false);
    }

    void Update() {
        ClearItem();
    }

    void LateUpdate() {
        // LateUpdate runs after every Update, so this overrides any SetItem call made earlier in
        // the same frame.
        if (HeldItemHandler.HasItem()) { //if this is the case, HeldItemHandler is overlapping this UI
            ClearItem();
        }
    }

    internal static void SetItem(Item newItem, Sprite icon) {
        self.SetActive(true);
        // Input.mousePosition is in screen pixels, so the panel's position follows the cursor's
        // screen coordinates.
        GameObjectUtils.Move(self, Input.mousePosition.x, Input.mousePosition.y);
        itemIcon.sprite = icon;
        SetItem(newItem, ValidForClass(newItem.BaseItem));
    }

    /// <summary>
    /// Items that are not Usable count as valid for any class. Usable items are valid only when
    /// their Type equals one of the first four slot types of the player's class description, for
    /// example a match at SlotTypes[2] returns true.
    /// </summary>
    static bool ValidForClass(JsonItem item) {
        if (!item.Usable)
            return true;

        for (int i = 0; i < 4; i++) {
            if (GameManager.GetInstance.Map.Player.ObjectDesc.SlotTypes[i] == item.Type)
                return true;
        }
        return false;
    }

    internal static void ClearItem() {
        self.SetActive(false);
    }

    /// <summary>
    /// Each branch ends with continue, so any child whose name matches no case is left exactly as
    /// it was.
    /// </summary>
    static void SetItem(Item item, bool valid) {
        foreach (Image asset in self.GetComponentsInChildren<Image>(true))
            switch (asset.gameObject.name) {
                case "LevelBackground":
                    // The level background is shown only for Usable items.
                    asset.gameObject.SetActive(item.BaseItem.Usable);
                    continue;
                case "LevelProgressBar":
                    (asset.transform as RectTransform).sizeDelta = new Vector2(Mathf.Clamp(((float)item.XP / ((50 + (item.Level - 1) * 100))) * 395, 0, 395), (asset.transform as RectTransform).sizeDelta.y);
                    continue;
                case "Divider":
                    // The divider is tinted with GameColors.HIT when the player's class cannot use
                    // the item.
                    asset.color = valid ? Color.white : GameColors.HIT;
                    continue;
            }

        foreach (Text text in self.GetComponentsInChildren<Text>(true))
            switch (text.gameObject.name) {
                case "LevelText":
                    text.text = $"Level {item.Level}";
                    continue;
                case "Description":
                    text.text = item.BaseItem.Description;
                    continue;
                case "Shots":
                    // The line is hidden for single-shot items, but its text is still written.
                    text.gameObject.SetActive(item.BaseItem.Shots > 1);
                    text.text = $"Shots: <color=#DBDE64>{item.BaseItem.Shots}</color>";
                    continue;
                case "Damage":
                    // Damage and Range both read only the first projectile and are hidden when
                    // Projectiles is null.
                    if (item.BaseItem.Projectiles == null) {
                        text.gameObject.SetActive(false);
                        continue;
                    }
                    text.gameObject.SetActive(true);
                    text.text = $"Damage: <color=#DBDE64>{item.BaseItem.Projectiles[0].Damage}</color>";
                    continue;
                case "RateOfFire":
                    // The line is shown only when the rate differs from 1, and the value is shown
                    // as a percentage, so 1.5 becomes "150%".
                    text.gameObject.SetActive(item.BaseItem.RateOfFire != 1);
                    text.text = $"Fire Rate: <color=#DBDE64>{item.BaseItem.RateOfFire * 100}%</color>";
                    continue;
                case "Range":
                    if (item.BaseItem.Projectiles == null) {
                        text.gameObject.SetActive(false);
                        continue;
                    }
                    text.gameObject.SetActive(true);
                    // Range is Speed / 10 * LifeTime / 1000. For example, Speed 100 and LifeTime
                    // 500 give 10 * 500 / 1000 = 5.
                    text.text = $"Range: <color=#DBDE64>{((item.BaseItem.Projectiles[0].Speed / 10f) * item.BaseItem.Projectiles[0].LifeTime) / 1000f}</color>";
                    continue;
                case "StatBoosts":
                    if (item.BaseItem.StatsBoost == null) {
                        text.gameObject.SetActive(false);
                        continue;
                    }

                    // The line is hidden when StatsBoost is null or empty, and otherwise is
                    // rebuilt from scratch on each call.
                    text.gameObject.SetActive(item.BaseItem.StatsBoost.Count > 0);
                    text.text = string.Empty;
                    foreach (KeyValuePair<int, int> kv in item.BaseItem.StatsBoost) {
                        // HP and MP gain Level - 1, while the other listed stats gain floor((Level
                        // - 1) / 5). At level 11 that is +10 and +2; at level 1 both are 0, and
                        // the green "(+n)" suffix is omitted.
                        var hpMpBonus = item.Level - 1;
                        var statBonus = (int)Math.Floor(hpMpBonus / (double)5);
                        if ((StatsType)kv.Key == StatsType.MaximumHP)
                            text.text += $"Health Points: <color=#DBDE64>{kv.Value + hpMpBonus}</color> {(hpMpBonus > 0 ? $"<color=#008000>(+{hpMpBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.MaximumMP)
                            text.text += $"Mana Points: <color=#DBDE64>{kv.Value + hpMpBonus}</color> {(hpMpBonus > 0 ? $"<color=#008000>(+{hpMpBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.Attack)
                            text.text += $"Attack: <color=#DBDE64>{kv.Value + statBonus}</color> {(statBonus > 0 ? $"<color=#008000>(+{statBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.Defense)
                            text.text += $"Defense: <color=#DBDE64>{kv.Value + statBonus}</color> {(statBonus > 0 ? $"<color=#008000>(+{statBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.Speed)
                            text.text += $"Speed: <color=#DBDE64>{kv.Value + statBonus}</color> {(statBonus > 0 ? $"<color=#008000>(+{statBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.Vitality)
                            text.text += $"Vitality: <color=#DBDE64>{kv.Value + statBonus}</color> {(statBonus > 0 ? $"<color=#008000>(+{statBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.Wisdom)
                            text.text += $"Wisdom: <color=#DBDE64>{kv.Value + statBonus}</color> {(statBonus > 0 ? $"<color=#008000>(+{statBonus})</color>" : string.Empty)}\n";
                        if ((StatsType)kv.Key == StatsType.Dexterity)
                            text.text += $"Dexterity: <color=#DBDE64>{kv.Value + statBonus}</color> {(statBonus > 0 ? $"<color=#008000>(+{statBonus})</color>" : string.Empty)}\n";
                        // Evasion gets no level bonus, and stat keys not listed here add no line.
                        if ((StatsType)kv.Key == StatsType.Evasion)
                            text.text += $"Evasion: <color=#DBDE64>{kv.Value}</color>\n";
                    }
                    // Removes the newline left after the last stat line.
                    text.text = text.text.TrimEnd('\n');
                    continue;
                case "Tips":
                    // Tips is shown only for consumables, and its text is left as authored.
                    if (!item.BaseItem.Consumable) {
                        text.gameObject.SetActive(false);
                        continue;
                    }
                    text.gameObject.SetActive(true);
                    continue;
                case "Usable":
                    // The warning is shown only when ValidForClass failed, and it names the
                    // player's class description.
                    if (valid) {
                        text.gameObject.SetActive(false);
                        continue;
                    }
                    text.gameObject.SetActive(true);
                    text.text = "Not Usable by " + GameManager.GetInstance.Map.Player.ObjectDesc.Name;
                    continue;
                case "ExtData":
                    // The line is hidden when ExtData is null or empty. Otherwise the entries are
                    // joined with newlines and no trailing newline, using the shared builder,
                    // which is cleared first.
                    if (item.BaseItem.ExtData == null || item.BaseItem.ExtData.Count == 0) {
                        text.gameObject.SetActive(false);
                        continue;
                    }

                    text.gameObject.SetActive(true);
                    ExtDataBuilder.Clear();
                    for (int i = 0; i < item.BaseItem.ExtData.Count; i++) {
                        ExtDataBuilder.Append(item.BaseItem.ExtData[i]);
                        if (i != item.BaseItem.ExtData.Count - 1) {
                            ExtDataBuilder.Append("\n");
                        }
                    }
                    text.text = ExtDataBuilder.ToString();
                    continue;
            }
        foreach (TMPro.TextMeshProUGUI text in self.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true))
            switch (text.gameObject.name) {
                case "Name":
                    // Positive tiers get a "T{tier} " prefix and a white panel background. Tier -2
                    // and tier -3 get rarity labels and background colors, and any other tier (0,
                    // -1, below -3) gets no prefix and a white background.
                    if (item.BaseItem.Tier > 0) {
                        text.text = $"T{item.BaseItem.Tier} ";
                        self.GetComponent<Image>().color = Color.white;
                    }
                    else
                        switch (item.BaseItem.Tier) {
                            case -2:
                                text.text = "<color=#3FFF00>Common</color> ";
                                self.GetComponent<Image>().color = GameColors.COMMON;
                                break;
                            case -3:
                                text.text = "<color=#278C8A>Uncommon</color> ";
                                self.GetComponent<Image>().color = GameColors.UNCOMMON;
                                break;
                            default:
                                text.text = string.Empty;
                                self.GetComponent<Image>().color = Color.white;
                                break;
                        }
                    // A custom name that is not null or whitespace replaces the base name and is
                    // tinted purple.
                    text.text += item.Name.IsNullOrWhiteSpace() ? item.BaseItem.Name : $"<color=#8900FF>{item.Name}</color>";
                    continue;
            }
        // Forces an immediate layout rebuild so the panel's size reflects the new texts and
        // toggled lines in this same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(self.transform as RectTransform);
    }
}
