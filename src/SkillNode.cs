/*
 * One clickable node in a skill tree UI. SkillTreeUI calls Init on every node of a tree, then
 * ResolveSiblings on every node, because the second step finds requirement and follow-up skills
 * through the lookup table that the first step fills. A click buys or refunds the node's skill
 * against the tree's SelectedSkills and AvailablePoints. The per-frame Update derives
 * interactability and color from the state of the requirement nodes. OnServerData reapplies
 * selection and lock state after the tree gets new data, and the node tells its connectors to
 * recolor whenever its active flag may have changed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public sealed class SkillNode : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private SkillTreeUI tree;

    private Image image;
    internal Button button;
    internal Image icon;

    internal bool active;
    private bool locked = false;

    /// <summary>
    /// Count of requirement nodes that are currently active, recomputed in Update; the click
    /// handlers of this node's requirements read it.
    /// </summary>
    internal int reqsMet;
    private List<SkillNode> reqs;

    internal Skill skill;
    internal readonly List<SkillConnector> connections = new List<SkillConnector>();
    internal List<SkillNode> next;
    private Dictionary<Skill, SkillNode> lookupTable;
    private Sprite originalSprite;

    /// <summary>
    /// Fills the shared lookup table, so every node must run Init before any ResolveSiblings call.
    /// The object name must parse as a SkillType. If it doesn't, skill stays null and no click
    /// listener is added.
    /// </summary>
    internal void Init(Dictionary<Skill, SkillNode> lookupTable)
    {
        this.lookupTable = lookupTable;

        // Takes the first SkillTreeUI among the parents, including inactive ones; indexing [0]
        // throws when there is none.
        tree = GetComponentsInParent<SkillTreeUI>(true)[0];
        button = gameObject.GetComponent<Button>();
        image = gameObject.GetComponent<Image>();
        // First throws when no child Image is named SkillIcon.
        icon = gameObject.GetComponentsInChildren<Image>(true).Where(x => x.name == "SkillIcon").First();

        SkillTree.SkillType skillType;
        if (System.Enum.TryParse(gameObject.name, out skillType))
        {
            if(SkillTree.SkillLookup.TryGetValue(skillType, out skill))
            {
                // Registering here lets the other nodes of the same tree find this one in
                // ResolveSiblings.
                lookupTable[skill] = this;
            }
            else
            {
                Debug.LogError($"Couldn't find skill {skillType} in the skill dictionary");
                return;
            }
        }
        else
        {
            Debug.LogError("Couldn't find Skill with the name " + gameObject.name);
            return;
        }

        button.interactable = false;
        // A refund is refused while any active follow-up node has fewer than two active
        // requirements, since this node may be the only one it relies on: reqsMet 1 blocks the
        // refund, while reqsMet 2 allows it. A purchase needs AvailablePoints to cover
        // SkillPointCost. Either success recalculates the tree's points, and then the connectors
        // recolor.
        button.onClick.AddListener(() =>
        {
            if(active)
            {
                foreach(SkillNode nextNode in next)
                {
                    if(nextNode.active && nextNode.reqsMet < 2)
                    {
                        return;
                    }
                }
                active = false;

                tree.SelectedSkills.Remove(skill);
                tree.CalculateAvailablePoints();
            }
            else
            {
                if (tree.AvailablePoints >= skill.SkillPointCost)
                {
                    active = true;
                    tree.SelectedSkills.Add(skill);
                    tree.CalculateAvailablePoints();
                }
                else { return; }
            }

            foreach(SkillConnector connector in connections)
            {
                connector.OnNodesChange();
            }
        });

        // For a skill with a lock, the real icon is saved so OnServerData can restore it once the
        // lock appears in UnlockedSkills.
        if (skill.Lock != SkillTree.SkillLock.None)
        {
            originalSprite = icon.sprite;
            if (!tree.UnlockedSkills.Contains(skill.Lock))
            {
                icon.sprite = tree.lockedSprite;
                locked = true;
            }
        }
    }

    internal void ResolveSiblings()
    {
        // The lists are created before the null-skill return, so Update and CreateConnections get
        // empty lists rather than null for nodes whose name failed to parse.
        reqs = new List<SkillNode>();
        next = new List<SkillNode>();
        if (this.skill == null) return;
        // Requirements hold skill types resolved through SkillLookup, whose indexer throws on an
        // unknown type, while Next holds Skill objects directly. Entries with no node in this tree
        // are skipped.
        foreach (var t in skill.Requirements)
        {
            SkillNode node;
            if (lookupTable.TryGetValue(SkillTree.SkillLookup[t], out node))
            {
                reqs.Add(node);
            }
        }

        foreach (var t in skill.Next)
        {
            SkillNode node;
            if (lookupTable.TryGetValue(t, out node))
            {
                next.Add(node);
            }
        }
        // Runs once here so interactability and color are right before the first frame.
        Update();
    }

    public void OnPointerEnter(PointerEventData data)
    {
        // The locked tooltip takes precedence over the normal one; a node without a skill shows no
        // tooltip at all.
        if (locked)
        {
            SkillTooltipHandler.OpenLocked(this);
            return;
        }
        if (this.skill == null) return;
        SkillTooltipHandler.Open(this);
    }

    public void OnPointerExit(PointerEventData data)
    {
        SkillTooltipHandler.Close();
    }

    internal void OnServerData()
    {
        if (this.skill == null) return;
        // Selection comes from tree.SelectedSkills, so that set must already hold the new data
        // when this runs.
        active = tree.SelectedSkills.Contains(skill);
        if(skill.Lock != SkillTree.SkillLock.None)
        {
            locked = !tree.UnlockedSkills.Contains(skill.Lock);
            icon.sprite = locked ? tree.lockedSprite : originalSprite;
        }

        Update();

        foreach (var c in connections)
        {
            c.OnNodesChange();
        }
    }

    /// <summary>
    /// Unity also calls this every frame, so met counts, interactability and colors follow point
    /// changes. An active node stays clickable so it can be refunded. A missing skill costs
    /// int.MaxValue and is never affordable.
    /// </summary>
    private void Update()
    {
        // A node with requirements can only be bought once at least one of them is active.
        // shouldGray turns true if any requirement's button is interactable, which shades this
        // node gray instead of the disabled color. Example: requirement A is active and B is not,
        // so reqsMet is 1, and with 3 points and a cost of 2 the button is interactable.
        if (reqs.Count > 0)
        {
            reqsMet = 0;
            bool shouldGray = false;
            foreach (var req in reqs)
            {
                if (req.active) reqsMet += 1;
                if (!shouldGray) shouldGray = req.button.interactable;
            }
            if (locked)
            {
                button.interactable = false;
                image.color = Color.gray;
            }
            else
            {
                int cost = (skill != null) ? skill.SkillPointCost : int.MaxValue;
                this.button.interactable = (active) || (reqsMet > 0 && tree.AvailablePoints >= cost);
                image.color = (active) ? GameColors.SKILL_ENABLED : (shouldGray ? Color.gray : GameColors.SKILL_DISABLED);
            }
            
        }
        else 
        {
            // A root node needs only enough points, and while unselected it is always gray.
            if (locked)
            {
                button.interactable = false;
                image.color = Color.gray;
            }
            else
            {
                int cost = (skill != null) ? skill.SkillPointCost : int.MaxValue;
                this.button.interactable = (active) || (tree.AvailablePoints >= cost);
                this.image.color = (active) ? GameColors.SKILL_ENABLED : Color.gray;
            }
        }
    }
}
