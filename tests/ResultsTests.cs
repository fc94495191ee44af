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
        static readonly string[] Start =
            { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_1", "wait 1", "tap StartGamePopup/CloseButton", "wait 4", "tap TaskHintBackground", "wait 3" };

        static string[] Shot(int x, int y) => new[] { "press Turret 360 700", $"drag Turret {x} {y}", $"release Turret {x} {y}", "wait 3" };

        // level 1 cleared in seven shots; the 20 shots of level 1 thrown at the side walls
        static readonly string[] Win = new[] { (393, 1034), (262, 1034), (458, 1034), (589, 1034), (131, 1034), (687, 1204), (655, 1147) }
            .SelectMany(a => Shot(a.Item1, a.Item2)).ToArray();
        static readonly string[] OutOfShots = Enumerable.Range(0, 20)
            .SelectMany(i => new[] { "press Turret 360 700", $"release Turret {100 + 520 * (i % 2)} 700", "wait 1.5" }).ToArray();

        static string[] Run(GameRun run, params string[][] commands) => run.Play(commands.SelectMany(c => c).ToArray()).Split("\nscene ");

        static string Shown(string show, string path) => Regex.Match(show, "/" + path + @": (""[^""]*""|\S+)").Groups[1].Value.Trim('"', '[', ']');

        [Fact]
        public void WinningShowsStarsAndCoinsAndClosingItOpensTheNextLevel()
        {
            using var run = new GameRun();
            string[] shows = Run(run, Start, Win, new[] { "wait 8", "show", "tap NextButton", "wait 4", "show" });
            string win = shows[^2];
            Assert.Equal("LEVEL 1", Shown(win, "WinPopup/Level"));
            Assert.Equal(3, Regex.Matches(win, @"WinPopup/Star\d/On").Count);
            string score = Shown(win, "WinPopup/Score");
            int coins = 3 * 10 + int.Parse(score) / 1000;
            Assert.Equal(coins.ToString(), Shown(win, "WinPopup/Coins"));
            Assert.StartsWith("LevelScene", shows[^1]);
            Assert.Equal("LevelUnlocked", Shown(shows[^1], @"MapLevel_2/MapLevelIcon\(Clone\)"));
            Assert.Equal("LevelLocked", Shown(shows[^1], @"MapLevel_3/MapLevelIcon\(Clone\)"));
            string status = File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin"));
            Assert.Contains("\"m_winCount\": 1", status);
            Assert.Contains("\"m_highestScore\": " + score, status);
            Assert.Contains("\"m_highestStars\": 3", status);
            Assert.Contains("\"Inventory_Coin\": " + (100 + coins), File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void LosingTwiceInARowWithNoVideoOffersNoContinueAndRetryPlaysAgainForALife()
        {
            using var run = new GameRun();
            Directory.CreateDirectory(run.DataDir);
            File.WriteAllText(run.DataFile("CombatHistory.json"), "{\"m_records\": [{\"m_levelName\": 1, \"m_result\": 0}]}");
            string[] shows = Run(run, Start, OutOfShots, new[] { "wait 4", "show", "tap RetryButton", "wait 2", "show", "tap StartGamePopup/CloseButton", "wait 4", "show" },
                Shot(393, 1034), new[] { "show" });
            Assert.Contains("video ad=False 2lose=True", shows[0]);
            // the restart's start logic runs once the lose logic has ended
            Assert.DoesNotContain("[error]", string.Join("", shows));
            string lose = shows[^4];
            Assert.DoesNotContain("FreeVideoPopup", lose);
            Assert.Equal("LEVEL 1", Shown(lose, "LosePopup/NativePanel/Level"));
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
            string[] shows = Run(run, Start, new[] { "key Escape", "wait 1", "show", "key Escape", "tap CloseButton", "wait 1", "show" }, Shot(393, 1034),
                new[] { "tap PauseButton", "wait 1", "tap QuitButton", "wait 3", "show", "tap MenuButton", "wait 4", "show" });
            Assert.Equal("LEVEL 1", Shown(shows[^4], "PausedPopup/NativePanel/Level"));
            Assert.DoesNotContain("PausedPopup", shows[^3]);
            string lose = shows[^2];
            Assert.Equal("19", Shown(lose, "ShotsText"));
            Assert.Contains("isFromMenu = True", shows[^3]);
            Assert.Equal("LEVEL 1", Shown(lose, "LosePopup/NativePanel/Level"));
            Assert.StartsWith("LevelScene", shows[^1]);
            Assert.Equal("LevelLocked", Shown(shows[^1], @"MapLevel_2/MapLevelIcon\(Clone\)"));
            Assert.Contains("\"m_loseCount\": 1", File.ReadAllText(run.DataFile("LevelStatus/LS_1.bin")));
        }

        [Fact]
        public void RetryFromThePauseStartsTheLevelAfreshForALife()
        {
            using var run = new GameRun();
            string[] shows = Run(run, Start, Shot(393, 1034),
                new[] { "tap PauseButton", "wait 1", "tap RetryButton", "wait 2", "tap StartGamePopup/CloseButton", "wait 4", "show" });
            Assert.Contains("FailLevel(level-1)", shows[0]);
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
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "bubble-rules-" + Guid.NewGuid().ToString("N"));
            var history = new CombatHistory();
            const CombatHistory.ResultType L = CombatHistory.ResultType.Lose, V = CombatHistory.ResultType.Victory, S = CombatHistory.ResultType.Surrent;
            Assert.False(history.HasContinueResult(L, 1, S));
            foreach (var r in new[] { L, V, L, S, L })
                history.AddCombatInfo(1, r, 0);
            Assert.True(history.HasContinueResult(L, 2, S));
            Assert.False(history.HasContinueResult(L, 3, S));
            Assert.False(history.HasContinueResult(L, 2, V));
            Assert.False(history.HasContinueResult(V, 1, S));
        }

        [Theory]
        [InlineData(1, 1020, 3, false, 31)]
        [InlineData(1, 1020, 3, true, 62)]
        [InlineData(12, 999, 2, false, 22)]
        public void WinCoinsArePerStarGrowingEveryTenLevelsPlusOneAThousandPointsDoubledByTheBooster(int level, int score, int stars, bool doubled, int coins)
        {
            Assert.Equal(coins, DoubleCoinHelper.GetWinRewardCoins(level, score, stars, doubled));
        }
    }
}
