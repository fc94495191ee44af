/*
 * Drives the level-select screen through scripted runs and checks the text snapshots each run
 * prints. Every test feeds GameRun.Play a command list, usually led by ToLevels to get from the
 * menu to the level scene. Shows cuts the output into snapshots, and Item and At read single
 * objects out of them. Some tests seed the run's data folder first through AfterWinningLevel1, and
 * several read the saved prefs and level status files after the run. Runs given Grid are checked
 * against the paged grid layout rather than the map.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class LevelSelectTests
    {
        /// <summary>
        /// Waits for the menu, taps Play and waits for the level scene; each test appends its own
        /// commands.
        /// </summary>
        static readonly string[] ToLevels = { "wait 3", "tap PlayButton", "wait 3" };
        /// <summary>
        /// Passed to Play ahead of the commands; runs given it are checked against LevelPage_ and
        /// Pagination objects instead of the scrolling map.
        /// </summary>
        static readonly string[] Grid = { "--level-select", "grid" };

        /// <summary>
        /// Each snapshot begins after "\nscene ", so Skip(1) drops the log text before the first
        /// one and element 0 is the first show.
        /// </summary>
        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>What the show lists for the object whose path ends so: "[sprite] @ (x, y)" or "\"text\" @ (x, y)"; null if absent.</summary>
        static string Item(string show, string path)
        {
            // The trailing ": " keeps a parent path from matching its children's lines, such as
            // MapLevel_1/MapLevelIcon(Clone) against its /Number line, and the leading "/" makes
            // the path start at a name boundary; the first matching line wins.
            string line = show.Split('\n').FirstOrDefault(l => l.Contains("/" + path + ": "));
            // Returns everything after the first ": " on the line, or null when no line matched.
            return line?.Substring(line.IndexOf(": ") + 2);
        }

        /// <summary>
        /// Keeps the position part after " @ "; a missing item gives null, and an item text without
        /// " @ " makes the [1] index throw.
        /// </summary>
        static string At(string show, string path) => Item(show, path)?.Split(" @ ")[1];

        /// <summary>
        /// Seeds the data folder as if level 1 had just been won with the given stars: the prefs
        /// carry PlayWinLevelName and LS_1.bin marks level 1 unlocked. The caller disposes the
        /// returned run.
        /// </summary>
        static GameRun AfterWinningLevel1(int stars)
        {
            var run = new GameRun();
            // File.WriteAllText creates no folders, so LevelStatus must exist before LS_1.bin is
            // written; CreateDirectory also makes the data folder above it.
            Directory.CreateDirectory(run.DataFile("LevelStatus"));
            File.WriteAllText(run.DataFile("PlayerPrefs.json"), "{\"PlayWinLevelName\": 1}");
            File.WriteAllText(run.DataFile("LevelStatus/LS_1.bin"), "{\"m_levelName\": 1, \"m_isUnlocked\": true, \"m_highestStars\": " + stars + "}");
            return run;
        }

        [Fact]
        public void TheMapShowsLockedAndUnlockedLevelsAndOnlyAnUnlockedOneOpensTheStartPopup()
        {
            using var run = new GameRun();
            // Three snapshots: the map at rest, after tapping locked level 2, and after tapping
            // unlocked level 1.
            string[] shows = Shows(run.Play(ToLevels.Concat(new[] { "show", "tap MapLevel_2", "wait 1", "show", "tap MapLevel_1", "wait 1", "show" }).ToArray()));
            Assert.StartsWith("LevelScene", shows[0]);
            Assert.StartsWith("[LevelUnlocked]", Item(shows[0], "MapLevel_1/MapLevelIcon(Clone)"));
            Assert.StartsWith("\"1\"", Item(shows[0], "MapLevel_1/MapLevelIcon(Clone)/Number"));
            Assert.StartsWith("[LevelLocked]", Item(shows[0], "MapLevel_2/MapLevelIcon(Clone)"));
            Assert.Null(Item(shows[0], "MapLevel_2/MapLevelIcon(Clone)/Number"));
            // The character stands on the level 1 icon: both positions print the same.
            Assert.Equal(At(shows[0], "MapLevel_1/MapLevelIcon(Clone)"), At(shows[0], "MapCharacter/Character"));
            Assert.DoesNotContain("StartGamePopup", shows[1]);
            Assert.StartsWith("\"Level 1\"", Item(shows[2], "StartGamePopup/LevelName"));
        }

        [Fact]
        public void AfterAWinTheMapUnlocksTheNextLevelShowsTheStarsAndWalksTheCharacterThere()
        {
            using var run = AfterWinningLevel1(3);
            // The extra two-second wait gives the character time to move to the newly unlocked
            // level before the snapshot.
            string[] shows = Shows(run.Play(ToLevels.Concat(new[] { "wait 2", "show" }).ToArray()));
            Assert.StartsWith("[LevelUnlocked]", Item(shows[0], "MapLevel_2/MapLevelIcon(Clone)"));
            Assert.Equal(At(shows[0], "MapLevel_2/MapLevelIcon(Clone)"), At(shows[0], "MapCharacter/Character"));
            Assert.All(new[] { "StarLeft", "StarMiddle", "StarRight" }, s => Assert.StartsWith("[Star]", Item(shows[0], "MapLevel_1/MapLevelIcon(Clone)/Stars/" + s)));
            Assert.Null(Item(shows[0], "MapLevel_2/MapLevelIcon(Clone)/Stars/StarMiddle"));
            // Unlocking level 2 writes its own status file, and the win marker is gone from the
            // prefs afterwards.
            Assert.Contains("\"m_isUnlocked\": true", File.ReadAllText(run.DataFile("LevelStatus/LS_2.bin")));
            Assert.DoesNotContain("PlayWinLevelName", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void TheMapScrollsWithInertiaSpringsBackAndShowsEpisodesAndTheCloudInView()
        {
            using var run = new GameRun();
            // Pressed at y 1200, then dragged to 200 and to -3000, the map is pulled far past its
            // end; snapshots follow at rest, right after release, 0.2 s later, 4 s later and 1 s
            // after that.
            string[] shows = Shows(run.Play(ToLevels.Concat(new[] { "show",
                "press MapScroller 360 1200", "drag MapScroller 360 200", "drag MapScroller 360 -3000", "release MapScroller 360 -3000",
                "show", "wait 0.2", "show", "wait 4", "show", "wait 1", "show" }).ToArray()));
            Assert.NotNull(Item(shows[0], "Episode_1/Ground"));
            Assert.Null(Item(shows[0], "Episode_2/Ground"));
            Assert.Null(Item(shows[0], "TBCCloud/Cloud"));
            // pulled past the top, the map goes on and then springs back to rest at its top edge
            Assert.NotEqual(At(shows[1], "Episode_3/Ground"), At(shows[2], "Episode_3/Ground"));
            Assert.NotEqual(At(shows[2], "Episode_3/Ground"), At(shows[3], "Episode_3/Ground"));
            // Equal cloud positions one second apart show the map has stopped.
            Assert.Equal(At(shows[3], "TBCCloud/Cloud"), At(shows[4], "TBCCloud/Cloud"));
            // At rest the first episode is out of view and the level 15 icon is in it.
            Assert.Null(Item(shows[4], "Episode_1/Ground"));
            Assert.NotNull(Item(shows[4], "MapLevel_15/MapLevelIcon(Clone)"));
        }

        [Fact]
        public void TheGridPagesSwipeWithThePaginationAndOnlyAnUnlockedLevelTakesATap()
        {
            using var run = new GameRun();
            // Pressing at x 600 and releasing at x 200 swipes left to the second page; snapshots
            // follow at rest, after the swipe, after tapping locked Slot2 and after tapping
            // unlocked Slot1.
            string[] shows = Shows(run.Play(Grid, ToLevels.Concat(new[] { "wait 1", "show",
                "press PageScroll 600 640", "drag PageScroll 200 640", "release PageScroll 200 640", "wait 1", "show",
                "tap LevelPage_1/Slot2", "wait 1", "show", "tap LevelPage_1/Slot1", "wait 1", "show" }).ToArray()));
            Assert.StartsWith("\"1\"", Item(shows[0], "LevelPage_1/Slot1/Root/Unlocked/Number"));
            Assert.StartsWith("[StarOff]", Item(shows[0], "LevelPage_1/Slot1/Root/Unlocked/Stars/Star1"));
            Assert.StartsWith("[LevelLocked]", Item(shows[0], "LevelPage_1/Slot2/Root/Locked"));
            Assert.Null(Item(shows[0], "LevelPage_2/Slot3/Root/Locked"));
            Assert.NotNull(Item(shows[0], "Pagination/Dot/On"));
            // Page 2's first slot lands where page 1's first slot was, so the swipe moved exactly
            // one page.
            Assert.Equal(At(shows[0], "LevelPage_1/Slot1/Root/Unlocked"), At(shows[1], "LevelPage_2/Slot1/Root/Locked"));
            Assert.Null(Item(shows[1], "Pagination/Dot/On"));
            // The On mark moves from the first dot to the cloned second dot.
            Assert.NotNull(Item(shows[1], "Pagination/Dot(Clone)/On"));
            Assert.DoesNotContain("StartGamePopup", shows[2]);
            Assert.StartsWith("\"Level 1\"", Item(shows[3], "StartGamePopup/LevelName"));
        }

        [Fact]
        public void BoostersAreBoughtWithCoinsAndASecondTapOrCloseGivesThemBack()
        {
            using var run = new GameRun();
            // Snapshots: the start popup, after buying Booster1, after trying Booster2 with no
            // coins and tapping Booster1 again, after buying Booster2, and after opening the gift
            // box and closing the popup.
            string output = run.Play(ToLevels.Concat(new[] { "tap MapLevel_1", "wait 1", "show",
                "tap Booster1/Get", "show", "tap Booster2/Get", "tap Booster1/Get", "show",
                "tap Booster2/Get", "show", "tap GetItButton", "wait 3", "tap CloseButton", "wait 1", "show" }).ToArray());
            string[] shows = Shows(output);
            Assert.StartsWith("\"100\"", Item(shows[0], "Booster1/Price"));
            Assert.StartsWith("[Award10]", Item(shows[0], "Booster1/Icon"));
            Assert.StartsWith("\"80\"", Item(shows[0], "Booster2/Price"));
            // Buying the 100-coin Booster1 leaves 0, and the refund in the next snapshot restores
            // 100, so the run starts with 100 coins.
            Assert.StartsWith("\"0\"", Item(shows[1], "TopBar/CoinText"));
            Assert.NotNull(Item(shows[1], "Booster1/Selected"));
            // With 0 coins the 80-coin Booster2 cannot be tapped, and the run logs the refusal
            // instead of buying.
            Assert.Contains("tap: Get is not interactable", output);
            Assert.StartsWith("\"100\"", Item(shows[2], "TopBar/CoinText"));
            Assert.Null(Item(shows[2], "Booster1/Selected"));
            // 100 less the 80 of Booster2 alone leaves 20.
            Assert.StartsWith("\"20\"", Item(shows[3], "TopBar/CoinText"));
            // once the gift box is open, Close gives back what was bought (the free booster cost nothing)
            Assert.StartsWith("\"100\"", Item(shows[4], "TopBar/CoinText"));
            Assert.DoesNotContain("StartGamePopup", shows[4]);
            // The refunded coins are saved as well as shown.
            Assert.Contains("\"Inventory_Coin\": 100", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void PlayKeepsTheBoughtBoosterAndStartsLoadingTheGame()
        {
            using var run = new GameRun();
            // Booster3 is bought and CloseButton tapped without opening the gift box, and the run
            // then loads the game scene.
            string output = run.Play(Grid, ToLevels.Concat(new[] { "wait 1", "tap LevelPage_1/Slot1", "wait 1",
                "tap Booster3/Get", "tap CloseButton", "wait 2", "show" }).ToArray());
            Assert.Contains("LoadLevel with Single GamePlayScene", output);
            Assert.StartsWith("GamePlayScene", Shows(output)[0]);
            // The 100 starting coins less Booster3 leave 40, so Booster3 costs 60 here.
            Assert.Contains("\"Inventory_Coin\": 40", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void TheGiftboxGivesABoosterFreeForTheGameAndTheExplainPanelSwapsWithIt()
        {
            using var run = new GameRun();
            // Snapshots: the start popup, the explain panel open, after closing it, after Get It,
            // and in play after the task hint.
            string output = run.Play(ToLevels.Concat(new[] { "tap MapLevel_1", "wait 2", "show",
                "tap ExplainButton", "show", "tap ExplainCloseButton", "show", "tap GetItButton", "wait 3", "show",
                "tap PlayButton", "wait 4", "tap TaskHintBackground", "wait 3", "show" }).ToArray());
            string[] shows = Shows(output);
            // Before Get It the popup offers the gift box and Get It, not Play.
            Assert.NotNull(Item(shows[0], "GiftboxPanel/Giftbox"));
            Assert.NotNull(Item(shows[0], "GetItButton"));
            Assert.Null(Item(shows[0], "StartGamePopup/PlayButton"));
            Assert.StartsWith("\"+10 Bubbles\"", Item(shows[1], "Explain1/Title"));
            Assert.StartsWith("\"A longer aiming line for the whole game.\"", Item(shows[1], "Explain3/Desc"));
            // The explain panel takes the gift box's place while it is open.
            Assert.Null(Item(shows[1], "GiftboxPanel/Giftbox"));
            Assert.Null(Item(shows[2], "Explain1/Title"));
            Assert.NotNull(Item(shows[2], "GiftboxPanel/Giftbox"));
            // the box gives a booster not bought (the seeded draw: the +8 shots of Booster2): its slot shows it taken,
            // and Play comes in place of Get It
            Assert.StartsWith("[Award8]", Item(shows[3], "AwardProp/Prop1/Icon"));
            Assert.StartsWith("[Award8]", Item(shows[3], "Booster2/Icon"));
            Assert.NotNull(Item(shows[3], "Booster2/Selected"));
            Assert.NotNull(Item(shows[3], "StartGamePopup/PlayButton"));
            Assert.Null(Item(shows[3], "GetItButton"));
            // The free booster costs nothing: the count stays at the starting 100.
            Assert.StartsWith("\"100\"", Item(shows[3], "TopBar/CoinText"));
            Assert.Contains("GameDataAnalytics.OnUserEvent(event_start_game_open_giftbox)", output);
            Assert.Contains("ADS:ShowGameAd:===========>order=-1 pageType=GIFT", output);
            // in play the free shots flew into the shooter (level 1 has 20)
            Assert.True(int.Parse(Item(shows[4], "ShotCounter/ShotsLeft").Split('"')[1]) > 20, shows[4]);
        }

        [Fact]
        public void TheGridShowsTheBoosterTheReachedLevelUnlocks()
        {
            // One star on level 1, so Star1 is on and Star2 off in the grid slot.
            using var run = AfterWinningLevel1(1);
            // The first snapshot has the unlock popup over the grid; ContinueButton closes it.
            string[] shows = Shows(run.Play(Grid, ToLevels.Concat(new[] { "wait 1", "show", "tap ContinueButton", "wait 1", "show" }).ToArray()));
            Assert.StartsWith("\"Bomb Bubble unlocked!\"", Item(shows[0], "UnlockItemPopup/Title"));
            Assert.StartsWith("[BombBubble]", Item(shows[0], "UnlockItemPopup/ItemIcon"));
            Assert.StartsWith("\"2\"", Item(shows[0], "LevelPage_1/Slot2/Root/Unlocked/Number"));
            Assert.StartsWith("[StarOn]", Item(shows[0], "LevelPage_1/Slot1/Root/Unlocked/Stars/Star1"));
            Assert.StartsWith("[StarOff]", Item(shows[0], "LevelPage_1/Slot1/Root/Unlocked/Stars/Star2"));
            Assert.DoesNotContain("UnlockItemPopup", shows[1]);
            // The unlock is stored in the prefs under the item's key.
            Assert.Contains("\"Player_ItemUnlocked_BombBubble\": 1", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void BackGoesToTheOpenPopupThenClosesTheSliderThenLeavesForTheMenu()
        {
            using var run = new GameRun();
            // Escape with the start popup open; then Get It, Close and the slider tab; then Escape
            // twice, with a snapshot after each Escape.
            string[] shows = Shows(run.Play(ToLevels.Concat(new[] { "tap MapLevel_1", "wait 1", "key Escape", "wait 1", "show",
                "tap GetItButton", "wait 3", "tap CloseButton", "wait 1", "tap SliderTab", "wait 1", "show", "key Escape", "wait 1", "show",
                "key Escape", "wait 2", "show" }).ToArray()));
            Assert.StartsWith("LevelScene", shows[0]);
            // The first Escape leaves the level scene and the start popup in place.
            Assert.NotNull(Item(shows[0], "StartGamePopup/LevelName"));
            Assert.NotNull(Item(shows[1], "SideSlider/Overlay"));
            Assert.StartsWith("LevelScene", shows[2]);
            Assert.Null(Item(shows[2], "SideSlider/Overlay"));
            // With nothing left open, Escape leaves for the main menu.
            Assert.StartsWith("MainMenuScene", shows[3]);
        }
    }
}
