/*
 * Extends SimpleEntity with the visible behaviour of a living map object: sprite choice by texture
 * type, per-frame smoothing of non-player positions, tint, optional animation, an HP bar, chat
 * popups and floating damage numbers. Appear and Vanish run as coroutines that grow or shrink the
 * sprite one axis at a time, with step sizes from GetTransitionSpeed. The appearing flag keeps
 * OnUpdate from overwriting the scale while Appear runs. Tick runs each frame, OnUpdate on each
 * stats packet, and Dispose drops the handlers and HP bar before the base cleanup.
 */
using System;
using System.Collections;
using System.Linq;
using Networking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Object;

internal class Character : SimpleEntity
{
    /// <summary>
    /// The popup and its timer go together: the popup is destroyed once messageTimer reaches 5
    /// seconds, and OnText resets the timer.
    /// </summary>
    private Image messagePopup;

    private float messageTimer;

    /// <summary>
    /// The damage text still taking sums; null means the next OnDamage creates a new one.
    /// </summary>
    private TextMeshProUGUI stackText;

    /// <summary>
    /// While true, OnUpdate leaves the child's scale alone so a running Appear is not overwritten.
    /// </summary>
    private bool appearing;

    internal HpBar HpBar { get; private set; }

    private AnimatedEntityHandler animation;

    private TintEntityHandler tint;

    /// <summary>
    /// Called from the constructor, where a subclass override already runs before that subclass's
    /// own constructor body.
    /// </summary>
    internal virtual bool CanAppear() => false;

    internal virtual bool CanVanish() => true;
    protected override Material Material() => CameraScript.GetInstance.GameEntityMaterial;

    internal Character(ObjectStats stats, ObjectDescription objectDesc, GameManager manager, bool doOnUpdate = true)
        : base(stats, objectDesc, manager, doOnUpdate)
    {
        tint = new TintEntityHandler(this);
        if (this is Player)
        {
            // Players start shrunk to 0.01 with appearing set, and this constructor starts no
            // Appear for them; OnUpdate will not resize them until appearing is cleared, which
            // happens at the end of Appear.
            Child.SetScale(0.01f, 0.01f);
            appearing = true;
        }
        else if (CanAppear())
        {
            CoroutineLoader.StartCoroutine(Appear());
        }
    }

    protected override void SetSprite()
    {
        SpriteChild = Child.GetComponent<SpriteRenderer>();
        SpriteChild.sortingLayerName = "Entity";
        SpriteChild.material = Material();
        // The animated type gets a per-frame animation handler, random picks a texture once, cycle
        // and random cycle hand off to the sprite cycle, and anything else uses the first texture.
        switch (ObjectDesc.Texture.Type)
        {
            case ObjectDescription.TextureData.TEXTURETYPE_RANDOMCYCLE:
                CoroutineLoader.StartSpriteCycle();
                break;
            case ObjectDescription.TextureData.TEXTURETYPE_RANDOM:
                // Next excludes its upper bound, so any index from 0 to Count - 1 can be picked,
                // once per sprite setup.
                SpriteChild.sprite = ObjectDesc.Textures[Manager.GlobalRandom.Next(0, ObjectDesc.Textures.Count)];
                break;
            case ObjectDescription.TextureData.TEXTURETYPE_ANIMATED:
                // FirstOrDefault yields a null sprite instead of throwing when the texture list is
                // empty.
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                animation = new AnimatedEntityHandler(this);
                break;
            case ObjectDescription.TextureData.TEXTURETYPE_CYCLE:
                CoroutineLoader.StartSpriteCycle();
                break;
            default:
            case ObjectDescription.TextureData.TEXTURETYPE_FIRST:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                break;
        }
    }

    internal override void Tick()
    {
        if (!(this is Player))
        {
            if (!RenderedPosition.Equals(Position))
            {
                // Each frame closes 25 * deltaTime of the remaining gap; at 60 fps that is about
                // 42%, so a 1-unit gap shrinks to about 0.58. Players skip this smoothing.
                RenderedPosition = new Position(
                    RenderedPosition.X + (Position.X - RenderedPosition.X) * 25 * Time.deltaTime,
                    RenderedPosition.Y + (Position.Y - RenderedPosition.Y) * 25 * Time.deltaTime);
            }
        }
        CalculateSortingOrder();
        if (animation != null)
            SpriteChild.sprite = animation.GetSprite();
        tint.Tick();
        if (messagePopup != null)
        {
            messageTimer += Time.deltaTime;
            // Measured from the latest OnText, since that call resets the timer to zero.
            if (messageTimer >= 5)
            {
                Destroy(messagePopup.gameObject);
                messagePopup = null;
            }
        }
    }

