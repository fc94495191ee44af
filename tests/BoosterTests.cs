/*
 * Drives the game through GameRun with scripted taps, presses, drags and waits, then checks the
 * printed scene dumps and the saved PlayerPrefs.json for the booster bar, the buy popup, boosters
 * taken in the start popup, the aiming line and coin purchases. Each test builds its commands with
 * Play, which goes from the main menu into a level. Each "show" command prints one dump, and Shows
 * splits these out in order, so shows[i] is the i-th show. Shown and Cells read single values and
 * board cells out of a dump. Tests that need earlier progress call Unlock or Saved before Play,
 * because the game reads those files when it starts.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boosters and coins: the booster bars, buying, pre-game boosters, more shots, free coins.</summary>
    public class BoosterTests
    {
        // From the menu into a level through its start popup (the given taps there), the first game's task hint tapped away.
        static string[] Play(int level, string[] inPopup, params string[] then) =>
            new[] { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_" + level, "wait 1" }.Concat(inPopup)
                .Concat(new[] { "tap StartGamePopup/CloseButton", "wait 4", "tap TaskHintBackground", "wait 3" }).Concat(then).ToArray();

        /// <summary>
        /// Passed as the start-popup taps when a test takes nothing there.
        /// </summary>
        static readonly string[] None = { };

        /// <summary>
        /// Splitting on the scene header that begins each dump drops whatever the host printed
        /// before the first show.
        /// </summary>
        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>
        /// name is a regex fragment, so callers escape its parentheses. The first match's token
        /// after the colon comes back with quotes and brackets trimmed: Count: "+" gives +. A name
        /// absent from the dump gives an empty string.
        /// </summary>
        static string Shown(string show, string name) => Regex.Match(show, "/" + name + @": (\S+)").Groups[1].Value.Trim('"', '[', ']');

        /// <summary>
        /// Gives the col_row of each cell holding a Bubble, once per match: Cell_4_6/Bubble gives
        /// 4_6.
        /// </summary>
        static string[] Cells(string show) => Regex.Matches(show, @"Cell_(\d+_\d+)/Bubble").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Read after Play returns, once the game process has ended.
        /// </summary>
        static string Prefs(GameRun run) => File.ReadAllText(run.DataFile("PlayerPrefs.json"));

        /// <summary>Saved settings the game reads at start, as a player who was here before left them.</summary>
        static void Saved(GameRun run, string json)
        {
            // A fresh run has no data folder yet, so it is created first. This must run before
            // Play for the game to read the file.
            Directory.CreateDirectory(run.DataDir);
            File.WriteAllText(run.DataFile("PlayerPrefs.json"), json);
        }

        [Fact]
        public void ABombBoughtInPlayBlowsUpTheBubblesAroundWhereItLandsAndIsUsedUp()
        {
            using var run = new GameRun();
            // Writes level 6 as opened so that MapLevel_6 can be tapped.
            run.Unlock(6);
            // the buy popup covers the bars and the turret; the bomb's first use shows its tutorial popup, which a tap puts away
            string output = run.Play(Play(6, None, "show", "tap BombBooster", "wait 1", "show", "tap RainbowBooster", "press Turret 360 700",
                "tap BuyButton", "wait 1", "show",
                "press Turret 360 700", "tap TouchPanel", "wait 1", "press Turret 360 700", "drag Turret 360 900", "release Turret 360 900", "wait 3", "show",
                "tap BombBooster", "wait 1", "tap BuyButton", "tap CloseButton", "wait 1", "show"));
            string[] shows = Shows(output);
            // shows[0] is the level at start with no bomb owned, its count shown as +. shows[1]
            // has the buy popup open, shows[2] follows the purchase, shows[3] follows the bomb
            // shot, and shows[4] follows closing the second popup.
            Assert.Equal("+", Shown(shows[0], "BombBooster/CountBg/Count"));
            Assert.Equal("Lock", Regex.Match(shows[0], @"LavaBooster/(\w+):").Groups[1].Value);
            Assert.Equal("80", Shown(shows[1], "BuyButton/Price"));
            Assert.Contains("BuyBoosterPopup/Title: \"Bomb Bubble\"", shows[1]);
            Assert.Equal("1", Shown(shows[2], "BombBooster/CountBg/Count"));
            Assert.Equal("Bomb", Shown(shows[2], @"FirstSlot/Bubble\(Clone\)/Sprite"));
            // The cells gone between the start and the bomb shot are exactly these three in row 6.
            // The next line checks that no other cell went, so nothing else fell with them.
            Assert.Equal(new[] { "4_6", "5_6", "6_6" }, Cells(shows[0]).Except(Cells(shows[3])).OrderBy(c => c));
            Assert.Equal(Cells(shows[0]).Length - 3, Cells(shows[3]).Length);
            Assert.Equal("30", Shown(shows[3], "ScoreText"));
            Assert.Equal("+", Shown(shows[3], "BombBooster/CountBg/Count"));
            // 20 coins left: the second bomb cannot be bought, and closing buys nothing
            Assert.Contains("tap: RainbowBooster is behind BuyBoosterPopup", output);
            Assert.Contains("press: Turret is behind BuyBoosterPopup", output);
            Assert.Contains("press: Turret is behind Toturial6", output);
            Assert.Contains("tap: BuyButton is not interactable", output);
            Assert.DoesNotContain("BuyBoosterPopup", shows[4]);
            // 100 coins at start, as a fresh run shows, less 80 for one bomb leaves 20.
            Assert.Contains("\"Inventory_Coin\": 20", Prefs(run));
            // The bought bomb was shot, so none is held.
            Assert.Contains("\"Inventory_BombBubble\": 0", Prefs(run));
        }

        [Fact]
        public void ABombBoughtBeforeTheGameSitsInTheSideBarWhichSlidesAsideWhileAimingAndOneShotUsesOne()
        {
            using var run = new GameRun();
            run.Unlock(2);
            // the bomb's tutorial popup seen before
            Saved(run, "{\"Player_ToturialShown_Toturial6\": 1}");
            // Booster2/Get in the start popup takes the bomb before the game. The shows come
            // before aiming, while dragging, and after the release.
            string output = run.Play(Play(2, new[] { "tap Booster2/Get" }, "wait 2", "show", "tap SideBomb", "wait 1",
                "press Turret 360 700", "drag Turret 360 900", "wait 1", "show", "release Turret 360 900", "wait 3", "show"));
            string[] shows = Shows(output);
            Assert.Equal("1", Shown(shows[0], "SideBomb/Count"));
            Assert.Equal("1", Shown(shows[0], "BombBooster/CountBg/Count"));
            // At rest the side slot sits at x 670. While aiming it moves to 770, 100 pixels aside,
            // and it returns after the shot.
            Assert.Contains("SideBomb: [BoosterSlot] @ (670,", shows[0]);
            Assert.Equal("Bomb", Shown(shows[1], @"FirstSlot/Bubble\(Clone\)/Sprite"));
            Assert.Contains("SideBomb: [BoosterSlot] @ (770,", shows[1]);
            Assert.Equal("0", Shown(shows[2], "SideBomb/Count"));
            Assert.Equal("+", Shown(shows[2], "BombBooster/CountBg/Count"));
            Assert.Contains("SideBomb: [BoosterSlot] @ (670,", shows[2]);
            // both bars hear of the shot; one takes the bomb
            Assert.Contains("\"Inventory_BombBubble\": 0", Prefs(run));
            // Neither bar printed a failed consume.
            Assert.DoesNotContain("cannot consume", output);
        }

        [Fact]
        public void TheShieldBoosterTogglesTheShieldOnTheFrontBubbleAndIsUsedWhenItIsShot()
        {
            using var run = new GameRun();
            run.Unlock(6);
            // The shield is bought in its popup and TouchPanel is tapped before the first show.
            // Each later tap on ShieldBooster turns the cover off, then on again.
            string[] shows = Shows(run.Play(Play(6, None, "tap ShieldBooster", "wait 1", "tap BuyButton", "wait 1", "tap TouchPanel", "wait 1", "show",
                "tap ShieldBooster", "show", "tap ShieldBooster", "show",
                "press Turret 360 700", "drag Turret 200 900", "release Turret 200 900", "wait 3", "show")));
            const string shield = @"FirstSlot/Bubble\(Clone\)/Sprite/Cover";
            Assert.Equal("Shield", Shown(shows[0], shield));
            Assert.Equal("1", Shown(shows[0], "ShieldBooster/CountBg/Count"));
            // With the cover off, Shown finds no sprite and gives an empty string. The count stays
            // 1, so toggling spends nothing.
            Assert.Equal("", Shown(shows[1], shield));
            Assert.Equal("1", Shown(shows[1], "ShieldBooster/CountBg/Count"));
            Assert.Equal("Shield", Shown(shows[2], shield));
            Assert.Equal("", Shown(shows[3], shield));
            // Only the shot spends the shield.
            Assert.Equal("+", Shown(shows[3], "ShieldBooster/CountBg/Count"));
            // 100 at start less the shield leaves 50, so the shield cost 50.
            Assert.Contains("\"Inventory_Coin\": 50", Prefs(run));
        }

        [Fact]
        public void APreGameAwardBoosterBringsItsExtraShots()
        {
            using var run = new GameRun();
            // [^1] takes the last dump, five seconds after the popup closed.
            string show = Shows(run.Play(Play(1, new[] { "tap Booster1/Get" }, "wait 5", "show")))[^1];
            Assert.Equal("30", Shown(show, "ShotsText"));
            // No AwardShot object is left in the scene by then.
            Assert.DoesNotContain("AwardShot", show);
        }

        [Fact]
        public void ThePreGameAimingLineGoesOnPastTheBounce()
        {
            using var run = new GameRun();
            // Marks the aiming line's tutorial as seen, so no popup covers the turret.
            Saved(run, "{\"Player_ToturialShown_Toturial3\": 1}");
            // Dragging from (360,700) to (150,600) aims left, so the line meets the left wall.
            string show = Shows(run.Play(Play(1, new[] { "tap Booster3/Get" }, "press Turret 360 700", "drag Turret 150 600", "show")))[^1];
            var dots = Regex.Matches(show, @"AimDot\(Clone\): \[AimDot\] @ \((\d+), (\d+)\)")
                .Select(m => (x: int.Parse(m.Groups[1].Value), y: int.Parse(m.Groups[2].Value))).OrderBy(d => d.y).ToArray();
            // Dots are ordered by screen y. The bounce is the first dot at the smallest x, where
            // the line touches the wall.
            int bounce = System.Array.FindIndex(dots, d => d.x == dots.Min(e => e.x));
            // without it the line stops a bubble's radius past the wall
            Assert.True(dots.Length - 1 - bounce >= 5, $"{dots.Length - 1 - bounce} dots past the bounce");
            // The line's end lies more than 50 pixels right of the bounce, so it came back off the
            // wall.
            Assert.True(dots[^1].x > dots[bounce].x + 50);
        }

        [Fact]
        public void WithFewShotsLeftMoreShotsAreBoughtWithCoins()
        {
            using var run = new GameRun();
            // Fifteen shots are aimed alternately right and left: an even i gives x 520, and an
            // odd i gives 520 - 320 = 200.
            var shots = Enumerable.Range(0, 15).SelectMany(i => new[] { "press Turret 360 700", $"drag Turret {520 - 320 * (i % 2)} 900",
                $"release Turret {520 - 320 * (i % 2)} 900", "wait 0.4" }).ToArray();
            string[] shows = Shows(run.Play(Play(1, None, shots.Concat(new[] { "wait 2", "show",
                "press Turret 573 160", "release Turret 573 160", "wait 1", "show", "tap CoinButton", "wait 2", "show" }).ToArray())));
            // The fifteen shots leave 5.
            Assert.Equal("5", Shown(shows[0], "ShotsText"));
            Assert.Equal("MoreShots", Shown(shows[0], "MoreShots/Icon"));
            // After the press and release at (573,160), the next dump holds the coin offer at 100
            // and no free option.
            Assert.Equal("100", Shown(shows[1], "CoinButton/Price"));
            Assert.DoesNotContain("FreeButton", shows[1]);
            // Buying adds 10 shots to the 5 left, giving 15, and spends all 100 coins.
            Assert.Equal("15", Shown(shows[2], "ShotsText"));
            Assert.DoesNotContain("MoreShots", shows[2]);
            Assert.Contains("\"Inventory_Coin\": 0", Prefs(run));
        }

        [Fact]
        public void WithNoVideoAndNoOfferTheFreeCoinButtonsGiveNothing()
        {
            using var run = new GameRun();
            // No level is entered here. The tap goes to OfferButton in LevelScene, the scene that
            // holds the map.
            string output = run.Play("wait 3", "tap PlayButton", "wait 3", "tap OfferButton", "wait 3", "show");
            string show = Shows(output)[^1];
            Assert.StartsWith("LevelScene", show);
            Assert.DoesNotContain("FreeVideoButton", show);
            Assert.DoesNotContain("OfferButton", show);
            // The tap is refused and no coin popup opens, so the coins stay at a fresh run's 100.
            Assert.Contains("tap: OfferButton is not interactable", output);
            Assert.DoesNotContain("AwardCoinPopup", show);
            Assert.Equal("100", Shown(show, "TopBar/CoinText"));
        }
    }
}
