/*
 * Shows status-effect icons above an entity and, for the player, the heal particle and the health
 * bar's recovering state. Outside code writes the two 32-bit halves of the effect mask; OnUpdate
 * combines them into ConditionEffects, adds or removes pooled icons for each tracked effect, lays
 * the icons out in a row, and handles the Recovering visuals. Icons come from a static pool shared
 * by every handler and go back to it when removed or on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable IDE0060, IDE0090, IDE0090, IDE0066, IDE0018

internal sealed class EntityConditionHandler : IDisposable
{
    /// <summary>
    /// Low and high 32 bits of the 64-bit effect mask. The combined ConditionEffects value only
    /// changes when OnUpdate runs.
    /// </summary>
    internal int conditionEffects1;
    internal int conditionEffects2;
    internal SimpleEntity Parent { private get; set; }
    private ConditionEffects ConditionEffects;
    private ParticleSystem healParticle;
    private ParticleSystemRenderer healParticleRenderer;
    /// <summary>
    /// For each tracked effect: Item1 is the sprite index in the "ConditionalEffects" sheet, and
    /// Item2 says whether gaining the effect shows a red notification on a Character.
    /// </summary>
    private static readonly Dictionary<ConditionEffectIndex, Tuple<int, bool>> conditionalEffectData =
        new Dictionary<ConditionEffectIndex, Tuple<int, bool>>()
        {
            { ConditionEffectIndex.Recovering, Tuple.Create(0, false)},
            { ConditionEffectIndex.Armored, Tuple.Create(2, false)},
            { ConditionEffectIndex.Invincible, Tuple.Create(1, false)},
            { ConditionEffectIndex.Slowed, Tuple.Create(3, true)},
            { ConditionEffectIndex.Bleeding, Tuple.Create(4, true)},
            { ConditionEffectIndex.Confused, Tuple.Create(19, true)},
            { ConditionEffectIndex.Dazed, Tuple.Create(20, true)},
            { ConditionEffectIndex.Paralyzed, Tuple.Create(24, true)},
        };
    /// <summary>
    /// Static, so it is shared by every handler. Pooled icons are inactive and parented under
    /// EntityPool.
    /// </summary>
    private static readonly List<GameObject> objectPool = new List<GameObject>();
    private Dictionary<ConditionEffectIndex, GameObject> objects = new Dictionary<ConditionEffectIndex, GameObject>();
    internal EntityConditionHandler(SimpleEntity parent) => Parent = parent;

    internal bool HasConditionEffect(ConditionEffects eff) => (ConditionEffects & eff) != 0;
    /// <summary>
    /// Tests a single bit by index; for example, index 3 checks (mask &gt;&gt; 3) &amp; 1.
    /// </summary>
    internal bool HasConditionEffect(ConditionEffectIndex eff) => (((ulong)ConditionEffects >> (int)eff) & 1) != 0;

    internal void OnUpdate()
    {
        // The low half is masked because casting a negative int to long sign-extends it. Without
        // the mask, conditionEffects1 = -1 would also set every bit of the high half.
        ConditionEffects = (ConditionEffects)((long)conditionEffects2 << 32 | ((long)conditionEffects1 & 0xFFFFFFFF));
        foreach(var effect in conditionalEffectData) {
            // Only changes are acted on, so the icon is created and the notification shown once
            // when an effect is gained, and the icon is returned once when the effect ends.
            if (!objects.ContainsKey(effect.Key)) {
                if (HasConditionEffect(effect.Key)) {
                    GameObject obj = GetObjectFromPool();
                    obj.GetComponent<Image>().sprite = Parent.Manager.GameData.GetSprite("ConditionalEffects", effect.Value.Item1);
                    objects.Add(effect.Key, obj);
                    if (effect.Value.Item2 && Parent is Character chr)
                        chr.ApplyNotification(effect.Key.ToString(), Color.red, false);
                }
            } else {
                if (!HasConditionEffect(effect.Key)) {
                    ReturnObjectToPool(objects[effect.Key]);
                    objects.Remove(effect.Key);
                }
            }
        }

        int counter = 0;
        foreach(GameObject icon in objects.Values) {
            // Places the icons 0.5 apart, centred on the entity. With 3 icons the x positions are
            // -0.5, 0 and 0.5. The height is 0.9 × Size/100.
            GameObjectUtils.MoveLocal(icon, -(objects.Count - 1) / 4f + counter / 2f, 1.8f * (Parent.Size / 100f)/2f, 0);
            counter++;
        }

        if (Parent is Player) {
            // The particle is only managed when the particle option is 1, but the health bar's
            // recovering state is updated either way.
            if (PlayerPrefs.GetInt("particleMaster", 0) == 1) {
                if (healParticle == null) {
                    if (HasConditionEffect(ConditionEffectIndex.Recovering)) {
                        healParticle = ParticleHandler.CreateParticle(
                            "HealParticle", 
                            Parent.Child.transform, 
                            Vector2.zero,
                            false
                        );
                        healParticleRenderer = healParticle.GetComponent<ParticleSystemRenderer>();
                    }
                } else {
                    if (!HasConditionEffect(ConditionEffectIndex.Recovering)) {
                        // The particle is stopped and the references dropped, so a later
                        // Recovering effect creates a new one.
                        healParticle.Stop();
                        healParticle = null;
                        healParticleRenderer = null;
                    }
                }
                if (healParticleRenderer != null)
                    healParticleRenderer.sortingOrder = Parent.SpriteChild.sortingOrder - 10;
            }
            HealthBarManager.Recovering(HasConditionEffect(ConditionEffectIndex.Recovering));
        }
    }

    private GameObject CreateDefaultObject()
    {
        GameObject obj = new GameObject("ConditionalEffectUI");
        Image img  = obj.AddComponent<Image>();
        img.rectTransform.sizeDelta = new Vector2(0.5f, 0.5f);
        return obj;
    }

    private GameObject GetObjectFromPool()
    {
        GameObject obj;
        if (objectPool.Count > 0) {
            // Reuses the first pooled icon if there is one; otherwise it makes a new one.
            obj = objectPool.First();
            objectPool.Remove(obj);
            obj.SetActive(true);
        }
        else obj = CreateDefaultObject();
        obj.transform.SetParent(Parent.Canvas.transform);
        (obj.transform as RectTransform).SetAsFirstSibling();
        GameObjectUtils.SetScale(obj, Vector3.one);
        // Matches the icon's rotation to the map at the moment it is taken from the pool.
        GameObjectUtils.SetRotation(obj, Map.Rotation);
        return obj;
    }

    private void ReturnObjectToPool(GameObject go)
    {
        // Deactivated and parented under EntityPool so it no longer follows the entity.
        go.SetActive(false);
        go.transform.SetParent(EntityPool.GetInstance.transform);
        objectPool.Add(go);
    }

    public void Dispose()
    {
        // Returns every icon to the shared pool. Because objects is then null, OnUpdate must not
        // run after Dispose.
        foreach (var entry in objects)
            ReturnObjectToPool(entry.Value);
        if (healParticle != null)
            healParticle.Stop();
        healParticle = null;
        objects = null;
        Parent = null;
    }
}
