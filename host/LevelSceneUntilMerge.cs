// Until the level-select scene lands (it is built on another branch): a stand-in level scene that starts a level
// the way the start popup's Play does, so that the play scene is reached from the menu. Delete this file and the
// BuildLevelScene line that calls it when the real level scene comes.
using SolneDex;
using SolneDex.Bubble;
using SolneDex.Bubble.LevelSelect;
using SolneDex.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A stand-in level scene: the real LevelScene and LevelGame, with one button a level (PlayLevel1 ...) that starts
        /// the level through LevelGame.OnPlayerWantPlayLevelWithSettings, as the start popup's Play does.
        /// </summary>
        static void BuildLevelSceneUntilMerge()
        {
            var root = Go("LevelScene");
            var levelGame = root.AddComponent<LevelGame>();
            root.AddComponent<LevelScene>().levelGame = levelGame;
            var canvas = Canvas("LevelCanvas", root.transform, Singleton<UIManager>.Instance.m_UICamera, 1);
            root.AddComponent<LevelButtons>();
            for (int level = 1; level <= 12; level++)
            {
                int n = level;
                Button("PlayLevel" + n, canvas.transform, "Level/Level", -240 + 160 * ((n - 1) % 4), 300 - 120 * ((n - 1) / 4),
                    () => levelGame.OnPlayerWantPlayLevelWithSettings(new GamPlaySettings { m_levelName = n }));
            }
        }

        class LevelButtons : LevelSelectUI
        {
            public override System.Collections.IEnumerator SetupCoroutine() { yield break; }
            public override System.Collections.IEnumerator ShowUICoroutine() { yield break; }
            public override void CloseUI() { }
            public override void OnLevelSceneQuit() { }
        }
    }
}