    internal IEnumerator Appear()
    {
        appearing = true;
        tint.Transitioning(true);
        // SpriteChild sits on Child's object, so both calls here scale one transform; width grows
        // first, then height after a 0.1-second pause.
        Child.SetScale(0.1f, 0.1f);
        // The target scale is Size / 100, so Size 100 aims for 1.0 on each axis.
        while (SpriteChild.transform.localScale.x < Size / 100f)
        {
            yield return null;
            SpriteChild.SetScale(SpriteChild.transform.localScale.x + GetTransitionSpeed(SpriteChild.transform.localScale.x),
                SpriteChild.transform.localScale.y);
        }
        if (this is Player)
        {
            AudioHandler.PlaySound("Fantasy/Special Click 15");
        }

        yield return new WaitForSeconds(0.1f);

        if (this is Player)
        {
            ParticleHandler.CreatePlayerSpawnParticle(RenderedPosition);
        }

        while (SpriteChild.transform.localScale.y <= Size / 100f)
        {
            yield return null;
            SpriteChild.SetScale(SpriteChild.transform.localScale.x,
                SpriteChild.transform.localScale.y + GetTransitionSpeed(SpriteChild.transform.localScale.y));
        }
        // The last step usually overshoots the target, so both axes are snapped to exactly Size /
        // 100.
        SpriteChild.SetScale(Size / 100f, Size / 100f);
        appearing = false;
        tint.Transitioning(false);
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        
        // Base OnUpdate has already stored this packet's values, so the bar is created on the
        // first packet that makes MaxHP positive and refreshed on each packet after that.
        if (HpBar != null)
        {
            HpBar.Update();
        }
        else if (MaxHP > 0)
        {
            HpBar = new HpBar(this);
        }
        if (!appearing)
        {
            GameObjectUtils.SetScale(Child, Size / 100f, Size / 100f, 0f);
            if (HasCanvas())
            {
                // The canvas gets the reciprocal of the child's scale; Size 200 gives the child 2
                // and the canvas 0.5, whose product is 1.
                GameObjectUtils.SetScale(Canvas, 1f / (Size / 100f), 1f / (Size / 100f), 0f);
            }
        }

        for (int i = 0; i < stat.Stats.Length; i++)
        {
            object value = stat.Stats[i].Value;
            switch (stat.Stats[i].Key)
            {
                case StatsType.TintColor:
                    // Null-conditional because Dispose clears tint and a packet may still arrive.
                    tint?.SetColor((int)value);
                    break;
            }
        }
    }


    /// <summary>
    /// The step is currentScale^-5 * 0.75 * deltaTime clamped to 0.01..0.15, then multiplied by
    /// (Size / 100)^2. At 60 fps with Size 100, scale 0.1 hits the 0.15 cap and scale 1 gives about
    /// 0.0125; Size 200 makes every step four times larger.
    /// </summary>
    private float GetTransitionSpeed(float currentScale) => Mathf.Clamp(Mathf.Pow(currentScale, -5f) * 0.75f * Time.deltaTime, 0.01f, 0.15f) * Mathf.Pow(Size / 100f, 2f);


    internal IEnumerator Vanish()
    {
        // The canvas is hidden first, so HP bar, popups and damage text vanish at once.
        if (HasCanvas())
        {
            Canvas.gameObject.SetActive(false);
        }
        tint.Transitioning(true);
        tint.Tick();
        // Height shrinks first, then is held at 0.05 before the width shrinks.
        while (SpriteChild.transform.localScale.y > 0.05f)
        {
            SpriteChild.SetScale(SpriteChild.transform.localScale.x,
                SpriteChild.transform.localScale.y - GetTransitionSpeed(SpriteChild.transform.localScale.y));
            yield return null;
        }
        SpriteChild.SetScale(SpriteChild.transform.localScale.x, 0.05f);

        yield return new WaitForSeconds(0.1f);
        while (true)
        {
            SpriteChild.SetScale(SpriteChild.transform.localScale.x - GetTransitionSpeed(SpriteChild.transform.localScale.x),
                SpriteChild.transform.localScale.y);
            if (SpriteChild.transform.localScale.x <= 0f)
            {
                
                // Disposing from inside the coroutine ends the entity; the break stops the loop,
                // so the disposed sprite is not touched again.
                Dispose();
                break;
            }
            yield return null;
        }
    }

