/*
 * Plays levels through scripted touches and reads the board and HUD out of the snapshots, then
 * checks the board rules directly on hand-built grids. PlayTests chains Play, which gets from the
 * menu into a level, with Shot and Show command groups, and parses each snapshot with Board and
 * Shown. PlayRuleTests builds one set of game objects in its static constructor, and each test
 * lays its cells with Lay, which clears the grid first, before calling the finder and level
 * methods. Tests in that class share those objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using SolneDex;
using SolneDex.Bubble;
using SolneDex.Bubble.Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayTests
    {
        // From the menu into a level, the first game's task hint tapped away; the shooter is loaded.
        static string[] Play(int level, params string[][] then) =>
            new[] { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_" + level, "wait 1", "tap StartGamePopup/CloseButton", "wait 4", "tap TaskHintBackground", "wait 3" }
                .Concat(then.SelectMany(c => c)).ToArray();

        /// <summary>
        /// A drag from the turret at (360, 700) to (x, y) and a release fire one shot; the
        /// three-second wait gives it time to settle before the next command.
        /// </summary>
        static string[] Shot(int x, int y) => new[] { "press Turret 360 700", $"drag Turret {x} {y}", $"release Turret {x} {y}", "wait 3" };

        static readonly string[] Show = { "show" };

        /// <summary>
        /// Skip(1) drops the log before the first show, so shows[0] is the first snapshot.
        /// </summary>
        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>The board in a show: "col_row" to the bubble's colour and screen height.</summary>
        static Dictionary<string, (string color, int y)> Board(string show) =>
            Regex.Matches(show, @"Cell_(\d+_\d+)/Bubble\(Clone\)/Sprite: \[(\w+)\] @ \(\d+, (\d+)\)")
                .ToDictionary(m => m.Groups[1].Value, m => (m.Groups[2].Value, int.Parse(m.Groups[3].Value)));

        /// <summary>
        /// Returns the first non-blank token after "/name: " with quotes and brackets trimmed, so
        /// [Red] gives Red and "20" gives 20; name is a regex, so callers escape parentheses, and a
        /// missing object gives an empty string.
        /// </summary>
        static string Shown(string show, string name) => Regex.Match(show, "/" + name + @": (\S+)").Groups[1].Value.Trim('"', '[', ']');

        [Fact]
        public void LevelOneFromTheMenuListsItsBoardAndHud()
        {
            using var run = new GameRun();
            // [^1] takes the last snapshot, the only one here.
            string show = Shows(run.Play(Play(1, Show)))[^1];
            Assert.StartsWith("GamePlayScene", show);
            var board = Board(show);
            // Board counts each cell holding a bubble, so 42 is the number of bubbles on level 1's
            // opening board.
            Assert.Equal(42, board.Count);
            Assert.Contains("10_0", board.Keys);
            Assert.Contains("9_3", board.Keys);
            Assert.Equal(3, board.Values.Select(b => b.color).Distinct().Count());
            Assert.Equal("20", Shown(show, "ShotsText"));
            Assert.Equal("0/11", Shown(show, "TargetText"));
            Assert.Equal("0", Shown(show, "ScoreText"));
            Assert.Contains("LevelName: \"Level 1\"", show);
            // All three star-bar stars are on at the start, with score 0.
            Assert.Equal(3, Regex.Matches(show, @"StarBar/Star\d/On: \[StarOn\]").Count);
            Assert.NotEqual("", Shown(show, @"FirstSlot/Bubble\(Clone\)/Sprite"));
            Assert.NotEqual("", Shown(show, @"SecondSlot/Bubble\(Clone\)/Sprite"));
        }

        [Fact]
        public void DraggingOnTheTurretDrawsTheAimLineOffTheWallAndReleasingShoots()
        {
            using var run = new GameRun();
            string[] shows = Shows(run.Play(Play(1, new[] { "press Turret 360 700", "drag Turret 150 600", "show", "release Turret 150 600", "show" })));
            // Dots sorted by screen y ascending, so dots[0] is the lowest, nearest the turret.
            var dots = Regex.Matches(shows[0], @"AimDot\(Clone\): \[AimDot\] @ \((\d+), (\d+)\)")
                .Select(m => (x: int.Parse(m.Groups[1].Value), y: int.Parse(m.Groups[2].Value))).OrderBy(d => d.y).ToArray();
            Assert.True(dots.Length > 20);
            // The lowest dot sits close to the turret's x of 360.
            Assert.InRange(dots[0].x, 330, 360);
            // The line reaches the left wall at x 30 to 45 before bouncing.
            Assert.InRange(dots.Min(d => d.x), 30, 45);
            // the last dot is past the bounce: right of where the straight line would have gone on
            int straight = 2 * dots[^2].x - dots[^3].x;
            Assert.True(dots[^1].x > straight + 5, $"dot {dots[^1]} not past the bounce");
            Assert.DoesNotContain("AimDot", shows[1]);
            // The release spent a shot: 20 down to 19.
            Assert.Equal("19", Shown(shows[1], "ShotsText"));
        }

        [Fact]
        public void TappingTheTurretSwapsTheTwoShots()
        {
            using var run = new GameRun();
            // Two snapshots, before and after tapping the turret.
            string[] shows = Shows(run.Play(Play(1, Show, new[] { "tap Turret", "wait 1", "show" })));
            string first = Shown(shows[0], @"FirstSlot/Bubble\(Clone\)/Sprite"), second = Shown(shows[0], @"SecondSlot/Bubble\(Clone\)/Sprite");
            Assert.NotEqual(first, second);
            Assert.Equal(second, Shown(shows[1], @"FirstSlot/Bubble\(Clone\)/Sprite"));
            Assert.Equal(first, Shown(shows[1], @"SecondSlot/Bubble\(Clone\)/Sprite"));
        }

        [Fact]
        public void AShotIntoItsColourPopsTheGroupScoresAndFreesTwoDiamonds()
        {
            using var run = new GameRun();
            string[] shows = Shows(run.Play(Play(1, Show, Shot(393, 1034), Show)));
            var before = Board(shows[0]);
            var after = Board(shows[1]);
            string color = Shown(shows[0], @"FirstSlot/Bubble\(Clone\)/Sprite");
            // Columns 4 and 5 hold the group hit by the shot at (393, 1034).
            var group = before.Where(b => b.Key.StartsWith("4_") || b.Key.StartsWith("5_")).ToArray();
            Assert.Equal(8, group.Length);
            Assert.All(group, b => Assert.Equal(color, b.Value.color));
            // Exactly the group is removed: the remaining keys equal the old keys less those
            // eight.
            Assert.Equal(before.Keys.Except(group.Select(b => b.Key)).OrderBy(k => k), after.Keys.OrderBy(k => k));
            Assert.Equal("90", Shown(shows[1], "ScoreText"));
            Assert.Equal("2/11", Shown(shows[1], "TargetText"));
            Assert.Equal("19", Shown(shows[1], "ShotsText"));
        }

        [Fact]
        public void ABubbleCutLooseFallsIntoABucketAndTheBoardScrollsBack()
        {
            using var run = new GameRun();
            // level 12: a shot under the middle block of the bottom rows adds a row (the board scrolls up); the
            // block's colour, swapped in, pops the block, and the bubble under it falls
            run.Unlock(12);
            // Four snapshots: level 12 at start, after the first shot, 0.5 s into the second shot
            // after a swap, and 3 s later.
            string[] shows = Shows(run.Play(Play(12, Show, Shot(425, 621), Show, new[] { "tap Turret", "wait 1" },
                new[] { "press Turret 360 700", "drag Turret 524 680", "release Turret 524 680", "wait 0.5" }, Show, new[] { "wait 3" }, Show)));
            var start = Board(shows[0]);
            var added = Board(shows[1]);
            // The first shot adds exactly one bubble, at 6_12.
            Assert.Equal(new[] { "6_12" }, added.Keys.Except(start.Keys));
            // The board scrolls: 5_11's screen y grows by 57 once the bubble is added.
            Assert.Equal(start["5_11"].y + 57, added["5_11"].y);
            // Half a second into the second shot, a bubble of 6_12's colour hangs under the
            // Falling object.
            Assert.Matches(@"GameEnv/Falling/Bubble\(Clone\)/Sprite: \[" + added["6_12"].color, shows[2]);
            var end = Board(shows[3]);
            Assert.DoesNotContain("6_12", end.Keys);
            Assert.DoesNotContain("Falling/", shows[3]);
            // From the start + 1 bubbles after the first shot, nine have left the board.
            Assert.Equal(start.Count - 8, end.Count);
            // 0_11 is back at its starting y, so the board scrolled back.
            Assert.Equal(start["0_11"].y, end["0_11"].y);
            Assert.Contains("BucketScore(Clone)/Text: \"10\"", shows[3]);
            Assert.Equal("100", Shown(shows[3], "ScoreText"));
        }
    }

    /// <summary>The rules the play rests on, called directly on a board laid out by hand (no scene).</summary>
    public class PlayRuleTests
    {
        const BubbleColor.Color R = BubbleColor.Color.Red, B = BubbleColor.Color.Blue;

        // One set of the board's managers for the test process (they are found once and cached by the game).
        static readonly GameLevel s_level;
        static readonly BubbleFinder s_finder;
        static readonly GridSpaceVisibilityManager s_visibility;
        static readonly BubbleController s_regular, s_ghost;
        static readonly BubbleGraphic s_graphic;

        /// <summary>
        /// Runs once for the class, before any test: it makes the game state, an environment
        /// holding the bubbles parent, a level whose play area sets the grid geometry, a visibility
        /// manager over that same area, a classic mode, and a finder wired to level, visibility,
        /// tracker and scene by member name through Kit.Set.
        /// </summary>
        static PlayRuleTests()
        {
            new GameObject("GameState").AddComponent<GameState>();
            var bubbles = new GameObject("Bubbles");
            Kit.Set(new GameObject("GameEnv").AddComponent<GameEnv>(), "_bubblesObjectTr", bubbles.transform);
            s_level = new GameObject("GameLevel").AddComponent<GameLevel>();
            var area = new Rect(-3.0375f, -3.55f, 6.075f, 8.75f);
            s_level.UpdatePlayArea(ref area);
            s_visibility = new GameObject("Visibility").AddComponent<GridSpaceVisibilityManager>();
            s_visibility.m_visibleRect = area;
            new GameObject("Mode").AddComponent<ClassicGameMode>();
            s_finder = new GameObject("Finder").AddComponent<BubbleFinder>();
            Kit.Set(s_finder, "m_gameLevel", s_level);
            Kit.Set(s_finder, "m_gridSpaceUIVisibilityManager", s_visibility);
            Kit.Set(s_finder, "m_bubbleTracker", new GameObject("Tracker").AddComponent<BubbleTracker>());
            Kit.Set(s_finder, "m_playScene", new GameObject("Scene").AddComponent<GamePlayScene>());
            s_finder.m_searchTopOffset = 10;
            s_regular = Controller(BubbleType.Type.RegularBubble);
            // a ghost cut loose stays where it is: the hang test sees which bubbles were handed on to fall
            s_ghost = Controller(BubbleType.Type.GhostBubble);
            var graphic = new GameObject("Bubble");
            new GameObject("Sprite").transform.SetParent(graphic.transform);
            // One graphic with a Sprite child, shared by every laid bubble.
            s_graphic = graphic.AddComponent<RegularBubbleGraph>();
        }

        /// <summary>
        /// Names the object after its type and sets its bubble type field by name.
        /// </summary>
        static BubbleController Controller(BubbleType.Type type)
        {
            var controller = new GameObject(type.ToString()).AddComponent<BubbleController>();
            Kit.Set(controller, "_bubbleType", type);
            return controller;
        }

        /// <summary>Empties the grid and lays out the bubbles: offset cell to colour (ghosts when colourless).</summary>
        static Dictionary<(int, int), BubbleEntity> Lay(params (int col, int row, BubbleColor.Color color)[] cells)
        {
            // Clears the grid and the visible list so no cell from an earlier test remains.
            s_level.m_levelData.gridList.Reset();
            s_visibility.m_visibleGridSpaceUIList.Clear();
            var board = new Dictionary<(int, int), BubbleEntity>();
            foreach (var (col, row, color) in cells)
            {
                var space = new GridSpaceDef();
                space.Init();
                // The offset (col, row) is turned into the hex point the grid stores.
                space.m_hexPoint = GameUtil.OffsetPointToHexPoint(col, row);
                // ReplaceItem must succeed; a failed call stops the test here.
                Assert.True(s_level.m_levelData.ReplaceItem(space.m_hexPoint, space));
                var view = new GameObject("Cell").AddComponent<GridSpaceContainer>();
                view.m_gridSpace = space;
                view.m_isVisible = true;
                space.m_gridSpaceUI = view;
                // The view's node joins the visibility manager's list before UpdateVisibility runs
                // at the end.
                s_visibility.m_visibleGridSpaceUIList.AddLast(view.m_visibleNode);
                var bubble = new BubbleEntity();
                // Colour None picks the ghost controller, any other colour the regular one.
                bubble.InitWith(color == BubbleColor.Color.None ? s_ghost : s_regular);
                bubble.m_bubbleColor = color;
                bubble.m_gridSpace = space;
                bubble.m_isAttachedToGrid = true;
                bubble.m_bubbleGraphic = s_graphic;
                view.m_bubbleEntity = bubble;
                // A repeated (col, row) replaces the earlier entry in the returned map.
                board[(col, row)] = bubble;
            }
            s_visibility.UpdateVisibility();
            return board;
        }

        [Fact]
        public void EachCellHasSixNeighboursOneBubbleAwayAndItsWorldAreaMapsBack()
        {
            // r is the cell radius; neighbouring centres sit 2r apart.
            float r = s_level.m_bubbleCellRadius;
            foreach (var (col, row) in new[] { (4, 2), (4, 3), (0, 1), (10, 0) })
            {
                HexPoint p = GameUtil.OffsetPointToHexPoint(col, row);
                // Offset to hex and back must give the same cell.
                Assert.Equal(new Vector2Int(col, row), GameUtil.HexPointToOffsetPoint(p));
                Vector2 centre = s_level.CubicToWorldPosition(p);
                var neighbours = new List<(int, int)>();
                foreach (HexPoint d in HexPoint.MainDirections)
                {
                    // Each main direction leads to a centre 2r away, to three decimal places.
                    Assert.Equal(2f * r, Vector2.Distance(centre, s_level.CubicToWorldPosition(p + d)), 3);
                    Vector2Int o = GameUtil.HexPointToOffsetPoint(p + d);
                    neighbours.Add((o.x, o.y));
                }
                // a long row meets the short rows' columns col-1 and col; a short row the long rows' col and col+1
                int c = GameUtil.IsLongRow(row) ? col - 1 : col;
                // For (4, 2), c is 3 if row 2 is long, giving columns 3 and 4 in rows 1 and 3; if
                // short, c is 4 and the columns are 4 and 5.
                var expected = new[] { (col - 1, row), (col + 1, row), (c, row - 1), (c + 1, row - 1), (c, row + 1), (c + 1, row + 1) };
                Assert.Equal(expected.OrderBy(n => n), neighbours.OrderBy(n => n));
                // A point 0.8r right and 0.3r up lies about 0.85r from the centre and maps back to
                // the cell; 1.2r straight right is past the radius and does not.
                Assert.Equal(p, s_level.WorldPositionToCubic(centre + new Vector2(0.8f * r, 0.3f * r)));
                Assert.NotEqual(p, s_level.WorldPositionToCubic(centre + new Vector2(1.2f * r, 0f)));
            }
        }

        [Fact]
        public void TheMatchTakesTheTouchingBubblesOfItsColourButNotFrozenOrHiddenOnes()
        {
            // From (2,2) the reds reach (3,2) and, through (1,2) and (1,1), (1,0) and (0,0); the
            // blues at (2,0) and (0,1) are not taken.
            var board = Lay((0, 0, R), (1, 0, R), (2, 0, B), (4, 0, R), (0, 1, B), (1, 1, R), (3, 1, R),
                (1, 2, R), (2, 2, R), (3, 2, R), (4, 2, R), (5, 2, R));
            // Ice on (3,1) keeps it, and (4,0) beyond it, out of the match.
            board[(3, 1)].SetAttrFlag((uint)BubbleAttrFlagType.Ice);
            board[(4, 2)].m_gridSpace.m_gridSpaceUI.m_isVisible = false;
            var found = new List<BubbleEntity>();
            // FindMatchBubble returns true and fills found starting from (2,2).
            Assert.True(s_finder.FindMatchBubble(board[(2, 2)], found));
            var cells = board.Where(b => found.Contains(b.Value)).Select(b => b.Key).OrderBy(k => k);
            // (4,0) touches the group only through the frozen (3,1), (5,2) only through the hidden (4,2)
            Assert.Equal(new[] { (0, 0), (1, 0), (1, 1), (1, 2), (2, 2), (3, 2) }, cells);
            // Depth counts steps from the start: 0 for (2,2) itself, 1 for its direct neighbour
            // (1,2).
            Assert.Equal(0, board[(2, 2)].m_matchDepth);
            Assert.Equal(1, board[(1, 2)].m_matchDepth);
        }

        [Fact]
        public void BubblesNotJoinedToTheRoofRowAreHandedOnToFall()
        {
            var none = BubbleColor.Color.None;
            // Colourless cells lay ghosts; roof row 0 holds (0,0) and (9,0), and the test expects
            // (0,1), (1,2) and (1,3) to stay joined through (0,0) while (6,2), (5,3) and (6,4)
            // touch only each other.
            var board = Lay((0, 0, none), (0, 1, none), (1, 2, none), (1, 3, none), (6, 2, none), (5, 3, none), (6, 4, none), (9, 0, none));
            Assert.True(s_finder.UpdateHangBubble());
            // m_hangIsProcessed marks the bubbles handed on to fall.
            var fell = board.Where(b => b.Value.m_hangIsProcessed).Select(b => b.Key).OrderBy(k => k);
            Assert.Equal(new[] { (5, 3), (6, 2), (6, 4) }, fell);
        }
    }
}

