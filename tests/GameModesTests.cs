using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rescue targets of the third episode, each won in its level; the dragonflies; the cat.</summary>
    public class GameModesTests
    {
        // From the menu into an opened level; the first game's task hint tapped away.
        static string[] Play(int level, params string[][] then) =>
            new[] { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_" + level, "wait 1", "tap StartGamePopup/CloseButton", "wait 4", "tap TaskHintBackground", "wait 3", "show" }
                .Concat(then.SelectMany(c => c)).ToArray();

        /// <summary>
        /// Aims from the turret at (x, y), lets go, waits for the bubble to settle and shows: one
        /// show per shot.
        /// </summary>
        static string[] Shot(int x, int y, float wait = 3) => new[] { "press Turret 360 700", $"drag Turret {x} {y}", $"release Turret {x} {y}", $"wait {wait}", "show" };

        /// <summary>
        /// Swaps the bubbles in the two slots; no show.
        /// </summary>
        static readonly string[] Swap = { "tap Turret", "wait 1" };

        // the win logic drops the board and fires the shots left before it saves the level's status
        static readonly string[] Won = { "wait 8" };

        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>
        /// The caller owns the run and must dispose of it.
        /// </summary>
        static string[] Run(int level, out GameRun run, params string[][] then)
        {
            run = new GameRun();
            run.Unlock(level);
            return Shows(run.Play(Play(level, then)));
        }

        static string Shown(string show, string name) => Regex.Match(show, "/" + name + @": (\S+)").Groups[1].Value.Trim('"', '[', ']');

        static int Count(string show, string pattern) => Regex.Matches(show, pattern).Count;

        /// <summary>The board in a show: "col_row" to what the cell's bubble shows and its screen point.</summary>
        static Dictionary<string, (string what, int x, int y)> Board(string show) =>
            Regex.Matches(show, @"Cell_(\d+_\d+)/\w+\(Clone\)/Sprite: \[(\w+)\] @ \((-?\d+), (-?\d+)\)")
                .ToDictionary(m => m.Groups[1].Value, m => (m.Groups[2].Value, int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)));

        static string Status(GameRun run, int level) => File.ReadAllText(run.DataFile($"LevelStatus/LS_{level}.bin"));

        [Fact]
        public void Level13IsWonBySettingItsThreeAnimalsFreeAndTheKittensSit()
        {
            // a group pops and the animal hanging under it falls; a group holding one pops; a shot hits the empty bubble
            string[] shows = Run(13, out var run, Shot(393, 1054, 4), Swap, Shot(98, 1000, 4), Shot(589, 1054, 4), Won);
            using (run)
            {
                Assert.Equal(new[] { "0/3", "1/3", "2/3", "3/3" }, shows.Select(s => Shown(s, "TargetText")));
                Assert.Equal(3, Count(shows[0], @"Bubble\(Clone\)/Sprite/Kitten\(Clone\): \{save_idle"));
                Assert.Equal("Empty", Board(shows[0])["8_3"].what);
                Assert.DoesNotContain("4_3", Board(shows[1]).Keys);
                Assert.DoesNotContain("1_2", Board(shows[2]).Keys);
                Assert.DoesNotContain("8_3", Board(shows[3]).Keys);
                // each freed animal drops beside the turret as a kitten and sits
                Assert.Equal(new[] { 1, 2, 3 }, shows.Skip(1).Select(s => Count(s, @"RescueEntityManager/KittenFly\(Clone\): \{sit_idle")));
                Assert.Contains("\"m_winCount\": 1", Status(run, 13));
            }
        }

        [Fact]
        public void Level14TheWheelTurnsTheWindmillMovesItsRingAndTheGhostFreedOfItsRingWins()
        {
            // a miss beside the windmill, then the ghost's ring in its colour, shot from below once the wheel settled
            string[] shows = Run(14, out var run, Swap, Shot(600, 760, 5), new[] { "wait 1", "show" }, Shot(371, 700), Won);
            using (run)
            {
                var start = Board(shows[0]);
                var turned = Board(shows[1]);
                var settled = Board(shows[2]);
                Assert.Equal("Ghost", start["5_6"].what);
                // The ghost stays put at (360, 883) while the cells around it move.
                Assert.Equal((360, 883), (turned["5_6"].x, turned["5_6"].y));
                Assert.NotEqual((start["4_6"].x, start["4_6"].y), (turned["4_6"].x, turned["4_6"].y));
                // Nothing moved in the extra second: the same bubbles in the same places, compared
                // as unordered sets.
                Assert.Equal(turned.Values.OrderBy(v => v), settled.Values.OrderBy(v => v));
                // the windmill's ring (east, then round counter-clockwise) moved one cell on
                string[] ring = { "9_6", "8_5", "7_5", "7_6", "7_7", "8_7" };
                for (int i = 0; i < ring.Length; i++)
                    Assert.Equal(start[ring[i]].what, turned[ring[(i + 1) % ring.Length]].what);
                Assert.Equal("0/1", Shown(shows[2], "TargetText"));
                Assert.Equal("1/1", Shown(shows[3], "TargetText"));
                Assert.Contains("\"m_winCount\": 1", Status(run, 14));
            }
        }

        [Fact]
        public void Level15EachDragonShieldBreaksToAShotOfItsColourAndTheCountReachesNought()
        {
            using var run = new GameRun();
            run.Unlock(15);
            // shows[0] is the start, shows[1] a second later with the dragon seated, then one show
            // after each shot.
            string output = run.Play(Play(15, new[] { "wait 1", "show" }, Shot(196, 1054), Swap, Shot(524, 1054), Won));
            string[] shows = Shows(output);
            // the dragon flew to the first shield, which shows a shield of its colour
            Assert.Equal("{idle}", Shown(shows[1], @"Cell_2_3/ShieldBubble\(Clone\)/DragonSeat/Dragon\(Clone\)"));
            string color = Shown(shows[1], @"Cell_2_3/ShieldBubble\(Clone\)/Sprite");
            Assert.Equal("Shield_" + color, Shown(shows[1], @"Cell_2_3/ShieldBubble\(Clone\)/Shield"));
            // The shot loaded in the first slot has the shield's colour.
            Assert.Equal(color, Shown(shows[1], @"FirstSlot/Bubble\(Clone\)/Sprite"));
            Assert.Equal(new[] { "2/2", "1/2", "0/2" }, shows.Skip(1).Select(s => Shown(s, "TargetText")));
            // a new dragon took the other shield
            Assert.DoesNotContain("Cell_2_3", shows[2]);
            Assert.Equal("{idle}", Shown(shows[2], @"Cell_7_3/ShieldBubble\(Clone\)/DragonSeat/Dragon\(Clone\)"));
            Assert.Equal(Shown(shows[2], @"Cell_7_3/ShieldBubble\(Clone\)/Sprite"), Shown(shows[2], @"SecondSlot/Bubble\(Clone\)/Sprite"));
            Assert.Contains("\"m_winCount\": 1", Status(run, 15));
            // the handler chain took each broken shield
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void DragonfliesComeOnAMatchAndGoOnAMissAndAFallingBubbleBouncesOffOne()
        {
            using var run = new GameRun();
            run.Unlock(13);
            string output = run.Play(Play(13, Shot(393, 1054, 4), Shot(98, 1000)));
            string[] shows = Shows(output);
            const string fly = @"GadgetManager/DragonFly\(Clone\): \{fly";
            // Two dragonflies at the start, three after the match, one after the miss.
            Assert.Equal(new[] { 2, 3, 1 }, shows.Select(s => Count(s, fly)));
            // the bubble under the popped group fell onto a dragonfly (100) and into the middle bucket (10)
            Assert.Contains("fabric: Sfx_DragonFly_Bounce_1 PlaySound", output);
            Assert.Equal("180", Shown(shows[1], "ScoreText"));
        }

        [Fact]
        public void TheCatAimsShootsAndCheersAtTheWin()
        {
            using var run = new GameRun();
            run.Unlock(15);
            string[] shows = Shows(run.Play(Play(15, new[] { "wait 1", "press Turret 360 700", "show", "wait 1.2", "show", "drag Turret 196 1054", "release Turret 196 1054", "show", "wait 2", "show" },
                Swap, Shot(524, 1054))));
            // In order: at the start, on the press, 1.2 s into aiming, on the release, 2 s after,
            // and after the winning second shot.
            Assert.Equal(new[] { "{idle}", "{idle_to_shoot}", "{shoot_idle}", "{shoot_to_idle}", "{idle}", "{win}" }, shows.Select(s => Shown(s, "Cat")));
        }
    }
}
