using System.Collections;
using SolneDex.Bubble.Level;
using UnityEngine;

namespace SolneDex.Bubble.LevelSelect
{
    /// <summary>
    /// The level scene's controller: sets up and shows its level-select UI, and starts the level
    /// the player picks.
    /// </summary>
    public class LevelGame : MonoBehaviour
    {
        // how the level scene was entered; null when it came from the menu
        public LevelSceneSettings m_sceneSetting { get; private set; }

        LevelSelectUI m_levelSelectUI;

        public IEnumerator StartLevelSceneCoroutine(LevelSceneSettings settings)
        {
            m_sceneSetting = settings;
            m_levelSelectUI = this.FindObjectOfTypeInCache<LevelSelectUI>();
            yield return StartCoroutine(m_levelSelectUI.SetupCoroutine());
        }

        public void OnSceneReady()
        {
            StartCoroutine(m_levelSelectUI.ShowUICoroutine());
        }

        public IEnumerator FinishLevelSceneCoroutine()
        {
            m_levelSelectUI.CloseUI();
            m_levelSelectUI.OnLevelSceneQuit();
            yield break;
        }

        public void OnPlayerWantPlayLevelWithSettings(GamPlaySettings settings)
        {
            SceneManager sceneManager = this.FindObjectOfTypeInCache<SceneManager>();
            if (sceneManager.IsInSceneTransition)
            {
                return;
            }

            LevelManager levelManager = LevelManager.Instance;
            settings.m_levelDefinition = levelManager.LoadLevel(settings.m_levelName);
            settings.m_levelStatus = levelManager.GetLevelStatus(settings.m_levelName);

            sceneManager.LoadScene(SceneInfo.Type.GamePlay, settings);
        }
    }
}
