/*
 * While Left Alt is held at pointer down, shows a panel and rewrites each child label that names a
 * stat with the owner's current value and positive boost; pointer up hides it again. The owner is
 * a static field shared by all handlers, so SetOwner must be called before the first PointerDown.
 */
using UnityEngine;

public class StatsButtonHandler : MonoBehaviour
{
    public GameObject background;
    static Player owner;
    internal static void SetOwner(Player player)
    {
        owner = player;
    }

    public void PointerDown()
    {
        if (!Input.GetKey(KeyCode.LeftAlt))
            return;
        background.SetActive(true);
        // Labels are found by the stat name in their current text; the new text keeps that name,
        // so the same label matches again on the next press.
        foreach (var label in background.GetComponentsInChildren<TMPro.TextMeshProUGUI>())
        {
            if (label.text.Contains("Dexterity"))
            {
                label.text = "Dexterity: " + GetStat(StatUtils.PlayerStats.DEX);
                // Yellow when the stat minus its boost reaches element 2 of the matching
                // ObjectDesc array: a stat of 60 with a boost of 5 is compared as 55, so a
                // threshold of 55 turns it yellow.
                label.color = owner.PlayerStats[(int)StatUtils.PlayerStats.DEX] - owner.Boosts[(int)StatUtils.PlayerStats.DEX] >= owner.ObjectDesc.PlayerDexterity[2] ? Color.yellow : Color.white;
            }
            else if (label.text.Contains("Speed"))
            {
                label.text = "Speed: " + GetStat(StatUtils.PlayerStats.SPD);
                label.color = owner.PlayerStats[(int)StatUtils.PlayerStats.SPD] - owner.Boosts[(int)StatUtils.PlayerStats.SPD] >= owner.ObjectDesc.PlayerSpeed[2] ? Color.yellow : Color.white;
            }
            else if (label.text.Contains("Vitality"))
            {
                label.text = "Vitality: " + GetStat(StatUtils.PlayerStats.VIT);
                label.color = owner.PlayerStats[(int)StatUtils.PlayerStats.VIT] - owner.Boosts[(int)StatUtils.PlayerStats.VIT] >= owner.ObjectDesc.PlayerVitality[2] ? Color.yellow : Color.white;
            }
            else if (label.text.Contains("Wisdom"))
            {
                label.text = "Wisdom: " + GetStat(StatUtils.PlayerStats.WIS);
                label.color = owner.PlayerStats[(int)StatUtils.PlayerStats.WIS] - owner.Boosts[(int)StatUtils.PlayerStats.WIS] >= owner.ObjectDesc.PlayerWisdom[2] ? Color.yellow : Color.white;
            }
            else if (label.text.Contains("Defense"))
            {
                label.text = "Defense: " + GetStat(StatUtils.PlayerStats.DEF);
                label.color = owner.PlayerStats[(int)StatUtils.PlayerStats.DEF] - owner.Boosts[(int)StatUtils.PlayerStats.DEF] >= owner.ObjectDesc.PlayerDefense[2] ? Color.yellow : Color.white;
            }
            else if (label.text.Contains("Attack"))
            {
                label.text = "Attack: " + GetStat(StatUtils.PlayerStats.ATK);
                label.color = owner.PlayerStats[(int)StatUtils.PlayerStats.ATK] - owner.Boosts[(int)StatUtils.PlayerStats.ATK] >= owner.ObjectDesc.PlayerAttack[2] ? Color.yellow : Color.white;
            }
            else if (label.text.Contains("Evasion"))
                label.text = $"Evasion: {owner.PlayerStats[(int)StatUtils.PlayerStats.EVA]}";
        }
    }

    private string GetStat(StatUtils.PlayerStats stat)
    {
        // Only positive boosts are shown: a stat of 60 with a boost of 5 gives "60 (+5)", while a
        // boost of 0 or less gives just "60".
        if (owner.Boosts[(int)stat] > 0)
            return string.Format("{0} ({1}{2})", owner.PlayerStats[(int)stat], owner.Boosts[(int)stat] > 0 ? "+" : string.Empty, owner.Boosts[(int)stat]);
        return owner.PlayerStats[(int)stat].ToString();
    }

    public void PointerUp()
    {
        // Hides the panel even if Alt was released after the press.
        background.SetActive(false);
    }
}
