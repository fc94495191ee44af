/*
 * Plays the full-screen sequence for the assimilate skill when TriggerEffect runs. It fades in a
 * dimming plane and creates three strip effects centred horizontally at rows m_fromTopRow,
 * m_fromTopRow - 1 and m_fromTopRow - 2. It also sends two copies of the skill sound sliding out
 * to the left and right. Completion is reported as soon as everything is created, and the effect
 * despawns itself one second later.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// 借鉴
    /// </summary>
    public class AssimilateVisualEffect : BubbleVisualEffect
    {
        /// <summary>
        /// This is the row of the first strip; the next two strips sit one and two rows below it in
        /// index.
        /// </summary>
        public int m_fromTopRow;

        public override void TriggerEffect()
        {
            StartCoroutine(Do());
        }
        
        private IEnumerator Do()
        {
            var root = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;

            var playScene = GamePlayScene.Instance;
            
            //画一个全屏阴影
            AlphaPlane mask1 = playScene.m_prefabFactory.CreateEntity<AlphaPlane>(PrefabName.AlphaPlane);
            mask1.transform.SetParent(root, true);
            mask1.PlayAnim();
         
            GameFactory entityFactory = CachedMonoBehavior<GameFactory>.Instance;
           
            //创建能力消失特效
            AssimilateSkillEffectEntity effect = entityFactory.CreateEntity<AssimilateSkillEffectEntity>(PrefabName.AssimilateSkillEffect);
            {
                // Only the y of the hex point in column 0 is used. x is fixed at 0 and z at -3.1
                // in local space, so the strip spans the board's centre line in front of the
                // bubbles.
                var pos = playScene.m_gameLevel.CubicToBubblesObjectPosition(new HexPoint(0, m_fromTopRow)).y;
                  effect.transform.SetParent(playScene.m_gameEnv.bubblesObjectTr, false);
                effect.transform.localPosition = new Vector3(0, pos, -3.1f);
            }
            effect.PlayAnimation();
            
            effect = entityFactory.CreateEntity<AssimilateSkillEffectEntity>(PrefabName.AssimilateSkillEffect);
            {
                var pos = playScene.m_gameLevel.CubicToBubblesObjectPosition(new HexPoint(0, m_fromTopRow - 1)).y;
                effect.transform.SetParent(playScene.m_gameEnv.bubblesObjectTr, false);
                effect.transform.localPosition = new Vector3(0, pos, -3.1f);
            }
            effect.PlayAnimation();
            
            //左右两侧的声音
            {
                SfxSoundEntity soundEntity1 = entityFactory.CreateEntity<SfxSoundEntity>(PrefabName.SfxSound);
                soundEntity1.transform.SetParent(root, false);
                // At this point effect refers to the second strip, so both sounds start at that
                // strip's position. They then tween to local x -5 and +5 over 0.5 s.
                soundEntity1.transform.position = effect.transform.position;
                soundEntity1.transform.DOLocalMoveX(-5, 0.5f);
                soundEntity1.Play(SfxSoundType.Sfx_Skill_Assimilate);
            }
            {
                SfxSoundEntity soundEntity2 = entityFactory.CreateEntity<SfxSoundEntity>(PrefabName.SfxSound);
                soundEntity2.transform.SetParent(root, false);
                soundEntity2.transform.position = effect.transform.position;
                soundEntity2.transform.DOLocalMoveX(5, 0.5f);
                soundEntity2.Play(SfxSoundType.Sfx_Skill_Assimilate);
            }
            
            effect = entityFactory.CreateEntity<AssimilateSkillEffectEntity>(PrefabName.AssimilateSkillEffect);
            {
                var pos = playScene.m_gameLevel.CubicToBubblesObjectPosition(new HexPoint(0, m_fromTopRow - 2)).y;
                effect.transform.SetParent(playScene.m_gameEnv.bubblesObjectTr, false);
                effect.transform.localPosition = new Vector3(0, pos, -3.1f);
            }
            effect.PlayAnimation();
            
            // Listeners are notified before the one-second wait, so they are not held back by the
            // animation.
            OnComplete();

            yield return new WaitForSeconds(1);

            // Only this controller despawns here; the dim plane, strips and sounds are left to
            // handle themselves.
            this.Despawn();
        }
    }
}
