/*
 * Starts the game twice in one data folder. The cold start must reach the main menu and write
 * level 1's and episode 1's status files, with level 1 unlocked.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void ColdStartShowsTheMainMenuAndKeepsTheLevelProgress()
        {
            using var run = new GameRun();
            string shown = run.Play("wait 3", "show");
            Assert.Contains("scene MainMenuScene", shown);
            Assert.Contains("MenuScene/MenuCanvas/Content/PlayButton", shown);
            Assert.True(File.Exists(run.DataFile("LevelStatus/LS_1.bin")));
            Assert.True(File.Exists(run.DataFile("EpisodeStatus/ES_1.bin")));
            string level1 = File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin"));
            Assert.Contains("\"m_isUnlocked\": true", level1);

            // The same run keeps its DataDir, so this second start finds the saved status and must
            // leave it unchanged.
            string again = run.Play("wait 3", "show");
            Assert.Contains("scene MainMenuScene", again);
            Assert.Equal(level1, File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin")));
        }
    }
}
