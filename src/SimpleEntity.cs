/*
 * Base visual entity. It leases a pooled GameObject and adds a coroutine component, a sprite, an
 * optional light and, when HasCanvas allows, a world-space canvas with condition effects. It keeps
 * a rendered position apart from the logical Position; assigning RenderedPosition moves the
 * GameObject at once. Tick pulls the rendered position up to date and recomputes draw order from
 * the offset to the player and the camera rotation. Dispose tears these parts down and returns the
 * GameObject to the pool.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using TMPro;
using Networking;
using static UnityEngine.Object;
using Light2D = UnityEngine.Experimental.Rendering.Universal.Light2D;

internal class SimpleEntity : Entity
{
    private Position renderedPosition;
    protected TextMeshProUGUI NameText;

    /// <summary>
    /// Every assignment moves the GameObject through the virtual RenderPosition, even if the value
    /// is unchanged.
    /// </summary>
    internal Position RenderedPosition
    {
        get { return renderedPosition; }
        set {
            renderedPosition = value;
            RenderPosition();
        }
    }

    internal GameObject Child
    {
        get;
        private set;
    }

    internal EntityCourotineLoader CoroutineLoader
    {
        get;
        private set;
    }

    internal SpriteRenderer SpriteChild { get; set; }

    internal Canvas Canvas
    {
        get;
        private set;
    }

    internal EntityConditionHandler ConditionEffects
    {
        get;
        private set;
    }

    internal virtual bool HasCanvas()
    {
        return true;
    }

    /// <summary>
    /// Stays at Double.MaxValue, which sorts as farthest, until RecalculateDistanceToPlayer runs.
    /// </summary>
    internal double DistToPlayerSqr = Double.MaxValue;

    internal SimpleEntity(ObjectStats stats, ObjectDescription objectDesc, GameManager manager, bool doOnUpdate = true)
        : base(stats, objectDesc, manager)
    {
        // A LightProb of 0 or less always lights an entity that has a light colour. Otherwise it
        // is a percent chance: LightProb 30 passes when Next(0, 100) returns 0 to 29.
        var hasLight = !ObjectDesc.LightColor.IsNullOrWhiteSpace() && (ObjectDesc.LightProb <= 0 || ObjectDesc.LightProb > 0 && Manager.GlobalRandom.Next(0, 100) < ObjectDesc.LightProb);
        Child = manager.ObjectPool.LeaseObject(hasLight);
        Child.name = $"{objectDesc.Name}_{Id}";
        // The coroutine component must exist before SetSprite, which starts sprite cycles through
        // it.
        CoroutineLoader = Child.AddComponent<EntityCourotineLoader>();
        CoroutineLoader.Parent = this;
        SetSprite();
        if(hasLight)
            SetLight();

        // ConditionEffects is created only with a canvas; OnUpdate checks HasCanvas before using
        // it.
        if (HasCanvas())
        {
            Canvas = Instantiate(GamePrefabs.GameEntityCanvas).GetComponent<Canvas>();
            Canvas.transform.SetParent(Child.transform);
            Canvas.worldCamera = CameraScript.self;
            Canvas.transform.localPosition = Vector3.zero;
            ConditionEffects = new EntityConditionHandler(this);
        }


        // The virtual OnUpdate runs here, before any derived constructor body.
        if (doOnUpdate)
        {
            OnUpdate(Stats);
            RenderedPosition = Position;
        }

        OnCameraRotation();
    }

    private void SetLight()
    {
        var light = Child.GetComponent<Light2D>();
        light.color = ObjectDesc.LightColorProcessed;
        light.intensity = ObjectDesc.LightIntensity / 100;
    }

    protected virtual Material Material()
    {
        return CameraScript.GetInstance.StaticMaterial;
    }

    /// <summary>
    /// Cycle and RandomCycle sprites are driven by the coroutine loader. Animated textures are
    /// rejected with a logged error, and the first texture is shown instead.
    /// </summary>
    protected virtual void SetSprite()
    {
        SpriteChild = Child.GetComponent<SpriteRenderer>();
        SpriteChild.sortingLayerName = "Entity";
        SpriteChild.material = Material();
        switch (ObjectDesc.Texture.Type)
        {
            case TextureTypes.Cycle:
                CoroutineLoader.StartSpriteCycle();
                break;
            case TextureTypes.Random:
                SpriteChild.sprite = ObjectDesc.Textures[Manager.GlobalRandom.Next(0, ObjectDesc.Textures.Count)];
                break;
            case TextureTypes.Animated:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                Debug.LogError("SimpleEntities cannot use animated textures. Entity: " + ObjectDesc.Name);
                break;
            case TextureTypes.RandomCycle:
                CoroutineLoader.StartSpriteCycle();
                break;
            default:
                SpriteChild.sprite = ObjectDesc.Textures.FirstOrDefault();
                break;
        }
    }

    /// <summary>
    /// Does nothing without a canvas, since the label is parented to it.
    /// </summary>
    protected void AddName()
    {
        if (!HasCanvas())
            return;
        NameText = Instantiate(GamePrefabs.GameEntityNameText).GetComponent<TextMeshProUGUI>();
        NameText.transform.SetParent(Canvas.transform);
        NameText.SetScale(1, 1);
        NameText.gameObject.MoveLocal(0, -0.3f);
        NameText.gameObject.SetRotation(Map.Rotation);
        NameText.text = Name;
    }

    /// <summary>
    /// Moves the object only when the logical position has changed, then refreshes the draw order
    /// on every tick.
    /// </summary>
    internal virtual void Tick()
    {
        if(!RenderedPosition.Equals(Position))
            RenderedPosition = Position;
        CalculateSortingOrder();
    }

    internal void RecalculateDistanceToPlayer(Player p)
    {
        // Squared distance avoids a square root and is enough for comparing distances.
        DistToPlayerSqr = Utils.DistSqr(p, RenderedPosition.X, RenderedPosition.Y);
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        if (NameText != null)
            NameText.text = Name;

        // Non-character entities scale by Size, and the canvas is scaled inversely so labels keep
        // their size: Size 200 gives child 2 and canvas 0.5.
        if (!(this is Character))
        {
            Child.SetScale(Size / 100f, Size / 100f);
            if (HasCanvas())
            {
                Canvas.SetScale(1/ (Size/ 100f), 1/ (Size / 100f));
            }
        }

        // Both condition bitmasks are stored before ConditionEffects.OnUpdate so it sees a
        // consistent pair.
        if (HasCanvas())
        {
            for (var i = 0; i < stat.Stats.Length; i++)
            {
                var value = stat.Stats[i].Value;
                switch (stat.Stats[i].Key)
                {
                    case StatsType.Condition:
                        ConditionEffects.conditionEffects1 = (int)value;
                        break;
                    case StatsType.Condition2:
                        ConditionEffects.conditionEffects2 = (int)value;
                        break;
                }
            }
            ConditionEffects.OnUpdate();
        }
    }

    protected virtual void RenderPosition()
    {
        Child.Move(RenderedPosition.X, RenderedPosition.Y);
    }

    internal virtual void OnCameraRotation()
    {
        Child.SetRotation(Map.Rotation);
        if (HasCanvas())
            Canvas.gameObject.SetRotation(Map.Rotation);
    }

    /// <summary>
    /// The rotation in degrees picks which screen axis dominates: that offset is weighted 1000, and
    /// the other axis weighted 10 breaks ties. Boundary angles such as 135 fall into the first
    /// matching branch. At rotation 0 the last branch applies, so a smaller Y gives a larger yDist
    /// and a higher order, drawn in front.
    /// </summary>
    internal void CalculateSortingOrder()
    {
        if (Manager.Map.Player == null)
            return;

        var xDist = Manager.Map.Player.RenderedPosition.X - 10 - RenderedPosition.X;
        var yDist = Manager.Map.Player.RenderedPosition.Y - 10 - RenderedPosition.Y;

        if (Map.Rotation >= 135 && Map.Rotation <= 225)
        {
            SpriteChild.sortingOrder = (int) -(yDist * 1000 - 10 * (Map.RotationSin > 0 ? -xDist : xDist));
        }
        else if (Map.Rotation >= 45 && Map.Rotation <= 135)
        {
            SpriteChild.sortingOrder = (int) -(xDist * 1000 - 10 * (Map.RotationCos > 0 ? yDist : -yDist));
        }
        else if (Map.Rotation >= 225 && Map.Rotation <= 315)
        {
            SpriteChild.sortingOrder = (int) (xDist * 1000 - 10 * (Map.RotationCos > 0 ? -yDist : yDist));
        }
        else
        {
            SpriteChild.sortingOrder = (int) (yDist * 1000 - 10 * (Map.RotationSin > 0 ? xDist : -xDist));
        }

        // The canvas copies the sprite's order so labels and effects stack with their entity.
        if(HasCanvas())
            Canvas.sortingOrder = SpriteChild.sortingOrder;
    }

    /// <summary>
    /// Returns false without effects while Invincible; otherwise it spawns a hit particle and
    /// returns true.
    /// </summary>
    internal virtual bool OnHit(Projectile proj)
    {
        if(ConditionEffects.HasConditionEffect(ConditionEffectIndex.Invincible))
            return false;
        ParticleHandler.CreateHitParticle(RenderedPosition, SpriteChild);
        //hit effect
        return true;
    }


    /// <summary>
    /// The canvas and coroutines are removed before Child goes back to the pool, so a later lease
    /// doesn't carry them. References are then cleared before the base Dispose runs.
    /// </summary>
    public override void Dispose()
    {
        if (HasCanvas())
        {
            Destroy(Canvas.gameObject);
            Canvas = null;
        }
        CoroutineLoader.StopAllCoroutines();
        Destroy(CoroutineLoader);
        CoroutineLoader = null;

        Manager.ObjectPool.ReturnObject(Child);
        Child = null;
        SpriteChild = null;
        NameText = null;
        base.Dispose();
    }
}
