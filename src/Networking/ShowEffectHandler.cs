/*
 * Plays a visual effect on the target entity. Flash drives the sprite material's flash settings:
 * PosA.X sets the rate and Color sets the tint. Heal spawns an instant-heal particle on the
 * entity's child. Any other type only logs an error.
 */
using System;
using UnityEngine;

namespace Networking
{
    class ShowEffectHandler : MessageHandlers<ShowEffect>
    {
        public override Message.MessageID ID { get { return Message.MessageID.SHOWEFFECT; } }

        protected override void HandlePacket(ShowEffect packet, GameManager manager)
        {
            SimpleEntity entity;
            if (!manager.Map.Entities.TryGetValue((int)packet.TargetId, out entity))
                return;

            switch (packet.EffectType)
            {
                case EffectType.Flash:
                    entity.SpriteChild.material.SetFloat("_FlashRate", packet.PosA.X);
                    entity.SpriteChild.material.SetColor("_FlashColor", packet.Color);
                    // Only a positive PosA.Y starts a timer of that length; with zero or less, no
                    // timer is started.
                    if (packet.PosA.Y > 0)
                        entity.CoroutineLoader.StartFlashTimer(packet.PosA.Y);
                    break;
                case EffectType.Heal:
                    {
                        ParticleHandler.CreateParticle("InstantHealParticle", entity.Child.transform, Vector2.zero, false);
                        break;
                    }
                default:
                    Debug.LogError(String.Format("Cannot show {0} Effect", packet.EffectType));
                    break;
            }
        }
    }
}