    internal virtual void Shoot(byte bulletId, JsonItem.CustomProjectile customDesc, float angle, Position? customPosition = null)
    {
        // Without a custom position the projectile starts at the logical Position, not at the
        // smoothed RenderedPosition.
        Projectile projectile = new Projectile(this, bulletId, customDesc, angle, customPosition ?? Position);
        Manager.Map.AddProjectile(projectile.Id, projectile);
        if (animation != null)
        {
            // Negative angles are raised by 2π until non-negative, so -π/2 becomes 3π/2; positive
            // angles pass unchanged.
            animation.lastShotAngle = ConvertToPositiveRad(projectile.Angle);
            if (this is ServerPlayer player)
            {
                // A ServerPlayer's cooldown is its shoot cooldown for the item in slot 0 plus 50;
                // every other shooter gets a fixed 500 and the shotThisTick flag.
                animation.shotAnimationCooldown = StatUtils.GetShootCooldown(player, player.Inventory[0]) + 50;
            }
            else
            {
                animation.shotThisTick = true;
                animation.shotAnimationCooldown = 500;
            }
        }
    }

    internal override bool OnHit(Projectile proj)
    {
        // When the base rejects the hit, no tint flash is played.
        if (!base.OnHit(proj)) return false;
        tint.Hit();
        return true;
    }
    internal void OnText(Networking.Text packet)
    {
        if (!HasCanvas())
        {
            return;
        }
        // One popup is reused per character; a new message replaces the text instead of stacking
        // another box.
        if (messagePopup == null)
        {
            messagePopup =
                UnityEngine.Object.Instantiate(GamePrefabs.MessagePopup).GetComponent<Image>();
            messagePopup.transform.SetParent(Canvas.transform);
            // Placed above centre by 0.6 * Size / 100 and turned to Map.Rotation, so Size 100
            // gives 0.6.
            GameObjectUtils.MoveLocal(messagePopup.gameObject, 0,
                1.2f * (Size / 100f) / 2f, 0f);
            GameObjectUtils.SetRotation(messagePopup.gameObject, Map.Rotation);

            TextMeshProUGUI textComponent = messagePopup.GetComponentInChildren<TextMeshProUGUI>();
            textComponent.text = packet.Message;
            // Forcing the layout rebuild makes the text's sizeDelta reflect the new message within
            // this call, so the box height below is right.
            LayoutRebuilder.ForceRebuildLayoutImmediate(textComponent.rectTransform);

            //adjusting the box to the center prevents the "head constrained/center" look
            messagePopup.rectTransform.sizeDelta = new Vector2(5,
                .75f + textComponent.rectTransform.sizeDelta.y);
        }
        else
        {
            TextMeshProUGUI textComponent = messagePopup.GetComponentInChildren<TextMeshProUGUI>();
            textComponent.text = packet.Message;
            LayoutRebuilder.ForceRebuildLayoutImmediate(textComponent.rectTransform);

            //Mentioned above
            messagePopup.rectTransform.sizeDelta = new Vector2(5,
                .75f + textComponent.rectTransform.sizeDelta.y);
        }
        // Resetting the timer keeps the popup up for 5 seconds after the newest message.
        messageTimer = 0f;
    }

    internal void OnDamage(Networking.Damage packet)
    {
        if (!HasCanvas()) return;
        if (stackText == null)
        {
            // The first hit creates a text marked to release the stack. Its red colour has alpha 0
            // so NotificationText can fade it in, and pierce damage uses the armor-break colour.
            stackText = ApplyNotification($"-{packet.Dmg}", packet.Pierce ? GameColors.ArmorBreak : new Color(1, 0, 0, 0), true);
        }
        else
        {
            // Later hits parse the number after the leading '-' and add to it, so "-12" followed
            // by a 5-damage hit becomes "-17".
            stackText.text = $"-{Utils.IntParseFast(stackText.text.Remove(0, 1)) + packet.Dmg}";
        }
    }

