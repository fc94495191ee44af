using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void PlayLoadsTheLevelSceneWithTheLoadingOverlay()
        {
            using var run = new GameRun();
            string shown = run.Play("wait 3", "show", "tap PlayButton", "wait 0.3", "show", "wait 2", "show");
            string[] shows = shown.Split("\nscene ").Skip(1).ToArray();
            Assert.StartsWith("MainMenuScene", shows[0]);
            Assert.DoesNotContain("DevIconButton", shows[0]);
            Assert.Contains("LoadingUI(Clone)", shows[1]);
            Assert.StartsWith("LevelScene", shows[2]);
        }

        [Fact]
        public void RateAndLeaderboardReachTheirServices()
        {
            using var run = new GameRun();
            string log = run.Play("wait 3", "tap RateButton", "tap LeaderboardButton");
            Assert.Contains("HtRating: rating requested", log);
            Assert.Contains("Leaderboards: no player signed in", log);
            Assert.Contains("\"Player_RatedLevel\": 6", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void MoreGamesUsesUpItsCreditAndTheBadgeGoes()
        {
            using var run = new GameRun();
            string[] shows = run.Play("wait 3", "show", "tap MoreGameButton", "show").Split("scene ");
            Assert.Contains("MoreGameButton/Badge", shows[1]);
            Assert.DoesNotContain("MoreGameButton/Badge", shows[2]);
        }

        [Fact]
        public void ThePlayButtonWigglesNowAndThenAfterFiveSeconds()
        {
            using var run = new GameRun();
            var commands = new[] { "wait 2", "show" }.Concat(Enumerable.Repeat(new[] { "wait 1", "show" }, 30).SelectMany(c => c)).ToArray();
            string[] shows = run.Play(commands).Split("scene ").Skip(1).ToArray();
            Assert.DoesNotContain("(playing)", shows[0]);
            Assert.Contains(shows.Skip(4), s => s.Contains("PlayButton: [Play] (playing)"));
            Assert.Contains(shows.Skip(4), s => s.Contains("PlayButton: [Play] @"));
        }
    }
}
