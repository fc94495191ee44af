// The special bubbles of the play scene: a controller a special bubble type with its BubbleCtrl_* parts (they share the
// plain bubble's graphic), the effect handlers and per-move gimmicks in pipeline order, the punishment shooter, and the
// award effect's prefabs.
using System;
using SolneDex;
using SolneDex.Bubble;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.BubbleCtrl;
using SolneDex.Bubble.Play.Handler;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Bombs, lightning and award bubbles go off when a shot lands beside them; the colour remover and the black hole
        /// (which absorbs shots) when a shot hits them; chameleons and generators change on each move without a match.
        /// Rainbow, fire and lava come only as shots (the booster bar).
        /// </summary>
        static void BuildSpecialControllers(GameObject manager, BubbleGraphic graphic, TailParticle tail)
        {
            GameObject Painted(BubbleType.Type type, string sprite, int hitCount = 1, TailParticle shotTail = null) =>
                Controller(manager.transform, type, "Bubble/" + sprite, graphic, hitCount, shotTail);

            Painted(BubbleType.Type.SmallBombBubble, "SmallBomb").AddComponent<BubbleCtrl_EffectOnPlayerBubbleAttached>();
            Painted(BubbleType.Type.BombBubble, "Bomb", 1, tail).AddComponent<BubbleCtrl_EffectOnPlayerBubbleAttached>();
            Painted(BubbleType.Type.LightBubble, "Light").AddComponent<BubbleCtrl_EffectOnPlayerBubbleAttached>();
            Painted(BubbleType.Type.Award3Bubble, "Award3").AddComponent<BubbleCtrl_EffectOnPlayerBubbleAttached>();

            var remover = Painted(BubbleType.Type.ColorRemoverBubble, "ColorRemover");
            remover.AddComponent<BubbleCtrl_ColorRemoverOnHit>();
            remover.AddComponent<BubbleCtrl_AnimalOnCreated>();

            Painted(BubbleType.Type.BlackHoleBubble, "BlackHole", 3).AddComponent<BubbleCtrl_AbsorbBubble>();

            Controller(manager.transform, BubbleType.Type.ChameleonBubble, null, graphic, recordVisible: true).AddComponent<BubbleCtrl_ChameleonBubbleColor>();

            var generator = Controller(manager.transform, BubbleType.Type.GeneratorBubble, null, graphic, recordVisible: true).AddComponent<BubbleCtrl_GeneratorBubble>();
            Set(generator, "m_spriteState1", Sprite("Bubble/Generator1"));
            Set(generator, "m_spriteState2", Sprite("Bubble/Generator2"));
            Set(generator, "m_spriteState3", Sprite("Bubble/Generator3"));

            Painted(BubbleType.Type.RainbowBubble, "Rainbow", 1, tail);
            Painted(BubbleType.Type.FireBubble, "Fire");
            Painted(BubbleType.Type.LavaBubble, "Lava", 1, tail);
        }

        /// <summary>The effect handlers, then the per-move gimmicks, between Matcher and Combo; and the punishment shooter.</summary>
        static void BuildEffectHandlers(GameObject handlers)
        {
            Go("Explosion", handlers).AddComponent<ExplosionHandler>();
            Go("Light", handlers).AddComponent<LightHandler>();
            Go("Lava", handlers).AddComponent<LavaHandler>();
            Go("ColorRemover", handlers).AddComponent<ColorRemoverHandler>();
            Go("Award", handlers).AddComponent<AwardHandler>();
            Go("Chameleon", handlers).AddComponent<ChameleonHandler>();
            Go("Generator", handlers).AddComponent<GeneratorHandler>();
            Go("Ice", handlers).AddComponent<IceHandler>();
            Go("Punishment", handlers).AddComponent<PunishmentHandler>();
            Go("DragonShield", handlers).AddComponent<DragonShieldHandler>();
            Go("BubblePunishment", handlers.transform.parent).AddComponent<BubblePunishment>();
        }

        /// <summary>An award bubble's effect: three award icons that fly from the bubble to the shooter, a shot each.</summary>
        static void SpecialBubblePrefabs(EntityBase[] list)
        {
            list[(int)PrefabName.VisualEffect_Award] = Entity<AwardBubbleVisualEffect>("AwardEffect", PrefabName.VisualEffect_Award, go =>
            {
                var effect = go.GetComponent<AwardBubbleVisualEffect>();
                Set(effect, "_speed", 6f);
                Set(effect, "_speedVariant", 1f);
                effect.m_spawnRadius = 0.3f;
            });
            list[(int)PrefabName.AwardEffect] = Entity<AwardEffectEntity>("Award", PrefabName.AwardEffect, go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Sprite("Play/AwardBubble");
                var anim = go.AddComponent<Animation>();
                anim.AddClip(new AnimationClip { name = "Main", length = 0.5f, wrapMode = WrapMode.Loop }, "Main");
                Set(go.GetComponent<AwardEffectEntity>(), "_speed", 1f);
                Set(go.GetComponent<AwardEffectEntity>(), "m_animation", anim);
            });
        }
    }
}
