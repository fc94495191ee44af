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
    /// <summary>Sound, the loading screen, the ad requests and the analytics events, as a run logs and shows them.</summary>
    public class SoundAdsAnalyticsTests
    {
        // From the menu into level 1, its task hint tapped away.
        static readonly string[] ToLevel1 = { "wait 3", "tap PlayButton", "wait 3", "tap MapLevel_1", "wait 1", "tap StartGamePopup/CloseButton", "wait 4", "tap TaskHintBackground", "wait 3" };

        static string[] Shot(int x, int y) => new[] { "press Turret 360 700", $"drag Turret {x} {y}", $"release Turret {x} {y}", "wait 3" };

        static string[] Shows(string output) => output.Split("\nscene ").Skip(1).ToArray();

        static int Count(string log, string line) => Regex.Matches(log, Regex.Escape(line) + "\r?\n").Count;

        [Fact]
        public void TheLogoShowsAtBootAndTheLoadingOverlayComesAndGoesBetweenScenes()
        {
            using var run = new GameRun();
            string[] shows = Shows(run.Play("wait 0.5", "show", "wait 2.5", "show", "tap PlayButton", "wait 0.1", "show", "wait 3", "show"));
            Assert.Contains("UIRoot/Logo: [MainLogo]", shows[0]);
            Assert.StartsWith("MainMenuScene", shows[1]);
            Assert.DoesNotContain("Logo:", shows[1]);
            Assert.DoesNotContain("LoadingUI", shows[1]);
            Assert.Contains("UIRoot/LoadingUI(Clone)/Spinner: [LoadingSpinner]", shows[2]);
            Assert.StartsWith("LevelScene", shows[3]);
            Assert.DoesNotContain("LoadingUI", shows[3]);
        }

        [Fact]
        public void EscapeOnTheMenuKeepsTheMenuAndOnTheLevelSelectGoesBackToIt()
        {
            using var run = new GameRun();
            string output = run.Play("wait 3", "key Escape", "wait 1", "show", "tap PlayButton", "wait 3", "key Escape", "wait 3", "show");
            // the platform has no exit dialog: the menu stays
            Assert.Contains("MenuCanvas/Content/PlayButton", Shows(output)[0]);
            Assert.StartsWith("MainMenuScene", Shows(output)[^1]);
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void TheMenuEntryIsMarkedAsSentOnTheFirstMenu()
        {
            using var run = new GameRun();
            run.Play("wait 3", "tap PlayButton", "wait 3", "tap BackButton", "wait 3");
            Assert.Contains("\"entry_menu_scene\": 1", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void TheMenuMusicAndTheButtonSoundHonourTheirMuteSettings()
        {
            using var run = new GameRun();
            string[] menu = { "wait 3", "tap PlayButton", "wait 1" };
            string plain = run.Play(menu);
            Assert.Equal(1, Count(plain, "[log] fabric: Music SetSwitch Music_Level"));
            Assert.Equal(1, Count(plain, "[log] fabric: Music PlaySound"));
            Assert.Equal(1, Count(plain, "[log] fabric: Sfx_Generic_Button_1 PlaySound"));

            File.WriteAllText(run.DataFile("PlayerPrefs.json"), "{\"Music_Mute\": 1}");
            string musicMuted = run.Play(menu);
            Assert.Equal(1, Count(musicMuted, "[log] fabric: Music PlaySound (muted)"));
            Assert.Equal(1, Count(musicMuted, "[log] fabric: Sfx_Generic_Button_1 PlaySound"));

            File.WriteAllText(run.DataFile("PlayerPrefs.json"), "{\"Sfx_Mute\": 1}");
            string sfxMuted = run.Play(menu);
            Assert.Equal(1, Count(sfxMuted, "[log] fabric: Music PlaySound"));
            Assert.Equal(1, Count(sfxMuted, "[log] fabric: Sfx_Generic_Button_1 PlaySound (muted)"));
        }

        [Fact]
        public void EnteringALevelIsReportedPlaysItsMusicAndPauseAsksForAnInterstitial()
        {
            using var run = new GameRun();
            string output = run.Play(ToLevel1.Append("key Escape").Append("wait 1").ToArray());
            int entry = output.IndexOf("[log] platform: com.soldevo.main.lib.GameDataAnalytics.EntryLevel(level-1)\n");
            int music = output.IndexOf("[log] fabric: Music SetSwitch Music_GamePlay\n");
            int pause = output.IndexOf("[log] ADS:ShowGameAd:===========>order=0 pageType=PAUSE\n");
            Assert.True(entry > 0 && music > entry && pause > music, $"entry {entry}, music {music}, pause {pause}");
        }

        [Fact]
        public void WinningSendsTheFirstPassEventOnceAndAsksForTheWinInterstitial()
        {
            using var run = new GameRun();
            var aims = new[] { (393, 1034), (262, 1034), (458, 1034), (589, 1034), (131, 1034), (687, 1204), (655, 1147) };
            string output = run.Play(ToLevel1.Concat(aims.SelectMany(a => Shot(a.Item1, a.Item2))).Append("wait 8").ToArray());
            Assert.Contains("[log] ADS:ShowGameAd:===========>order=0 pageType=SUCCESS\n", output);
            Assert.DoesNotContain("FailLevel", output);
            Assert.Contains("\"pass_guid_level\": 1", File.ReadAllText(run.DataFile("PlayerPrefs.json")));
        }

        [Fact]
        public void LosingReportsTheFailureAndAsksForTheLoseInterstitial()
        {
            using var run = new GameRun();
            var shots = Enumerable.Range(0, 20).SelectMany(i => new[] { "press Turret 360 700", $"release Turret {100 + 520 * (i % 2)} 700", "wait 1.5" });
            string output = run.Play(ToLevel1.Concat(shots).Append("wait 3").ToArray());
            int fail = output.IndexOf("[log] platform: com.soldevo.main.lib.GameDataAnalytics.FailLevel(level-1)\n");
            int ad = output.IndexOf("[log] ADS:ShowGameAd:===========>order=0 pageType=FAIL\n");
            Assert.True(fail > 0 && ad > fail, $"fail {fail}, ad {ad}");
            Assert.DoesNotContain("pass_guid_level", output);
        }
    }

    /// <summary>Which ad the results and pause pages get, by what the platform has loaded (no scene).</summary>
    public class AdRuleTests
    {
        /// <summary>A platform with a native ad loaded or not, shown with the banner and with the interstitial or not.</summary>
        class Platform : IAD
        {
            public bool Loaded, WithBanner, WithInterstitial;
            public readonly List<string> Calls = new List<string>();
            public void ShowBanner() => Calls.Add("ShowBanner");
            public void HideBanner() => Calls.Add("HideBanner");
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
            var ads = new GameObject("Ads").AddComponent<AdvertisementManager>();
            Kit.Set(ads, "m_adInstance", platform);
            int changes = 0;
            ads.m_onBannerVisibleChanged += () => changes++;
            bool native = ads.NeedShowNativeAd(AdvertisementManager.NgsType.FAIL, requestInterstitial);
            Assert.Equal(1, changes);
            return (native, platform is Platform p ? string.Join(",", p.Calls) : "", ads.HasBanner());
        }

        [Fact]
        public void ANativeAdIsUsedWhenLoadedAndTheBannerGoesUnlessItMayShowWithIt()
        {
            Assert.Equal((true, "HideBanner", false), Ask(new Platform { Loaded = true }, false));
            Assert.Equal((true, "ShowBanner", true), Ask(new Platform { Loaded = true, WithBanner = true }, false));
            Assert.Equal((false, "ShowBanner", true), Ask(new Platform(), false));
            // asked with an interstitial: the banner goes, and the native ad only if it may show with one
            Assert.Equal((false, "HideBanner", false), Ask(new Platform { Loaded = true, WithBanner = true }, true));
            Assert.Equal((true, "HideBanner", false), Ask(new Platform { Loaded = true, WithInterstitial = true }, true));
            // this platform: the native panels, no banner
            Assert.Equal((true, "", false), Ask(new DummyAdImpl(), false));
        }
    }
}
