/*
 * A single hover tooltip for skill nodes. Initialize stores the instance in a static field that
 * Open, OpenLocked and Close use, so it must run before any node is hovered. Set and SetLocked
 * fill the texts, size the panel to the description and pick a pivot. Update then keeps the panel
 * at the mouse each frame while it is active.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public sealed class SkillTooltipHandler: MonoBehaviour, IInitializable
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private TextMeshProUGUI label;
    [SerializeField]
    private TextMeshProUGUI typeCost;
    [SerializeField]
    private TextMeshProUGUI description;

    private static SkillTooltipHandler getInstance;

    public void Initialize()
    {
        getInstance = this;
    }

    internal static void Open(SkillNode node)
    {
        getInstance.Set(node);
        getInstance.gameObject.SetActive(true);
    }

    internal void Set(SkillNode node)
    {
        icon.sprite = node.icon.sprite;
        label.text = node.skill.Name;
        // A passive skill costing 1 reads "Passive-1 Skill Point", and an active one costing 3
        // reads "Active-3 Skill Points".
        typeCost.text = $"{(node.skill.Passive ? "Passive" : "Active")}-{node.skill.SkillPointCost} Skill Point{(node.skill.SkillPointCost == 1 ? string.Empty : "s")}";
        // Below, the width stays 600 and the height is 175 plus the description's preferred
        // height. The pivot corner follows the mouse's half of the screen, so the panel opens
        // toward the center: a mouse right of and above center gives pivot (1, 1).
        description.text = node.skill.Description;
        ((RectTransform)this.gameObject.transform).sizeDelta = new Vector2(600, 175 + this.description.GetPreferredValues().y);
        ((RectTransform)this.gameObject.transform).pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1 : 0, Input.mousePosition.y > Screen.height / 2f ? 1 : 0);
        // Places the panel at the mouse now rather than waiting for Unity's next Update call.
        Update();
    }

    internal static void OpenLocked(SkillNode node)
    {
        getInstance.SetLocked(node);
        getInstance.gameObject.SetActive(true);
    }

    internal void SetLocked(SkillNode node)
    {
        icon.sprite = node.icon.sprite;
        label.text = "Skill Locked";
        typeCost.text = string.Empty;
        description.text = "Find a rune around the Realm to unlock this skill.";
        ((RectTransform)this.gameObject.transform).sizeDelta = new Vector2(600, 175 + this.description.GetPreferredValues().y);
        ((RectTransform)this.gameObject.transform).pivot = new Vector2(Input.mousePosition.x > Screen.width / 2f ? 1 : 0, Input.mousePosition.y > Screen.height / 2f ? 1 : 0);
        Update();
    }

    internal static void Close()
    {
        getInstance.gameObject.SetActive(false);
    }

    private void Update()
    {
        this.gameObject.transform.position = Input.mousePosition;
    }
}
