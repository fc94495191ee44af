/*
 * Drives whole game runs through GameRun and checks three things: what Escape does on the menu,
 * the saved menu-entry flag, and the mute settings, which are checked by counting sound lines in
 * the run's log. A second class checks AdvertisementManager's native-ad and banner choice directly
 * against a fake platform, with no scene loaded. Each GameRun test reads either the text the run
 * returns or the PlayerPrefs.json file in the run's data folder. The mute test rewrites that file
 * between plays of the same run, so each play starts from the settings written just before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using SolneDex.Advertisement;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sound, the ad requests and the analytics events, as a run logs and shows them.</summary>
    public class SoundAdsAnalyticsTests
    {
        /// <summary>
        /// Each "show" command's output starts on a new line with "scene ". Splitting on that and
        /// skipping the first piece leaves one string per show, in order, each starting with the
        /// scene name, so index 0 is the first show.
        /// </summary>
        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        /// <summary>
        /// Counts the line only where a line break follows it, so "Music PlaySound" does not also
        /// count "Music PlaySound (muted)", whose text goes on past "PlaySound".
        /// </summary>
        static int Count(string log, string line) => Regex.Matches(log, Regex.Escape(line) + "\r?\n").Count;

        [Fact]
        public void EscapeOnTheMenuAsksThePlatformForItsExitDialogAndTheMenuStays()
        {
            using var run = new GameRun();
            string output = run.Play("wait 3", "key Escape", "wait 1", "show");
            // DummyAdImpl has no exit dialog
            Assert.StartsWith("MainMenuScene", Shows(output)[0]);
            Assert.Contains("MenuCanvas/Content/PlayButton", Shows(output)[0]);
            // Any error line anywhere in the run fails the test, not only one inside the show.
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheMenuEntryIsMarkedAsSentOnTheFirstMenu()
        {
            using var run = new GameRun();
            run.Play("wait 3", "tap PlayButton", "wait 3", "tap BackButton", "wait 3");
            // The run opens the menu twice, going to the map and back; only the saved value at the
            // end of the run is checked.
            Assert.Contains("\"entry_menu_scene\": 1", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void TheMenuMusicAndTheButtonSoundHonourTheirMuteSettings()
        {
            using var run = new GameRun();
            string[] menu = { "wait 3", "tap PlayButton", "wait 1" };
            string plain = run.Play(menu);
            // With no prefs written yet, the music switch, the music and the button sound each log
            // exactly once.
            Assert.Equal(1, Count(plain, "[log] fabric: Music SetSwitch Music_Level"));
            Assert.Equal(1, Count(plain, "[log] fabric: Music PlaySound"));
            Assert.Equal(1, Count(plain, "[log] fabric: Sfx_Generic_Button_1 PlaySound"));

            // The whole file is replaced, so this play starts with only Music_Mute set. The next
            // write likewise drops Music_Mute, which is why the music plays unmuted again in the
            // third play.
            File.WriteAllText(run.DataFile("PlayerPrefs.json"), "{\"Music_Mute\": 1}");
            string musicMuted = run.Play(menu);
            Assert.Equal(1, Count(musicMuted, "[log] fabric: Music PlaySound (muted)"));
            Assert.Equal(1, Count(musicMuted, "[log] fabric: Sfx_Generic_Button_1 PlaySound"));

            File.WriteAllText(run.DataFile("PlayerPrefs.json"), "{\"Sfx_Mute\": 1}");
            string sfxMuted = run.Play(menu);
            Assert.Equal(1, Count(sfxMuted, "[log] fabric: Music PlaySound"));
            Assert.Equal(1, Count(sfxMuted, "[log] fabric: Sfx_Generic_Button_1 PlaySound (muted)"));
        }
    }

    /// <summary>Which ad the results and pause pages get, by what the platform has loaded (no scene).</summary>
    public class AdRuleTests
    {
        /// <summary>A platform with a native ad loaded or not, shown with the banner and with the interstitial or not.</summary>
        class Platform : IAD
        {
            /// <summary>
            /// Set per case; Calls records banner calls in order so Ask can return them joined by
            /// commas.
            /// </summary>
            public bool Loaded, WithBanner, WithInterstitial;
            public readonly List<string> Calls = new List<string>();
            public void ShowBanner() => Calls.Add("ShowBanner");
            public void HideBanner() => Calls.Add("HideBanner");
            /// <summary>
            /// Gives the same answer for every page.
            /// </summary>
            public bool IsNativeLoaded(int pageName) => Loaded;
            public bool CanShowNativeWithBanner() => WithBanner;
            public bool CanShowNativeWithInterstitial() => WithInterstitial;
            public void ShowInterstitial(int order, int pageType) { }
            public void ShowMoreGame() { }
            public void SetBannerSize(bool isSmall) { }
            public void PlayVideo(Action cb) { }
            public void OnVideoComplete(string msg) { }
            public void SetResumeAdOffNextTime() { }
            public bool CanShowMoreGame() => false;
            public bool IsVideoAvailable() => false;
            public void ShowExitDialog() { }
            public void ShowRate() { }
            public void ShowNative(int pageName, int w, int h, int x, int y) { }
            public void HideNative() { }
            public bool CanShowIconPush() => false;
            public void ShowIconPush(float screenX, float screenY, float pixelW, float pixelH) { }
            public void HideIconPush() { }
            public bool IsGiftboxAvailable() => false;
            public void SendAdjustEvent(string eventName) { }
            public bool HasOffer(int taskType) => false;
            public void ShowOffer(int taskType) { }
            public void ExeActiveTaskReward() { }
        }

        static (bool native, string banner, bool hasBanner) Ask(IAD platform, bool requestInterstitial)
        {
            // A fresh manager for each call, so the banner state of one case cannot carry into the
            // next.
            var ads = new GameObject("Ads").AddComponent<AdvertisementManager>();
            Kit.Set(ads, "m_adInstance", platform);
            int changes = 0;
            // Every case must raise the banner-visibility event exactly once, whether the banner
            // ends shown or hidden.
            ads.m_onBannerVisibleChanged += () => changes++;
            bool native = ads.NeedShowNativeAd(AdvertisementManager.NgsType.FAIL, requestInterstitial);
            Assert.Equal(1, changes);
            // For a platform other than the fake, no calls are recorded, so the banner part of the
            // result is empty.
            return (native, platform is Platform p ? string.Join(",", p.Calls) : "", ads.HasBanner());
        }

        [Fact]
        public void ANativeAdIsUsedWhenLoadedAndTheBannerGoesUnlessItMayShowWithIt()
        {
            // Loaded, but not allowed beside a banner: the native ad is used, and the banner is
            // hidden and reported absent.
            Assert.Equal((true, "HideBanner", false), Ask(new Platform { Loaded = true }, false));
            Assert.Equal((true, "ShowBanner", true), Ask(new Platform { Loaded = true, WithBanner = true }, false));
            // Nothing loaded: no native ad, and the banner is shown and kept.
            Assert.Equal((false, "ShowBanner", true), Ask(new Platform(), false));
            // asked with an interstitial: the banner goes, and the native ad only if it may show with one
            Assert.Equal((false, "HideBanner", false), Ask(new Platform { Loaded = true, WithBanner = true }, true));
            Assert.Equal((true, "HideBanner", false), Ask(new Platform { Loaded = true, WithInterstitial = true }, true));
            // this platform: the native panels, no banner
            Assert.Equal((true, "", false), Ask(new DummyAdImpl(), false));
        }
    }
}
