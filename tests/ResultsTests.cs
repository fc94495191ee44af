/*
 * Plays levels to their end through scripted touches and checks the popups, the log and the saved
 * files, then checks the streak and coin rules directly. ResultsTests builds each run from
 * StartAt, Shot, Win or OutOfShots and cuts the output with Run. Since Run keeps element 0, that
 * element is the log before the first show, and each later element holds one snapshot plus the log
 * lines printed until the next show. ResultRuleTests calls CombatHistory and DoubleCoinHelper with
 * fixed inputs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SolneDex.Bubble;
using SolneDex.Bubble.Play.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The end of a level, typed as a person plays it: win, lose and retry, pause.</summary>
    public class ResultsTests
    {
        /// <summary>
        /// The same route as Play in PlayTests: the tap on StartGamePopup/CloseButton is followed
        /// by the level loading, and the task hint is tapped away.
        /// </summary>
        static string[] StartAt(int level) =>
            new[] { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_" + level, "wait 1", "tap StartGamePopup/CloseButton", "wait 4", "tap TaskHintBackground", "wait 3" };

        static readonly string[] Start = StartAt(1);

        static string[] Shot(int x, int y) => new[] { "press Turret 360 700", $"drag Turret {x} {y}", $"release Turret {x} {y}", "wait 3" };

        // level 1 cleared in seven shots; the 20 shots of level 1 thrown at the side walls
        static readonly string[] Win = new[] { (393, 1034), (262, 1034), (458, 1034), (589, 1034), (131, 1034), (687, 1204), (655, 1147) }
            .SelectMany(a => Shot(a.Item1, a.Item2)).ToArray();
        /// <summary>
        /// Each of the 20 shots is a press and a release with no drag, released at x 100 for even i
        /// and 620 for odd i.
        /// </summary>
        static readonly string[] OutOfShots = Enumerable.Range(0, 20)
            .SelectMany(i => new[] { "press Turret 360 700", $"release Turret {100 + 520 * (i % 2)} 700", "wait 1.5" }).ToArray();

        /// <summary>
        /// Splits on "\nscene " without dropping element 0, so [^1], [^2] and so on count back from
        /// the last show.
        /// </summary>
        static string[] Run(GameRun run, params string[][] commands) => run.Play(commands.SelectMany(c => c).ToArray()).Split("\nscene ");

        /// <summary>
        /// A quoted value may hold spaces here, so "LEVEL 1" in quotes gives LEVEL 1 whole.
        /// </summary>
        static string Shown(string show, string path) => Regex.Match(show, "/" + path + @": (""[^""]*""|\S+)").Groups[1].Value.Trim('"', '[', ']');

        [Fact]
        public void ClearingTheRoofWinsWithStarsCoinsAndTheWinAdAndClosingItOpensTheNextLevel()
        {
            using var run = new GameRun();
            // Three snapshots at the end: right after the last winning shot, 8 s later with the
            // win popup, and on the map after Next.
            string[] shows = Run(run, Start, Win, new[] { "show", "wait 8", "show", "tap NextButton", "wait 4", "show" });
            string output = string.Join("\nscene ", shows);
            // the roof row cleared: the board is empty and every diamond freed; the win logic starts
            Assert.DoesNotContain("Cell_", shows[^3]);
            Assert.Equal("11/11", Shown(shows[^3], "TargetText"));
            // Joining the elements back gives the whole output for log searches.
            Assert.Contains("[log] has3Win = False", output);
            Assert.Contains("[log] ADS:ShowGameAd:===========>order=0 pageType=SUCCESS\n", output);
            Assert.DoesNotContain("FailLevel", output);
            string win = shows[^2];
            // level 1 asks for no rating
            Assert.DoesNotContain("RatePopup", win);
            Assert.Equal("LEVEL 1", Shown(win, "WinPopup/Level"));
            Assert.Equal(3, Regex.Matches(win, @"WinPopup/Star\d/On").Count);
            string score = Shown(win, "WinPopup/Score");
            // Worked through: a score of 1020 with three stars gives 30 + 1 = 31 coins.
            int coins = 3 * 10 + int.Parse(score) / 1000;
            Assert.Equal(coins.ToString(), Shown(win, "WinPopup/Coins"));
            Assert.StartsWith("LevelScene", shows[^1]);
            Assert.Equal("LevelUnlocked", Shown(shows[^1], @"MapLevel_2/MapLevelIcon\(Clone\)"));
            Assert.Equal("LevelLocked", Shown(shows[^1], @"MapLevel_3/MapLevelIcon\(Clone\)"));
            string status = File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin"));
            Assert.Contains("\"m_winCount\": 1", status);
            Assert.Contains("\"m_highestScore\": " + score, status);
            Assert.Contains("\"m_highestStars\": 3", status);
            string prefs = File.ReadAllText(run.DataFile("PlayerPrefs.json"));
            // The run starts with 100 coins, so the saved count is 100 plus the reward.
            Assert.Contains("\"Inventory_Coin\": " + (100 + coins), prefs);
            Assert.Contains("\"pass_guid_level\": 1", prefs);
        }

        [Fact]
        public void AWinOnLevelSixAsksForARatingInFrontOfTheWinPopupAndRatingSavesIt()
        {
            using var run = new GameRun();
            // Unlock lets the run start at level 6.
            run.Unlock(6);
            // Each swap puts the second shot in front before the next shot.
            string[] swap = { "tap Turret", "wait 1" };
            string[] shows = Run(run, StartAt(6),
                swap, Shot(33, 883), swap, Shot(491, 883), swap, Shot(33, 1110), swap, Shot(360, 883), Shot(393, 1054),
                new[] { "wait 8", "show", "tap NextButton", "tap RateButton", "wait 2", "show", "tap NextButton", "wait 4", "show" });
            // shows[^3] also holds the log of the taps that follow it, up to the next show.
            Assert.Equal("LEVEL 6", Shown(shows[^3], "WinPopup/Level"));
            // the rating popup is in front: Next waits for it
            Assert.Contains("PlayCanvas/RatePopup/RateButton", shows[^3]);
            Assert.Contains("tap: NextButton is behind RatePopup", shows[^3]);
            Assert.Contains("HtRating: rating requested", shows[^3]);
            Assert.DoesNotContain("RatePopup", shows[^2]);
            Assert.StartsWith("LevelScene", shows[^1]);
            Assert.Contains("\"Player_RatedLevel\": 6", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void LosingTwiceInARowWithNoVideoOffersNoContinueAndRetryPlaysAgainForALife()
        {
            using var run = new GameRun();
            Directory.CreateDirectory(run.DataDir);
            // Seeds one earlier loss on level 1, so this run's loss is the second in a row.
            File.WriteAllText(run.DataFile("CombatHistory.json"), "{\"m_records\": [{\"m_levelName\": 1, \"m_result\": 0}]}");
            string[] shows = Run(run, Start, OutOfShots, new[] { "wait 4", "show", "tap RetryButton", "wait 2", "show", "tap StartGamePopup/CloseButton", "wait 4", "show" },
                Shot(393, 1034), new[] { "show" });
            string output = string.Join("\nscene ", shows);
            // out of shots: the lose logic starts, records the loss and asks for the lose interstitial
            Assert.Contains("[log] isFromMenu = False", output);
            // shows[0] holds the log before the first show, where the lose logic printed its
            // choice.
            Assert.Contains("video ad=False 2lose=True", shows[0]);
            int fail = output.IndexOf("[log] platform: com.soldevo.main.lib.GameDataAnalytics.FailLevel(level-1)\n");
            int ad = output.IndexOf("[log] ADS:ShowGameAd:===========>order=0 pageType=FAIL\n");
            // Both lines must be found (index above 0), and the fail report must come before the
            // lose ad.
            Assert.True(fail > 0 && ad > fail, $"fail {fail}, ad {ad}");
            string status = File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin"));
            Assert.Contains("\"m_loseCount\": 1", status);
            Assert.Contains("\"m_lastPlayResult\": 2", status);
            // The seeded loss plus this one.
            Assert.Equal(2, Regex.Matches(File.ReadAllText(run.DataFile("CombatHistory.json")), "\"m_result\": 0").Count);
            Assert.DoesNotContain("pass_guid_level", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
            // the restart's start logic runs once the lose logic has ended
            Assert.DoesNotContain("[error]", string.Join("", shows));
            // [^4] is the lose popup, [^3] the start popup after Retry, [^2] the fresh level and
            // [^1] after one shot.
            string lose = shows[^4];
            Assert.DoesNotContain("FreeVideoPopup", lose);
            Assert.Equal("LEVEL 1", Shown(lose, "LosePopup/NativePanel/Level"));
            // The lose popup repeats the HUD score.
            Assert.Equal(Shown(lose, "TopBar/ScoreText"), Shown(lose, "LosePopup/NativePanel/Score"));
            Assert.Equal("0", Shown(lose, "TopBar/Shots/ShotsText"));
            Assert.Equal("Level 1", Shown(shows[^3], "StartGamePopup/LevelName"));
            string again = shows[^2];
            Assert.DoesNotContain("LosePopup", again);
            Assert.Equal("20", Shown(again, "ShotsText"));
            Assert.Equal("0/11", Shown(again, "TargetText"));
            Assert.Equal("0", Shown(again, "ScoreText"));
            Assert.Equal("19", Shown(shows[^1], "ShotsText"));
            Assert.Contains("\"Player_Health\": 4", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void PauseCloseAndPlayOnThenPauseAndQuitLosesToTheLevelSelect()
        {
            using var run = new GameRun();
            // Escape opens the pause popup, and Escape again then Close resumes; after a shot,
            // Pause and Quit lead to the lose popup, and Menu to the map.
            string[] shows = Run(run, Start, new[] { "key Escape", "wait 1", "show", "key Escape", "tap CloseButton", "wait 1", "show" }, Shot(393, 1034),
                new[] { "tap PauseButton", "wait 1", "tap QuitButton", "wait 3", "show", "tap MenuButton", "wait 4", "show" });
            // entering the level is reported and plays its music; the pause asks for an interstitial
            string output = string.Join("\nscene ", shows);
            int entry = output.IndexOf("[log] platform: com.soldevo.main.lib.GameDataAnalytics.EntryLevel(level-1)\n");
            int music = output.IndexOf("[log] fabric: Music SetSwitch Music_GamePlay\n");
            int pause = output.IndexOf("[log] ADS:ShowGameAd:===========>order=0 pageType=PAUSE\n");
            // Each index must be found, and the three lines must come in this order.
            Assert.True(entry > 0 && music > entry && pause > music, $"entry {entry}, music {music}, pause {pause}");
            Assert.Equal("LEVEL 1", Shown(shows[^4], "PausedPopup/NativePanel/Level"));
            Assert.DoesNotContain("PausedPopup", shows[^3]);
            string lose = shows[^2];
            Assert.Equal("19", Shown(lose, "ShotsText"));
            // The quit's log lands in shows[^3], the segment printed before the next show.
            Assert.Contains("isFromMenu = True", shows[^3]);
            Assert.Equal("LEVEL 1", Shown(lose, "LosePopup/NativePanel/Level"));
            Assert.StartsWith("LevelScene", shows[^1]);
            // Quitting lost the level, so level 2 stays locked.
            Assert.Equal("LevelLocked", Shown(shows[^1], @"MapLevel_2/MapLevelIcon\(Clone\)"));
            Assert.Contains("\"m_loseCount\": 1", File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin")));
        }

        [Fact]
        public void RetryFromThePauseStartsTheLevelAfreshForALife()
        {
            using var run = new GameRun();
            // With a single show, shows[0] is the whole log of the run before it.
            string[] shows = Run(run, Start, Shot(393, 1034),
                new[] { "tap PauseButton", "wait 1", "tap RetryButton", "wait 2", "tap StartGamePopup/CloseButton", "wait 4", "show" });
            Assert.Contains("FailLevel(level-1)", shows[0]);
            // Back to the level's opening state: 20 shots and no diamonds freed.
            Assert.Equal("20", Shown(shows[^1], "ShotsText"));
            Assert.Equal("0/11", Shown(shows[^1], "TargetText"));
            Assert.Contains("\"Player_Health\": 4", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }
    }

    /// <summary>The rules the end of a level rests on: result streaks and coin rewards.</summary>
    public class ResultRuleTests
    {
        [Fact]
        public void AStreakCountsTheLatestResultsPassingOverSurrendersAndEndsAtAnotherResult()
        {
            // A new folder for each run, set before the history is created.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "bubble-rules-" + Guid.NewGuid().ToString("N"));
            var history = new CombatHistory();
            const CombatHistory.ResultType L = CombatHistory.ResultType.Lose, V = CombatHistory.ResultType.Victory, S = CombatHistory.ResultType.Surrent;
            // With no records, not even a streak of one loss is found.
            Assert.False(history.HasContinueResult(L, 1, S));
            // Records from oldest to newest: L, V, L, S, L.
            foreach (var r in new[] { L, V, L, S, L })
                history.AddCombatInfo(1, r, 0);
            // From the newest: L, then S passed over, then L makes two; V ends the streak.
            Assert.True(history.HasContinueResult(L, 2, S));
            // The V stops the count at two, so three is not reached.
            Assert.False(history.HasContinueResult(L, 3, S));
            // With V as the passed-over type, the S ends the streak after one loss.
            Assert.False(history.HasContinueResult(L, 2, V));
            // The latest result is a loss, so a victory streak has length zero.
            Assert.False(history.HasContinueResult(V, 1, S));
        }

        [Theory]
        [InlineData(1, 1020, 3, false, 31)]
        [InlineData(1, 1020, 3, true, 62)]
        [InlineData(12, 999, 2, false, 22)]
        public void WinCoinsArePerStarGrowingEveryTenLevelsPlusOneAThousandPointsDoubledByTheBooster(int level, int score, int stars, bool doubled, int coins)
        {
            // Coins per star plus one per thousand points: 3 × 10 + 1 = 31 at level 1, doubled to
            // 62; at level 12, 2 × 11 + 999 / 1000 = 22 + 0 = 22, so the per-star rate is 11 past
            // level ten.
            Assert.Equal(coins, DoubleCoinHelper.GetWinRewardCoins(level, score, stars, doubled));
        }
    }
}
