/*
 * Plays levels 6, 7 and 9 from the menu, fires aimed shots, and reads the text of each "show" back
 * into a map of cell to sprite and cover, cell positions, and values such as score and shots left.
 * Every test starts a new GameRun through Play, so boards, scores and prefs never carry between
 * tests. Each test compares the boards of consecutive shows: Gone finds the cells that vanished,
 * and Board values tell which special bubble or cover a cell holds. The wait after each shot
 * decides whether a show catches bubbles in flight or at rest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The special bubbles of levels 6 (bomb, lightning, award), 7 (colour remover, chameleon, generator, black hole) and
    /// 9 (ice, small bomb, punishment), each set off by a typed shot.
    /// </summary>
    public class SpecialBubbleTests
    {
        // From the menu into an opened level, the first game's task hint tapped away; the shooter is loaded.
        static string Play(int level, params string[][] then)
        {
            // The run is disposed when Play returns; only its output text is kept.
            using var run = new GameRun();
            run.Unlock(level);
            return run.Play(new[] { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_" + level, "wait 1", "tap StartGamePopup/CloseButton",
                "wait 4", "tap TaskHintBackground", "wait 3" }.Concat(then.SelectMany(c => c)).ToArray());
        }

        /// <summary>
        /// A shot is a press at the turret, a drag to the aim point, a release there, then a wait.
        /// The invariant culture writes 0.5 as "0.5" on every locale, not "0,5".
        /// </summary>
        static string[] Shot(int x, int y, float wait = 3) =>
            new[] { "press Turret 360 700", $"drag Turret {x} {y}", $"release Turret {x} {y}", "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture) };

        /// <summary>
        /// Put between the shot arrays to take a show at that point.
        /// </summary>
        static readonly string[] Show = { "show" };

        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>The board in a show: "col_row" to what the cell shows, its sprite and "+Cover" (e.g. "+Ice" on a frozen one).</summary>
        static Dictionary<string, string> Board(string show)
        {
            var board = new Dictionary<string, string>();
            // A cell's sprite line and cover line come as separate matches in either order; group
            // 2 succeeds only on a cover line.
            foreach (Match m in Regex.Matches(show, @"Cell_(\d+_\d+)/Bubble\(Clone\)/Sprite(/Cover)?: \[(\w+)\]"))
            {
                board.TryGetValue(m.Groups[1].Value, out string shown);
                // Sprite names go in front of what is stored and covers after a "+", so either
                // order ends as "Sprite+Cover". Cover first gives null + "+Ice" = "+Ice", then "X"
                // + "+Ice"; sprite first gives "X", then "X+Ice". A cell with only a cover stays
                // "+Ice".
                board[m.Groups[1].Value] = m.Groups[2].Success ? shown + "+" + m.Groups[3].Value : m.Groups[3].Value + shown;
            }
            return board;
        }

        /// <summary>
        /// A cell can print both a sprite line and a cover line. Grouping by cell and taking the
        /// first match keeps one position per cell, so building the dictionary meets no duplicate
        /// key.
        /// </summary>
        static Dictionary<string, (int x, int y)> Places(string show) =>
            Regex.Matches(show, @"Cell_(\d+_\d+)/Bubble\(Clone\)/Sprite(?:/Cover)?: \[\w+\] @ \((\d+), (\d+)\)")
                .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => (int.Parse(g.First().Groups[2].Value), int.Parse(g.First().Groups[3].Value)));

        /// <summary>
        /// name is a regex fragment, so callers escape parentheses. The first token without
        /// whitespace after it is taken and its quotes or brackets trimmed: "\"31\"" gives 31. With
        /// no match the result is empty, which int.Parse in Score rejects.
        /// </summary>
        static string Shown(string show, string name) => Regex.Match(show, "/" + name + @": (\S+)").Groups[1].Value.Trim('"', '[', ']');

        static int Score(string show) => int.Parse(Shown(show, "ScoreText"));

        /// <summary>
        /// Only cells that vanished are listed; cells new in after are not.
        /// </summary>
        static string[] Gone(Dictionary<string, string> before, Dictionary<string, string> after) => before.Keys.Except(after.Keys).ToArray();

        [Fact]
        public void ABombBesideTheLandingShotBlowsAwayTheBubblesWithinTwoRowsAndScores()
        {
            string[] shows = Shows(Play(6, Show, Shot(295, 883), Show));
            var before = Board(shows[0]);
            var places = Places(shows[0]);
            Assert.Equal("Bomb", before["4_6"]);
            var gone = Gone(before, Board(shows[1]));
            // Superset means all nine of these must be gone; more may go, limited by the distance
            // check below.
            Assert.Superset(new HashSet<string> { "4_6", "3_6", "5_6", "3_5", "4_5", "3_4", "4_4", "5_4", "5_5" }, new HashSet<string>(gone));
            // two rows of 57 pixels, and the radius of the bubble the ray touches
            Assert.All(gone, c => Assert.InRange(System.Math.Sqrt(System.Math.Pow(places[c].x - 295, 2) + System.Math.Pow(places[c].y - 883, 2)), 0, 150));
            // Ten points per bubble removed: nine gone cells give 90.
            Assert.Equal(10 * gone.Length, Score(shows[1]));
        }

        [Fact]
        public void ALightningClearsItsRowAndTheRowHangingFromItFalls()
        {
            string output = Play(6, Show, Shot(589, 940), Show);
            string[] shows = Shows(output);
            var before = Board(shows[0]);
            var after = Board(shows[1]);
            Assert.Equal("Light", before["8_5"]);
            Assert.DoesNotContain(after.Keys, c => c.EndsWith("_5") || c.EndsWith("_6"));
            // Exactly rows 5 and 6 are gone, and every other cell remains.
            Assert.Equal(before.Keys.Where(c => !c.EndsWith("_5") && !c.EndsWith("_6")).OrderBy(c => c), after.Keys.OrderBy(c => c));
            // At least ten per row-5 bubble; the falling row 6 may add more.
            Assert.True(Score(shows[1]) >= 10 * before.Keys.Count(c => c.EndsWith("_5")), shows[1]);
            // the strike sounds twice: from the audio manager at the bubble, and from its sound entity
            Assert.Equal(2, Regex.Matches(output, "fabric: Sfx_Lightning PlaySound").Count);
        }

        [Fact]
        public void AnAwardBubbleBesideTheLandingShotSendsThreeShotsToTheShooter()
        {
            // The half-second wait lets the second show catch the three award bubbles in flight;
            // the extra wait lets them arrive.
            string[] shows = Shows(Play(6, Show, Shot(687, 883, 0.5f), Show, new[] { "wait 3" }, Show));
            Assert.Equal("Award3", Board(shows[0])["10_6"]);
            Assert.Equal(3, Regex.Matches(shows[1], @"GameEnv/Objects/Award\(Clone\): \[AwardBubble\]").Count);
            // 31 while the award bubbles fly, 34 once they arrive: three shots added.
            Assert.Equal("31", Shown(shows[1], "ShotsText"));
            Assert.DoesNotContain("10_6", Board(shows[2]).Keys);
            Assert.DoesNotContain("Award(Clone)", shows[2]);
            Assert.Equal("34", Shown(shows[2], "ShotsText"));
        }

        [Fact]
        public void AShotIntoAColourRemoverDropsEveryBubbleOfItsColour()
        {
            // a dropped bubble may bounce between the dragonflies for a while before it falls past them
            string[] shows = Shows(Play(7, Show, Shot(131, 826, 10), Show));
            var before = Board(shows[0]);
            var after = Board(shows[1]);
            // The loaded shot's colour, read before firing, is the colour the remover takes.
            string color = Shown(shows[0], @"FirstSlot/Bubble\(Clone\)/Sprite");
            Assert.Equal("ColorRemover", before["1_7"]);
            // 4_7 is the chameleon: a colour, but no plain bubble
            var ofColor = before.Where(b => b.Value == color && b.Key != "4_7").Select(b => b.Key).ToArray();
            Assert.True(ofColor.Length > 10);
            Assert.Equal(ofColor.Append("1_7").OrderBy(c => c), Gone(before, after).OrderBy(c => c));
            // After the long wait nothing may still be falling when the boards are compared.
            Assert.DoesNotContain("Falling/", shows[1]);
            Assert.True(Score(shows[1]) >= 10 * ofColor.Length, shows[1]);
        }

        [Fact]
        public void OnMovesWithoutAMatchChameleonsChangeColourAndGeneratorsCountToThreeThenSpawnThree()
        {
            string[] shows = Shows(Play(7, Show, Shot(655, 826), Show, Shot(655, 826), Show));
            var boards = shows.Select(Board).ToArray();
            // The generator's count goes up by one per move without a match, one per show here.
            Assert.Equal(new[] { "Generator1", "Generator2", "Generator3" }, boards.Select(b => b["6_7"]));
            Assert.NotEqual(boards[0]["4_7"], boards[1]["4_7"]);
            Assert.NotEqual(boards[1]["4_7"], boards[2]["4_7"]);
            // After the first shot, the landed shot is the only new cell.
            Assert.Single(boards[1].Keys.Except(boards[0].Keys));
            // the second shot and three new bubbles
            Assert.Equal(4, boards[2].Keys.Except(boards[1].Keys).Count());
            // No shot made a match, so no points were scored.
            Assert.Equal(0, Score(shows[2]));
        }

        [Fact]
        public void ABlackHoleAbsorbsTwoShotsAndBreaksOnTheThird()
        {
            // 0.6 s catches the first shot in flight; "wait 2" lets it finish before the next
            // show.
            string[] shows = Shows(Play(7, Show, Shot(589, 826, 0.6f), Show, new[] { "wait 2" }, Show, Shot(589, 826), Show, Shot(589, 826), Show));
            var boards = shows.Select(Board).ToArray();
            Assert.Equal("BlackHole", boards[0]["8_7"]);
            // the shot spirals into the hole, off the board
            Assert.Matches(@"Bubbles/Bubble\(Clone\)/Sprite: \[\w+\]", shows[1]);
            foreach (int i in new[] { 2, 3 })
            {
                Assert.Equal("BlackHole", boards[i]["8_7"]);
                // While the hole holds, no cell of the starting board goes, and nothing lands
                // below it at 8_8 or 9_8.
                Assert.Empty(boards[0].Keys.Except(boards[i].Keys));
                Assert.DoesNotContain("8_8", boards[i].Keys);
                Assert.DoesNotContain("9_8", boards[i].Keys);
            }
            // 32 at the start, 31 with the first shot in flight and still 31 after it is absorbed,
            // then 30 and 29 for the next two shots.
            Assert.Equal(new[] { "32", "31", "31", "30", "29" }, shows.Select(s => Shown(s, "ShotsText")));
            // The third shot breaks the hole, so its cell is empty.
            Assert.DoesNotContain("8_7", boards[4].Keys);
        }

        [Fact]
        public void IceThawsInABlastOrWhenABubbleBesideItGoesAndSpreadsOnAMoveWithoutAMatch()
        {
            string[] shows = Shows(Play(9, Show, Shot(360, 770), Show, Shot(131, 770), Show));
            var boards = shows.Select(Board).ToArray();
            Assert.Equal("SmallBomb", boards[0]["5_8"]);
            Assert.Equal(new[] { "1_8", "2_8", "3_8", "4_7" }, boards[0].Where(b => b.Value == "+Ice").Select(b => b.Key).OrderBy(c => c));
            // the small bomb takes its neighbours; the frozen one among them (4_7) only thaws; 3_8 thaws as 4_8 goes
            Assert.Equal(new[] { "4_8", "5_7", "5_8", "6_8" }, Gone(boards[0], boards[1]).OrderBy(c => c));
            // A plain sprite name with no "+Ice" means the cell has thawed.
            Assert.Matches("^[A-Z][a-z]+$", boards[1]["4_7"]);
            Assert.Matches("^[A-Z][a-z]+$", boards[1]["3_8"]);
            Assert.True(Score(shows[1]) > 0);
            // the shot under the frozen pair cannot match: one more bubble beside the ice freezes
            Assert.Equal(3, boards[2].Values.Count(v => v == "+Ice"));
            // The second shot made no match, so the score is unchanged.
            Assert.Equal(Score(shows[1]), Score(shows[2]));
        }

        [Fact]
        public void MatchingAPunishedBubbleShootsThreeOfTheShotsUpFromTheBottom()
        {
            string[] shows = Shows(Play(9, Show, Shot(622, 770, 1), Show, new[] { "wait 3" }, Show));
            var boards = shows.Select(Board).ToArray();
            string color = Shown(shows[0], @"FirstSlot/Bubble\(Clone\)/Sprite");
            Assert.Equal(color + "+Punishment", boards[0]["9_8"]);
            Assert.Equal(color, boards[0]["8_8"]);
            Assert.Equal(color, boards[0]["9_7"]);
            // Subset means only these three cells, the matched group, may go.
            Assert.Subset(new HashSet<string>(Gone(boards[0], boards[1])), new HashSet<string> { "8_8", "9_7", "9_8" });
            // Three matched bubbles at ten points each.
            Assert.True(Score(shows[1]) >= 30);
            // three shots fly up from below the shooter and land on the board
            Assert.Matches(@"GameEnv/Objects/Bubble\(Clone\)/Sprite: \[\w+\] @ \(\d+, [1-6]\d\d\)", shows[1]);
            // 35 to 31: one shot fired and three more taken from the count.
            Assert.Equal(new[] { "35", "31" }, new[] { shows[0], shows[2] }.Select(s => Shown(s, "ShotsText")));
            // The last board has exactly three more cells than the one before, and none were lost.
            Assert.Equal(3, boards[2].Count - boards[1].Count);
            Assert.Empty(Gone(boards[1], boards[2]));
            Assert.DoesNotContain("Punishment", shows[2]);
        }

        [Fact]
        public void ALandingShotPushesTheBubblesAboveItThatSpringBack()
        {
            // Shows are taken at rest, 0.3 s after release, 0.1 s later, and 3 s after that.
            string[] shows = Shows(Play(9, Show, Shot(131, 770, 0.3f), Show, new[] { "wait 0.1" }, Show, new[] { "wait 3" }, Show));
            var rest = Places(shows[0]);
            // Cells present at rest whose position has changed 0.4 s after the release.
            var pushed = Places(shows[2]).Where(p => rest.ContainsKey(p.Key) && p.Value != rest[p.Key]).ToArray();
            Assert.True(pushed.Length >= 3, shows[2]);
            // Each pushed cell sits at an equal or larger y than at rest.
            Assert.All(pushed, p => Assert.True(p.Value.y >= rest[p.Key].y, p.Key));
            // After 3 s, every resting cell is back exactly where it started.
            Assert.All(Places(shows[3]).Where(p => rest.ContainsKey(p.Key)), p => Assert.Equal(rest[p.Key], p.Value));
        }
    }
}
