using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.LevelSelect
{
    /// <summary>
    /// A level-select screen (the paged grid or the world map), driven by LevelGame.
    /// </summary>
    public abstract class LevelSelectUI : MonoBehaviour
    {
        // while the scene is set up, before it is shown
        public abstract IEnumerator SetupCoroutine();

        // once the scene is ready: show the levels, unlock after a win, open the start popup
        public abstract IEnumerator ShowUICoroutine();

        public abstract void CloseUI();

        // the level scene is being left
        public abstract void OnLevelSceneQuit();
    }
}
