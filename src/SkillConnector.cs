/*
 * A line between two skill nodes that recolors itself from their active flags. Assigning either
 * end adds the connector to that node's connections list, so the node can ask it to recolor after
 * a change.
 */
using UnityEngine.UI;
using UnityEngine;

public class SkillConnector : MonoBehaviour
{
    private SkillNode prev;
    private SkillNode next;
    private Image image;

    internal SkillNode Previous
    {
        get
        {
            return prev;
        }

        set
        {
            prev = value;
            value.connections.Add(this);
            OnNodesChange();
        }
    }

    internal SkillNode Next
    {
        get
        {
            return next;
        }

        set
        {
            next = value;
            value.connections.Add(this);
            OnNodesChange();
        }
    }

    /// <summary>
    /// Uses the enabled color when both ends are active, white when only the previous end is, and
    /// the disabled color otherwise, including when the previous end is unset.
    /// </summary>
    internal void OnNodesChange()
    {
        if(image == null)
        {
            image = gameObject.GetComponent<Image>();
        }

        if(prev != null && prev.active)
        {
            image.color = (next != null && next.active) ? GameColors.SKILL_CONNECTOR_ENABLED : Color.white;
        }
        else
        {
            image.color = GameColors.SKILL_DISABLED;
        }
    }
}
