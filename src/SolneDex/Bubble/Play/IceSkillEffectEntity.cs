/*
 * Provides a concrete skill effect that adds nothing to the spawn, play and despawn behavior of
 * SkillEffectEntity.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class IceSkillEffectEntity : SkillEffectEntity
    {
    }
}
