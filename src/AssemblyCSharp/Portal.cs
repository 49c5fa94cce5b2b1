/*
 * Builds a portal entity with a particle effect half a unit above its child object, scaled to
 * match it. One specifically named portal also shows a name label and makes its sprite material
 * flash.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    internal sealed class Portal : SimpleEntity, IDisposable
    {
        private ParticleSystem particleEffect;

        internal Portal(ObjectStats stats, ObjectDescription objectDesc, GameManager manager) : base(stats, objectDesc, manager, true)
        {
            if (objectDesc.Name == "Gilgor's Realm Portal")
            {
                AddName();
                SpriteChild.material.SetColor("_FlashColor", GameColors.PortalFlash);
                SpriteChild.material.SetFloat("_FlashRate", 1f);
            }

            particleEffect = ParticleHandler.CreateParticle("PortalParticle", Child.transform, new Vector2(0, 0.5f), false);
            if (particleEffect != null)
            {
                particleEffect.gameObject.SetScale(Child.transform.localScale);
            }
        }

        /// <summary>
        /// Stops the particle effect if one was created, then lets the base class dispose.
        /// </summary>
        public override void Dispose()
        {
            if (particleEffect != null)
            {
                particleEffect.Stop();
                particleEffect = null;
            }
            base.Dispose();
        }
    }
}
