/*
 * Skill effect entity that adds nothing of its own to SkillEffectEntity.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class BurnSkillEffectEntity : SkillEffectEntity
    {
    }
}
