/*
 * Implements the classic game mode: when the target is created it picks the target component from
 * the level definition, and on game start it enables level scrolling and sets that target up
 * before the base start handling runs.
 */
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class ClassicGameMode : GameMode
    {
        public override GameModeType m_modeType { get { return GameModeType.CLASSIC; } }

        protected override void OnGameStart(Event.OnGameStartEvent e)
        {
            CachedMonoBehavior<PlaySceneSettings>.Instance.IsLevelCanScroll = true;

            // Depends on CreateGameTarget having assigned m_gameTarget; the target is set up
            // before base.OnGameStart runs.
            m_gameTarget.SetupTarget();
            base.OnGameStart(e);
        }

        protected override void CreateGameTarget()
        {
            base.CreateGameTarget();

            Transform parent = m_gameEnv.m_targetObjectTr;
            TargetType targetType = this.FindObjectOfTypeInCache<PlaySceneSettings>().levelDefinition.m_targetType;
            if (targetType == TargetType.SaveAnimal)
            {
                m_gameTarget = parent.gameObject.AddComponent<SaveAnimalGameTarget>();
            }
            else if (targetType == TargetType.Collection)
            {
                m_gameTarget = parent.gameObject.AddComponent<CollectionGameTarget>();
            }
            else
            {
                // Any other target type only logs an error and leaves m_gameTarget unassigned
                // here.
                Debug.LogError("No target");
            }
        }
    }
}
