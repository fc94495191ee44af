/*
 * Carries data handed to a scene on load: whether gameplay came before, the game result, a
 * menu-quit flag and a level number.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class LevelSceneSettings : SceneSettings
    {
        public bool m_isFromGamePlay;
        public GameResultType m_resultType;
        public bool m_isQuitFromMenu;

        public int m_levelName;
    }
}
