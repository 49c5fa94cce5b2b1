/*
 * Simulates one projectile on the client. It leases a pooled GameObject, fits it with a sprite, an
 * optional particle effect and light, and then moves it each Tick. The position is computed
 * directly from the time elapsed since creation rather than by stepping from the last frame. Tick
 * removes the projectile through Map.RemoveProjectile when its lifetime ends, when it enters an
 * impassable tile, or on its first hit unless MultiHit is set. Dispose hands the GameObject back
 * to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Networking;
using static UnityEngine.Object;
using Light2D = UnityEngine.Experimental.Rendering.Universal.Light2D;

internal sealed class Projectile
{
    /// <summary>
    /// Half the side of the square hit box, before it is scaled by the target's size.
    /// </summary>
    private const float HitRadius = 0.5f;

    /// <summary>
    /// Pairs the owner's Id with a per-owner byte; Item2 is sent to the server as BulletId, and its
    /// parity also picks the wave phase and parametric mirroring.
    /// </summary>
    internal readonly Tuple<long, byte> Id;
    internal readonly Character owner;

    private float angle;
    private double angleSin, angleCos;
    private GameObject Child;
    private SpriteRenderer SpriteChild;
    private Position position;
    private readonly JsonItem.CustomProjectile customDesc;
    private readonly ProjectileDescription desc;
    private readonly GameManager manager;
    private readonly Position beginPosition;
    private readonly float beginTime;
    /// <summary>
    /// Ids of entities already hit, so a MultiHit projectile damages each entity at most once.
    /// </summary>
    private readonly List<long> hit = new List<long>();
    /// <summary>
    /// Carries over between GetPosition calls, letting an orbiting shot spiral outward from 0.1
    /// toward customDesc.Orbit.
    /// </summary>
    private double orbitDist;
    private ParticleSystem particleEffect;

    /// <summary>
    /// Radians; the setter caches sine and cosine, which GetPosition uses on every call.
    /// </summary>
    internal float Angle
    {
        get { return angle; }
        private set
        {
            angle = value;
            angleSin = Math.Sin(value);
            angleCos = Math.Cos(value);
        }
    }

    /// <summary>
    /// Looks up the description and decides on a light before leasing, because the pool is asked
    /// for an object with or without a light. The scale multiplies two percentages: projectile Size
    /// 100 with owner Size 100 gives scale 1.
    /// </summary>
    internal Projectile(Character owner, byte id, JsonItem.CustomProjectile customDesc, float angle, Position startPos)
    {
        this.owner = owner;
        this.customDesc = customDesc;
        Id = Tuple.Create(owner.Id, id);
        Angle = angle;
        manager = owner.Manager;
        desc = manager.GameData.Projectiles[customDesc.Name];
        beginTime = Time.time;
        beginPosition = position = startPos;
        var hasLight = !desc.LightColor.IsNullOrWhiteSpace();
        Child = manager.ObjectPool.LeaseObject(hasLight);
        Child.name = "projectile_" + owner.Id + "_" + id;
        SetSprite();
        SetParticle();
        Child.SetScale(customDesc.Size / 100 * owner.Size / 100, customDesc.Size / 100 * owner.Size / 100);
        if (hasLight)
            SetLight();
        RenderPosition();
    }

    /// <summary>
    /// The outer radius is fixed at 5; only colour and intensity come from the description.
    /// </summary>
    private void SetLight()
    {
        if (!desc.LightColor.IsNullOrWhiteSpace())
        {
            var light = Child.GetComponent<Light2D>();
            light.color = desc.LightColorProcessed;
            light.intensity = desc.LightIntensity / 100;
            light.pointLightOuterRadius = 5;
        }
    }

    /// <summary>
    /// An invisible projectile returns before SpriteChild is assigned, so SpriteChild stays null
    /// and that null is what the death-particle calls receive.
    /// </summary>
    private void SetSprite()
    {
        if (desc.Invisible)
        {
            Child.GetComponent<SpriteRenderer>().sprite = null;
            return;
        }

        SpriteChild = Child.GetComponent<SpriteRenderer>();
        SpriteChild.sortingLayerName = "Projectile";
        SpriteChild.material = CameraScript.GetInstance.StaticMaterial;

        // Random and Cycle both pick one random texture once; Animated, RandomCycle and anything
        // else show the first texture and are not animated here.
        switch (desc.TextureType)
        {
            case TextureTypes.Random:
            case TextureTypes.Cycle:
                SpriteChild.sprite = desc.Textures[manager.GlobalRandom.Next(0, desc.Textures.Count)];
                break;
            case TextureTypes.Animated:
            case TextureTypes.RandomCycle:
            default:
                SpriteChild.sprite = desc.Textures.FirstOrDefault();
                break;
        }

        // The angle is converted to degrees and the texture's own rotation is subtracted so the
        // art faces the direction of travel.
        Child.SetRotation(-desc.TextureRotation + Angle * Mathf.Rad2Deg);
    }

    private void SetParticle()
    {
        if(desc.ParticleEffect.IsNullOrWhiteSpace())
            return;
        // The effect is found by the description's name with "Particle" appended, and it is tinted
        // through the material's _Tint colour.
        particleEffect = ParticleHandler.CreateParticle(desc.ParticleEffect + "Particle", position, true);
        var particleRenderer = particleEffect.GetComponent<ParticleSystemRenderer>();
        particleRenderer.material.SetColor("_Tint", desc.TintColorProcessed);
    }

    /// <summary>
    /// The order of checks matters: lifetime first, then move, then walls, then hits, so a shot
    /// that hits a wall never also damages an entity on that frame.
    /// </summary>
    internal void Tick()
    {
        // LifeTime is in milliseconds, so elapsed seconds are scaled by 1000 before comparing.
        if ((Time.time - beginTime) * 1000 > customDesc.LifeTime)
        {
            ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
            manager.Map.RemoveProjectile(Id);
            return;
        }
        
        // Spins the sprite by RotateSpeed × 10 degrees per second, independent of the direction of
        // travel.
        Child.transform.Rotate(0, 0, desc.RotateSpeed*10 * Time.deltaTime);
        position = GetPosition((Time.time - beginTime) * 1000);
        RenderPosition();

        // The wall test uses the floored tile; the server is told which square was hit along with
        // the bullet byte.
        if (!manager.Map.Passable(position.ToIntFloor()))
        {
            CameraScript.CurrentNetwork.SendMessage(new SquareHit { Square = position.ToIntFloor(), BulletId = Id.Item2 });
            ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
            manager.Map.RemoveProjectile(Id);
            return;
        }

        // Shots not fired by a player-type owner test only ServerPlayer entities, apply the hit
        // locally and send no message.
        if (!(owner is ServerPlayer))
        {
            foreach (Character target in manager.Map.Entities.Values.Where(entity => entity is ServerPlayer && !hit.Contains(entity.Id) && HittingEntity(entity)))
            {
                target.OnHit(this);
                if (!customDesc.MultiHit)
                {
                    ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
                    manager.Map.RemoveProjectile(Id);
                    return;
                }

                hit.Add(target.Id);
            }
        }

        // The local player's shots test enemies, report each hit with EnemyHit before applying it
        // locally, and play the hurt sound.
        if (owner is Player)
        {
            foreach (Character e in manager.Map.Entities.Values.Where(x => x.ObjectDesc.Enemy))
            {
                if (hit.Contains(e.Id) || !HittingEntity(e))
                    continue;

                CameraScript.CurrentNetwork.SendMessage(new EnemyHit { TargetId = e.Id, BulletId = Id.Item2 });
                e.OnHit(this);
                AudioHandler.PlaySound("LightHurt");
                if (!customDesc.MultiHit)
                {
                    ParticleHandler.CreateProjectileDeathParticle(position, SpriteChild);
                    manager.Map.RemoveProjectile(Id);
                    return;
                }

                hit.Add(e.Id);
            }
        }
    }

    /// <summary>
    /// Square (Chebyshev) test against the target's rendered position. Size below 100 is clamped to
    /// factor 1, so Size 50 keeps radius 0.5, while Size 200 gives radius 1.
    /// </summary>
    private bool HittingEntity(SimpleEntity entity)
    {
        var radius = HitRadius * Mathf.Clamp(entity.Size / 100, 1, float.MaxValue);
        return Math.Abs(entity.RenderedPosition.X - position.X) <= radius && Math.Abs(entity.RenderedPosition.Y - position.Y) <= radius;
    }

    /// <summary>
    /// dist is tiles travelled, at Speed/10 tiles per second: 500 ms at Speed 100 gives 0.5 × 10 =
    /// 5. Odd bullet ids get phase π, so paired shots wave in mirror image.
    /// </summary>
    private Position GetPosition(double elapsedMs)
    {
        double x = beginPosition.X;
        double y = beginPosition.Y;
        var dist = elapsedMs / 1000 * (customDesc.Speed / 10d);
        var phase = Id.Item2 % 2 == 0 ? 0 : Math.PI;
        if (customDesc.Wavy)
        {
            // Wavy shots wobble their heading by up to π/64 radians at three cycles per second.
            var theta = Angle + Math.PI / 64 * Math.Sin(phase + 6 * Math.PI * (elapsedMs / 1000));
            x += dist * Math.Cos(theta);
            y += dist * Math.Sin(theta);
        }
        else if (customDesc.Parametric)
        {
            // Draws a figure-eight (sin t, sin 2t) over exactly one lifetime, rotated to Angle and
            // scaled by Magnitude; it ignores Speed. The low two id bits flip each axis, so ids 0
            // to 3 get four mirrored variants.
            var t = elapsedMs / customDesc.LifeTime * 2 * Math.PI;
            var xt = Math.Sin(t) * (Id.Item2 % 2 != 0 ? 1 : -1);
            var yt = Math.Sin(t * 2) * (Id.Item2 % 4 < 2 ? 1 : -1);
            x += (xt * angleCos - yt * angleSin) * customDesc.Magnitude;
            y += (xt * angleSin + yt * angleCos) * customDesc.Magnitude;
        }
        else if (customDesc.Orbit > 0)
        {
            // The orbit follows the owner's current rendered position; its radius grows by dist/10
            // on each call, clamped between 0.1 and Orbit.
            orbitDist = Mathf.Clamp((float)(dist/10 + orbitDist), 0.1f, customDesc.Orbit);
            var theta = Angle + dist / orbitDist;
            x = owner.RenderedPosition.X + Math.Cos(theta) * orbitDist;
            y = owner.RenderedPosition.Y + Math.Sin(theta) * orbitDist;
        }
        else
        {
            if (customDesc.Boomerang)
            {
                // The turn point is half the full-lifetime range, and past it dist is mirrored
                // back. With LifeTime 1000 and Speed 100 the turn is at 5 tiles, so dist 7 becomes
                // 3.
                var turnDistance = customDesc.LifeTime / 1000d * (customDesc.Speed/10d) / 2;
                if (dist > turnDistance)
                    dist = turnDistance - (dist - turnDistance);
            }
            x += dist * angleCos;
            y += dist * angleSin;

            // amplitude
            if (customDesc.Amplitude != 0)
            {
                // A perpendicular offset completing Frequency cycles over the lifetime, peaking at
                // Amplitude tiles.
                var wave = customDesc.Amplitude * Math.Sin(phase + (elapsedMs / customDesc.LifeTime) * customDesc.Frequency * 2 * Math.PI);
                x += wave * Math.Cos(Angle + Math.PI / 2);
                y += wave * Math.Sin(Angle + Math.PI / 2);
            }
        }

        return new Position { X = (float)x, Y = (float)y };
    }

    /// <summary>
    /// The particle effect is a separate object, so it is moved alongside the sprite.
    /// </summary>
    internal void RenderPosition()
    {
        Child.Move(position.X, position.Y);
        if(particleEffect != null)
            particleEffect.gameObject.Move(position.X, position.Y);
    }

    /// <summary>
    /// Returning early when Child is null makes repeated calls harmless. The particle is stopped
    /// here, not destroyed.
    /// </summary>
    public void Dispose()
    {
        if (Child == null)
            return;

        if (particleEffect != null)
        {
            particleEffect.Stop();
            particleEffect = null;
        }

        manager.ObjectPool.ReturnObject(Child);
        Child = null;
        SpriteChild = null;
    }
}
