/*
 * Runs the main menu from boot with GameRun.Play and checks its snapshots, log and saved prefs.
 * Tests split the output on the scene marker to get one text per show and look for the object
 * lines, log lines and prefs keys left by each tap or wait.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheLogoShowsAtBootAndPlayLoadsTheLevelSceneBehindTheLoadingOverlay()
        {
            using var run = new GameRun();
            string shown = run.Play("wait 0.5", "show", "wait 2.5", "show", "tap PlayButton", "wait 0.1", "show", "wait 3", "show");
            // Skip(1) drops the log before the first show, so shows[0] is the snapshot at 0.5 s
            // and shows[1] the one at 3 s.
            string[] shows = shown.Split("\nscene ").Skip(1).ToArray();
            Assert.Contains("UIRoot/Logo: [MainLogo]", shows[0]);
            Assert.StartsWith("MainMenuScene", shows[1]);
            Assert.DoesNotContain("Logo:", shows[1]);
            Assert.DoesNotContain("LoadingUI", shows[1]);
            Assert.DoesNotContain("DevIconButton", shows[1]);
            // 0.1 s after Play the loading overlay's spinner is up; 3 s later it is gone and the
            // level scene is shown.
            Assert.Contains("UIRoot/LoadingUI(Clone)/Spinner: [LoadingSpinner]", shows[2]);
            Assert.StartsWith("LevelScene", shows[3]);
            Assert.DoesNotContain("LoadingUI", shows[3]);
        }

        [Fact]
        public void RateAndLeaderboardReachTheirServices()
        {
            using var run = new GameRun();
            string log = run.Play("wait 3", "tap RateButton", "tap LeaderboardButton");
            Assert.Contains("HtRating: rating requested", log);
            Assert.Contains("Leaderboards: no player signed in", log);
            // Tapping Rate also writes Player_RatedLevel to the saved prefs.
            Assert.Contains("\"Player_RatedLevel\": 6", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void MoreGamesUsesUpItsCreditAndTheBadgeGoes()
        {
            using var run = new GameRun();
            // Split without Skip, so shows[0] is the boot log and shows[1] and shows[2] are the
            // snapshots before and after the tap.
            string[] shows = run.Play("wait 3", "show", "tap MoreGameButton", "show").Split("scene ");
            Assert.Contains("MoreGameButton/Badge", shows[1]);
            Assert.DoesNotContain("MoreGameButton/Badge", shows[2]);
        }

        [Fact]
        public void ThePlayButtonWigglesNowAndThenAfterFiveSeconds()
        {
            using var run = new GameRun();
            // One show at 2 s, then one each second for 30 more seconds: 31 snapshots up to 32 s.
            var commands = new[] { "wait 2", "show" }.Concat(Enumerable.Repeat(new[] { "wait 1", "show" }, 30).SelectMany(c => c)).ToArray();
            string[] shows = run.Play(commands).Split("scene ").Skip(1).ToArray();
            Assert.DoesNotContain("(playing)", shows[0]);
            // Skip(4) keeps the shows from 6 s on; among them the button must appear once
            // mid-animation and once at rest with a position.
            Assert.Contains(shows.Skip(4), s => s.Contains("PlayButton: [Play] (playing)"));
            Assert.Contains(shows.Skip(4), s => s.Contains("PlayButton: [Play] @"));
        }
    }
}
