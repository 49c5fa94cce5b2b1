/*
 * A skill tree window with one node hierarchy per class, shown by the player's class name.
 * Initialize wires each hierarchy in three passes: Init fills the lookup, ResolveSiblings reads
 * it, and CreateConnections reads the resulting next lists, so the order cannot change. Set
 * applies server data and Open shows the window for a player, and both store the player that
 * CalculateAvailablePoints and GetNodeLookup read. Closing by button or Escape disables the
 * object, and OnDisable then sends the selection to the network and hands input focus back to the
 * map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class SkillTreeUI : MonoBehaviour, IInitializable
{
    [SerializeField]
    private GameObject DecieverHolder;
    [SerializeField]
    private GameObject HunterHolder;
    [SerializeField]
    private TextMeshProUGUI skillPointCounter;
    [SerializeField]
    internal Sprite lockedSprite;

    [SerializeField]
    private Button closeButton;

    internal Dictionary<Skill, SkillNode> DeceiverNodeLookup = new Dictionary<Skill, SkillNode>();
    internal Dictionary<Skill, SkillNode> HunterNodeLookup = new Dictionary<Skill, SkillNode>();
    /// <summary>
    /// Skills currently bought; nodes add and remove entries on click, and Set replaces the whole
    /// set.
    /// </summary>
    internal HashSet<Skill> SelectedSkills = new HashSet<Skill>();
    internal HashSet<SkillTree.SkillLock> UnlockedSkills = new HashSet<SkillTree.SkillLock>();
    /// <summary>
    /// Points left after paying for SelectedSkills; this goes negative when the selection costs
    /// more than the level allows.
    /// </summary>
    internal int AvailablePoints;

    /// <summary>
    /// Set in Initialize, and the static methods below fail until then.
    /// </summary>
    private static SkillTreeUI getInstance;
    private Player player;

    public void Initialize()
    {
        getInstance = this;
        closeButton.onClick.AddListener(() => 
        {
            this.gameObject.SetActive(false);
        });

        SelectedSkills = new HashSet<Skill>();
        UnlockedSkills = new HashSet<SkillTree.SkillLock>();

        var deceiverNodes = DecieverHolder.GetComponentsInChildren<SkillNode>(true);
        foreach (var child in deceiverNodes)
        {
            // Every node is initialized before any ResolveSiblings call, because resolution looks
            // up other nodes in the table.
            child.Init(DeceiverNodeLookup);
        }
        foreach (var child in deceiverNodes)
        {
            child.ResolveSiblings();
        }
        CreateConnections(DeceiverNodeLookup, DecieverHolder);

        var hunterNodes = HunterHolder.GetComponentsInChildren<SkillNode>(true);
        foreach (var child in hunterNodes)
        {
            child.Init(HunterNodeLookup);
        }
        foreach (var child in hunterNodes)
        {
            child.ResolveSiblings();
        }
        CreateConnections(HunterNodeLookup, HunterHolder);
    }

    internal static bool HasSkill(SkillTree.SkillType type)
    {
        // The SkillLookup indexer throws for a type it does not hold.
        return getInstance.SelectedSkills.Contains(SkillTree.SkillLookup[type]);
    }

    /// <summary>
    /// Reads player, so it throws until Set or Open has stored one.
    /// </summary>
    internal Dictionary<Skill, SkillNode> GetNodeLookup()
    {
        // Only "Hunter" and "Deceiver" have a tree; any other class gets an empty lookup.
        switch (player.ObjectDesc.Name)
        {
            case "Hunter":
                return HunterNodeLookup;

            case "Deceiver":
                return DeceiverNodeLookup;
        }

        return new Dictionary<Skill, SkillNode>();
    }

    private void RefreshHolders()
    {
        // Any other class name leaves both holders as they were.
        switch (player.ObjectDesc.Name)
        {
            case "Hunter":
                DecieverHolder.SetActive(false);
                HunterHolder.SetActive(true);
                break;
            case "Deceiver":
                DecieverHolder.SetActive(true);
                HunterHolder.SetActive(false);
                break;
        }
    }

    internal static void Set(byte[] data, byte[] unlockedSkills, Player player)
    {
        getInstance.player = player;
        getInstance.SelectedSkills = SkillTree.Read(data);
        getInstance.UnlockedSkills = SkillTree.LockRead(unlockedSkills);
        // Points are recalculated before the nodes refresh, because each node's Update compares
        // its cost with AvailablePoints.
        getInstance.CalculateAvailablePoints();
        getInstance.RefreshHolders();
        // Only the current class's nodes get OnServerData; the other tree keeps its old state.
        foreach (var node in getInstance.GetNodeLookup())
        {
            node.Value.OnServerData();
        }
        ManaBarManager.OnSkillTreeChange(getInstance);
    }

    internal static void Open(Player player)
    {
        getInstance.player = player;
        getInstance.gameObject.SetActive(true);
        getInstance.CalculateAvailablePoints();
        InputHandler.Focus = typeof(SkillTreeUI);
    }

    internal void CalculateAvailablePoints()
    {
        // Without a player the counter shows zero.
        if (player == null)
        {
            AvailablePoints = 0;
            skillPointCounter.text = $"Skill Points: {AvailablePoints}";
            return;
        }
        int usedSkillPoints = 0;
        foreach(var skill in SelectedSkills)
        {
            usedSkillPoints += skill.SkillPointCost;
        }
        // Grants two points per full five levels, minus the cost of every selected skill, and
        // integer division drops the remainder. Example: level 23 gives 23 / 5 = 4, so 8 points,
        // and selected skills costing 3 and 2 leave 3.
        AvailablePoints = player.Level / 5 * 2 - usedSkillPoints;
        skillPointCounter.text = $"Skill Points: {AvailablePoints}";
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            this.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        var net = CameraScript.CurrentNetwork;
        if (net != null)
        {
            // Only the selection is sent; UnlockedSkills goes out as an empty array.
            net.SendMessage(new Networking.SetSkillTree() 
            { 
                TreeData = SkillTree.Write(SelectedSkills),
                UnlockedSkills = new byte[0]
            });
        }
        ManaBarManager.OnSkillTreeChange(this);
        InputHandler.Focus = typeof(Map);
        InputHandler.GetInstance.FrameLock();
        this.gameObject.SetActive(false);
    }

    private void CreateConnections(Dictionary<Skill, SkillNode> lookupTable, GameObject holder)
    {
        foreach(var node in lookupTable)
        {
            Vector2 position = node.Value.transform.localPosition;
            foreach (var next in node.Value.next)
            {
                // Each edge from a node to a follow-up becomes an Image in the holder that is 6
                // units thick, centered at the midpoint, rotated to the edge's angle and as long
                // as the distance between the nodes. Example: nodes at (0, 0) and (30, 40) give a
                // length of 50, a center of (15, 20) and an angle of about 53.13 degrees.
                GameObject connector = new GameObject("Connection");
                Image image = connector.AddComponent<Image>();
                image.rectTransform.SetParent(holder.transform);
                image.rectTransform.localScale = Vector3.one;
                // As the first sibling the line is drawn before, and so beneath, the nodes.
                image.rectTransform.SetAsFirstSibling();

                Vector2 nextPosition = next.transform.localPosition;

                float dx = nextPosition.x - position.x;
                float dy = nextPosition.y - position.y;

                float distance = Mathf.Sqrt(dx * dx + dy * dy);

                image.rectTransform.localPosition = new Vector3(position.x + dx/2, position.y + dy/2, 0);
                image.rectTransform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(dy, dx) * Mathf.Rad2Deg);
                image.rectTransform.sizeDelta = new Vector2(distance, 6);

                SkillConnector connection = connector.AddComponent<SkillConnector>();
                // These setters register the connector with both nodes and color it.
                connection.Previous = node.Value;
                connection.Next = next;
            }
        }
    }
}
