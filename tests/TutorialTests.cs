/*
 * Plays the opening cut scene, the first-level task hint and finger, the booster tutorial popups
 * and the play background. Each test checks what the shows print and what is saved to
 * PlayerPrefs.json. Several tests play twice on one GameRun; the second play starts from the prefs
 * the first play saved, which is how the once-only rules are checked.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        // From the menu to the level's start; the first game of a profile opens with the task hint.
        static string[] ToLevel(int level) =>
            new[] { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_" + level, "wait 1", "tap StartGamePopup/CloseButton", "wait 4" };

        /// <summary>
        /// Same split as in the other test classes: one string per show, index 0 first.
        /// </summary>
        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        static string Prefs(GameRun run) => File.ReadAllText(run.DataFile("PlayerPrefs.json"));

        [Fact]
        public void TheCutScenePlaysItsTwoDialogsAndATapSkipsAStep()
        {
            using var run = new GameRun();
            // Shows are taken mid-typing at 4.5 s, right after a tap, 3 s later, after a second
            // tap and 4 s, and 1 s after the last tap.
            string[] shows = Shows(run.Play("wait 4.5", "show", "tap CutScene/Panel", "show", "wait 3", "show",
                "tap CutScene/Panel", "wait 4", "show", "tap CutScene/Panel", "wait 1", "show"));
            const string line1 = "Help! The bubble dragon has locked the little animals up in bubbles!";
            // the fairy is in and her line half typed; the tap types it out at once, the cat is yet to fade in
            Assert.Contains("CutScene/Dialog1/Fairy: [Fairy]", shows[0]);
            Assert.Contains("CutScene/Dialog1/Line1: \"Help!", shows[0]);
            // Only the start of the line has been typed by then.
            Assert.DoesNotContain(line1, shows[0]);
            Assert.Contains("Line1: \"" + line1 + "\"", shows[1]);
            Assert.DoesNotContain("Dialog1/Cat", shows[1]);
            // the first dialog waits for a tap, then the second plays and waits
            Assert.Contains("Dialog1/Line2: \"Don't worry, I will shoot them free!\"", shows[2]);
            Assert.DoesNotContain("Dialog1", shows[3]);
            Assert.Contains("Dialog2/Line1: \"Three bubbles of one colour pop together.\"", shows[3]);
            Assert.Contains("Dialog2/Line2: \"And whatever hangs under them falls. Let's go!\"", shows[3]);
            // the last tap ends it: it fades out and removes itself, the menu stays
            Assert.DoesNotContain("CutScene", shows[4]);
            Assert.Contains("MenuCanvas/Content/PlayButton", shows[4]);
        }

        [Fact]
        public void SkipEndsTheCutScene()
        {
            using var run = new GameRun();
            // Shows at 0.1, 0.6 and 5.6 s after Skip: the panel is still there at first, then gone
            // and stays gone.
            string[] shows = Shows(run.Play("wait 3.5", "tap CutScene/SkipButton", "wait 0.1", "show", "wait 0.5", "show", "wait 5", "show"));
            Assert.Contains("CutScene/Panel", shows[0]);
            Assert.DoesNotContain("CutScene", shows[1]);
            Assert.DoesNotContain("CutScene", shows[2]);
        }

        [Fact]
        public void TheFirstUseOfABoosterInPlayShowsItsPopupOnce()
        {
            using var run = new GameRun();
            run.Unlock(6);
            // The popup comes on the first use in play, after the bomb is bought.
            string[] shows = Shows(run.Play(ToLevel(6).Concat(new[] { "tap TaskHintBackground", "wait 3",
                "tap BombBooster", "wait 1", "tap BuyButton", "wait 1", "show", "tap Toturial6/TouchPanel", "wait 1", "show" }).ToArray()));
            Assert.Contains("Toturial6/Text: \"Bomb Bubble:", shows[0]);
            Assert.DoesNotContain("Toturial6", shows[1]);
            // The saved flag is what keeps the popup from showing again.
            Assert.Contains("\"Player_ToturialShown_Toturial6\": 1", Prefs(run));
        }

        [Fact]
        public void AFreshProfileGetsTheTaskHintAndTheFingerOnLevelOneOnceOnly()
        {
            using var run = new GameRun();
            string[] shows = Shows(run.Play(ToLevel(1).Concat(new[] { "show", "tap TaskHintBackground", "wait 3", "show",
                "press Turret 360 700", "wait 0.5", "show", "release Turret 360 700" }).ToArray()));
            Assert.Contains("TaskHintPopup/TaskHintBackground", shows[0]);
            // The finger waits until the hint has been tapped away.
            Assert.DoesNotContain("FirstStart", shows[0]);
            Assert.Contains("TutorialRoot/FirstStart(Clone)/Finger: [Finger] (playing)", shows[1]);
            // the first touch takes it away
            Assert.DoesNotContain("FirstStart", shows[2]);
            Assert.Contains("\"Tutorial_1\": 1", Prefs(run));
            Assert.Contains("\"Player_TaskShown\": 1", Prefs(run));

            // Same run, so the saved flags suppress the hint and the finger; [^1] takes the last
            // show of this play.
            string again = Shows(run.Play(ToLevel(1).Concat(new[] { "wait 3", "show" }).ToArray()))[^1];
            Assert.DoesNotContain("TaskHint", again);
            Assert.DoesNotContain("FirstStart", again);
            Assert.Contains("Shooter/FirstSlot/Bubble(Clone)", again);
        }

        [Fact]
        public void ALevelThatUnlocksABoosterOpensWithItsTutorialPopupOnce()
        {
            using var run = new GameRun();
            run.Unlock(2);
            string[] shows = Shows(run.Play(ToLevel(2).Concat(new[] { "tap TaskHintBackground", "wait 2", "show", "tap TouchPanel", "wait 2", "show",
                "tap BombBooster", "wait 1", "tap BuyButton", "wait 1", "show", "press Turret 360 700", "drag Turret 393 1034", "release Turret 393 1034", "wait 3", "show" }).ToArray()));
            // level 2 unlocks the bomb: its popup holds the start until it is tapped away
            Assert.Contains("Toturial6/Text: \"Bomb Bubble: it blows up the bubbles around where it lands.\"", shows[0]);
            // No shot is loaded while the popup is up.
            Assert.DoesNotContain("Shooter/FirstSlot/Bubble", shows[0]);
            Assert.DoesNotContain("Toturial6", shows[1]);
            Assert.Contains("Shooter/FirstSlot/Bubble(Clone)", shows[1]);
            Assert.Contains("\"Player_ToturialShown_Toturial6\": 1", Prefs(run));
            // the bomb is bought and shot at once: no pointer holds it
            Assert.Contains("Shooter/FirstSlot/Bubble(Clone)/Sprite: [Bomb]", shows[2]);
            // With none left, the count reads "+", in line with the saved inventory of 0.
            Assert.Contains("BombBooster/CountBg/Count: \"+\"", shows[3]);
            Assert.Contains("\"Inventory_BombBubble\": 0", Prefs(run));

            // A second play on the same run: the saved flag stops the popup.
            string again = Shows(run.Play(ToLevel(2).Concat(new[] { "show" }).ToArray()))[^1];
            Assert.DoesNotContain("Toturial", again);
            Assert.Contains("Shooter/FirstSlot/Bubble(Clone)", again);
        }

        [Fact]
        public void ThePlayBackgroundIsDayOrNightDimsAtTheStartAndBurnsInSuperMode()
        {
            using var run = new GameRun();
            // three matching shots in a row: the third is a combo of three, super mode
            var shots = new[] { "393 1034", "262 1034", "458 1034" }.SelectMany(a => new[] { "press Turret 360 700", "drag Turret " + a, "release Turret " + a, "wait 3" });
            // Shows are taken 0.5 s after the hint, 3 s later, and after the three shots.
            string[] shows = Shows(run.Play(ToLevel(1).Concat(new[] { "tap TaskHintBackground", "wait 0.5", "show", "wait 3", "show" }).Concat(shots).Append("show").ToArray()));
            Assert.Contains("GamePlayScene/Background: [Day]", shows[0]);
            // The dimmer is present at 0.5 s and gone by the second show.
            Assert.Contains("GameEnv/Objects/Dim(Clone): [Dim]", shows[0]);
            Assert.DoesNotContain("Dim(Clone)", shows[1]);
            Assert.DoesNotContain("Background/Fire", shows[1]);
            Assert.Contains("GamePlayScene/Background/Fire: [Fire]", shows[2]);

            using var night = new GameRun();
            night.Unlock(7);
            // Level 7 plays on the night background.
            Assert.Contains("GamePlayScene/Background: [Night]", night.Play(ToLevel(7).Concat(new[] { "tap TaskHintBackground", "wait 1", "show" }).ToArray()));
        }
    }
}
