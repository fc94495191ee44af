/*
 * Adds a lead-in to the award flight. It dims the screen, waits 0.2 s, and then shows the "10"
 * icon two units below the top of the play area. The icon grows from 0.5 to 1.4 over 1 s, holds
 * for 0.5 s and shrinks to 0 over 0.5 s. After one second, the base Do runs the award flight and
 * finishes the effect.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// 10个奖励获得效果
    /// </summary>
    public class Award10BubbleVisualEffect : AwardBubbleVisualEffect
    {
        [SerializeField]
        private SpriteRenderer _spriteRender_10;

        protected override IEnumerator Do()
        {
            var playScene = GamePlayScene.Instance;
            var root = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;

            //画一个全屏阴影
            AlphaPlane mask1 = playScene.m_prefabFactory.CreateEntity<AlphaPlane>(PrefabName.AlphaPlane);
            mask1.transform.SetParent(root, true);
            mask1.Init(this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera);
            mask1.PlayAnim();
            
            _spriteRender_10.enabled = false;
            
            //展示一个图标
            yield return new WaitForSeconds(0.2f);
            
            _spriteRender_10.enabled = true;
            
            // Assigning m_spawnPosition here also moves the centre of the spawn circle that
            // base.Do scatters the awards around.
            m_spawnPosition = new Vector2(0, playScene.m_gameLevel.m_playArea.yMax - 2);
            
            transform.position = new Vector3(m_spawnPosition.x, m_spawnPosition.y, -3.2f);
            _spriteRender_10.transform.localScale = new Vector2(0.5f, 0.5f);
            var scaleUp = _spriteRender_10.transform.DOScale(1.4f, 1f);
            var scaleDown = _spriteRender_10.transform.DOScale(0, 0.5f).SetEase(Ease.InSine);
            DOTween.Sequence().Append(scaleUp).AppendInterval(0.5f).Append(scaleDown);

            yield return new WaitForSeconds(1f);
            
            // base.Do adds a second dim plane unless m_enableDim has been turned off beforehand.
            yield return StartCoroutine(base.Do());
        }
    }
}
