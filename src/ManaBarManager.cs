/*
 * Draws the mana bar and a row of active-skill icons, and fires skills from their hotkeys.
 * Initialize stores the single instance that the static methods forward to; OnUpdate supplies the
 * player and OnSkillTreeChange fills the icons, and Update does nothing until both have run. Each
 * frame, Update resizes the bar and greys icons the player can't afford. While the map has focus,
 * it turns a hotkey press into a local shot or teleport check and a UseSkill message.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ManaBarManager : MonoBehaviour, IInitializable {
    private const float FullManaAmount = 300;

    private static GameObject indicator;
    private static TextMeshProUGUI manaText;
    private static ManaBarManager getInstance;

    [SerializeField] private List<Image> skillIndicators;

    private Skill[] skills;
    private Player player;

    public void Initialize() {
        getInstance = this;
        indicator = GetComponentsInChildren<Image>(true).First(comp => comp.gameObject.name == "ManaIndicator").gameObject;
        manaText = gameObject.GetComponentInChildren<TextMeshProUGUI>(true);
        OnSettingChanged();
    }

    internal static void OnUpdate(Player player) {
        getInstance.player = player;
        manaText.text = $"{player.MP}/{player.MaxMP + player.MPBoost}";
    }

    internal static void OnSkillTreeChange(SkillTreeUI tree) => getInstance.SetSkillIndicators(tree);

    private void SetSkillIndicators(SkillTreeUI tree) {
        skills = new Skill[skillIndicators.Count];

        var activeNodes = tree.SelectedSkills.Where(x => !x.Passive).Select(x => tree.GetNodeLookup()[x]).OrderBy(x => x.skill.Type).ToList();
        int i, t;
        // Each indicator takes one chain: starting from a node, following nodes that require the
        // current node's type replace it, and the first node that doesn't starts the next
        // indicator. E.g. sorted A, B requiring A, C gives B then C.
        for (i = 0, t = 0; i < skillIndicators.Count && t < activeNodes.Count; ++i) {
            var node = activeNodes[t++];
            for (; t < activeNodes.Count; ++t) {
                var upgradeFound = false;
                for (var j = 0; j < activeNodes[t].skill.Requirements.Length; j++) {
                    if (activeNodes[t].skill.Requirements[j] == node.skill.Type) {
                        node = activeNodes[t];
                        upgradeFound = true;
                    }
                }
                if (!upgradeFound)
                    break;
            }

            skills[i] = node.skill;
            skillIndicators[i].sprite = node.icon.sprite;
            skillIndicators[i].gameObject.SetActive(true);
        }

        // Indicators beyond the filled chains are hidden.
        for (var j = i; j < skillIndicators.Count; j++)
            skillIndicators[j].gameObject.SetActive(false);
    }

    internal static void OnSettingChanged() => manaText.gameObject.SetActive(PlayerPrefs.GetInt("drawStatText", 0) == 1);

    private void Update() {
        if (skills == null || player == null)
            return;

        // Bar width is MP over MaxMP plus MPBoost, scaled to 300 units.
        indicator.AnimateSizeDelta(new Vector2(player.MP / (float)(player.MaxMP + player.MPBoost) * FullManaAmount, indicator.GetComponent<RectTransform>().sizeDelta.y));

        float? mouseAngle = null;
        Vector3? mouseP = null;
        Position? skillPosition = null;
        for (var i = 0; i < skills.Length; i++) {
            var skill = skills[i];
            if (skill == null)
                continue;

            // Unaffordable skills are greyed and cannot fire.
            if (skill.ManaCost > player.MP)
                skillIndicators[i].color = Color.gray;
            else {
                skillIndicators[i].color = Color.white;

                if (InputHandler.Focus == typeof(Map) && Input.GetKeyDown(OptionsHandler.GetKeyCode($"useSkill{i}Key"))) {
                    // The mouse point and angle are computed at most once per frame and shared by
                    // every skill pressed in it.
                    if (!mouseAngle.HasValue) {
                        mouseP = CameraScript.self.ScreenToWorldPoint(Input.mousePosition);
                        // Negating atan2 of the player-minus-mouse offsets and subtracting 90
                        // degrees gives, in radians, the direction from the player to the mouse,
                        // as used with Cos and Sin below.
                        mouseAngle = -Mathf.Atan2(player.RenderedPosition.X - mouseP.Value.x, player.RenderedPosition.Y - mouseP.Value.y) - 90 * Mathf.Deg2Rad;
                    }

                    byte bulletId = 0;
                    var cancelled = false;
                    foreach (var effect in skill.ActivateEffects) {
                        switch (effect.Effect) {
                            case Structures.ActivateEffects.Shoot:
                                // The projectile starts 0.9 units from the player toward the
                                // mouse, and this position is what UseSkill sends.
                                skillPosition = player.RenderedPosition + new Position(0.9f * Mathf.Cos(mouseAngle.Value), 0.9f * Mathf.Sin(mouseAngle.Value));
                                bulletId = player.Shoot(skill.Projectile, mouseAngle.Value, skillPosition.Value);
                                break;
                            case Structures.ActivateEffects.Teleport:
                                skillPosition = new Position(mouseP.Value.x, mouseP.Value.y);
                                // A teleport is cancelled when the target tile is impassable or
                                // lies farther than MaximumDistance; squared values are compared,
                                // so no square root is needed.
                                if (!player.Manager.Map.Passable(skillPosition.Value.ToIntFloor())) {
                                    cancelled = true;
                                    break;
                                }
                                if (player.DistSqr(skillPosition.Value) > effect.MaximumDistance * effect.MaximumDistance) {
                                    cancelled = true;
                                    break;
                                }
                                break;
                            // Other effects skip to the next effect without setting a position.
                            default:
                                continue;
                        }

                        if (cancelled)
                            break;
                    }

                    // Effects that set no position leave skillPosition null, so nothing is sent;
                    // it can also carry over from an earlier skill in this frame.
                    if (!cancelled && skillPosition != null)
                        CameraScript.CurrentNetwork.SendMessage(new Networking.UseSkill {
                            BulletId = bulletId,
                            Position = skillPosition.Value,
                            Angle = new Structures.Angle(mouseAngle.Value),
                            Skill = skill.Type
                        });
                }
            }
        }
    }
}