    internal TextMeshProUGUI ApplyNotification(string text, Color color, bool removeStack = false)
    {
        TextMeshProUGUI component = UnityEngine.Object.Instantiate(GamePrefabs.DamageText).GetComponent<TextMeshProUGUI>();
        component.color = color;
        component.transform.SetParent(Canvas.transform);
        // Starts half of Size / 100 above the centre, then drifts from there.
        GameObjectUtils.MoveLocal(component.gameObject, 0, 1 * (Size / 100f) / 2f, 0f);
        GameObjectUtils.SetRotation(component.gameObject, Map.Rotation);
        component.text = text;
        CoroutineLoader.StartCoroutine(NotificationText(component, removeStack));
        // Returned so OnDamage can keep rewriting the same text while it stacks.
        return component;
    }

    private static void AnimateDamageTextScale(Transform child, Vector2 desiredScale)
    {
        float xDif = desiredScale.x - child.localScale.x;
        float yDif = desiredScale.y - child.localScale.y;
        // Moves 7.5 * deltaTime of the gap toward the target each frame and forces z to 0.
        child.localScale = new Vector3(child.localScale.x + xDif * 7.5f * Time.deltaTime, child.localScale.y + yDif * 7.5f * Time.deltaTime, 0);
    }

    private IEnumerator NotificationText(TextMeshProUGUI textComponent, bool removeStack)
    {
        int stage = 0;
        // NextDouble lies in [0, 1), so the sideways drift lies in [-1/3, 1/3) units per second.
        float randomXvelocity = ((float)Manager.GlobalRandom.NextDouble() - .5f) / 1.5f;
        
        while (true)
        {
            yield return null;

            GameObjectUtils.MoveLocal(textComponent.gameObject, textComponent.transform.localPosition.x + randomXvelocity * Time.deltaTime, textComponent.transform.localPosition.y + 1.5f * Time.deltaTime, 0);
            // Fading in takes priority, so the height checks below run only once the text is fully
            // opaque or has reached stage 2.
            if (stage != 2 && textComponent.color.a < 1)
            {
                Utils.ChangeUIAlpha(textComponent, 5, true);
            }
            else if (textComponent.transform.localPosition.y >= 1)
            {
                if (stage == 1)
                {
                    if (removeStack)
                    {
                        stackText = null;
                    }

                    // Stage 2 releases the stack, so later damage starts a new text instead of
                    // adding to this rising one.
                    stage = 2;
                }
                else if (textComponent.transform.localPosition.y >= 2)
                {
                    // Once the text is 2 units up, it fades out and shrinks toward zero, and it is
                    // destroyed when alpha reaches 0.
                    if (textComponent.color.a > 0)
                    {
                        Utils.ChangeUIAlpha(textComponent, -5, true);
                        AnimateDamageTextScale(textComponent.transform, new Vector2(0, 0));
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(textComponent.gameObject);
                        break;
                    }
                }
            }

            // Stage 0 overshoots toward 1.4 and moves to stage 1 at 1.35; stage 1 settles back
            // toward 1.
            if (stage == 0)
            {
                AnimateDamageTextScale(textComponent.transform, new Vector2(1.4f, 1.4f));
                if (textComponent.transform.localScale.x >= 1.35f) stage = 1;
            }
            else if (stage == 1)
            {
                AnimateDamageTextScale(textComponent.transform, new Vector2(1, 1));
            }
        }
    }

    private float ConvertToPositiveRad(float angle)
    {
        while (angle < 0)
        {
            angle += 2 * Mathf.PI;
        }
        return angle;
    }

    public override void Dispose()
    {
        // Handlers are cleared before the base cleanup; later OnUpdate calls tolerate the null
        // tint.
        animation = null;
        tint = null;
        if (HpBar != null)
        {
            HpBar.Dispose();
            HpBar = null;
        }

        messagePopup = null;
        base.Dispose();
    }
}
