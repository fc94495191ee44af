// The play scene's end-of-level popups: win, lose (its native-ad and plain panels), paused (its two panels),
// the rate popup, the continue offers (free video or coins, rate to continue) and the start-game popup that
// Retry opens. Each registers with the UIManager by its name when the scene wakes, as the Unity scene's did.
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Widget;
using SolneDex.UI;
using SolneDex.UI.InOut;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildResultPopups(Transform canvas)
        {
            BuildWinPopup(canvas);
            BuildLosePopup(canvas);
            BuildPausedPopup(canvas);
            BuildRatePopup(canvas);
            BuildRateSupplementPopup(canvas);
            BuildFreeVideoPopup(canvas);
            BuildStartGamePopup(canvas);
        }

        /// <summary>"LEVEL n", score, best score, coins, three stars lit one by one, Next.</summary>
        static void BuildWinPopup(Transform parent)
        {
            var go = Popup("WinPopup", parent, UIPopupNameType.Win).gameObject;
            var popup = go.AddComponent<UIWinPopup>();
            Set(popup, "m_levelNameText", Text<TextMeshProUGUI>("Level", go.transform, "", 0, 360));
            var stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                var star = Image("Star" + (i + 1), go.transform, "UI/StarOff", -160 + 160 * i, 220, 120, 120);
                stars[i] = Image("On", star.transform, "UI/StarOn", 0, 0, 120, 120).gameObject;
            }
            Set(popup, "m_stars", stars);
            Set(popup, "m_scoreText", Text<TextMeshProUGUI>("Score", go.transform, "", 0, 100));
            Set(popup, "m_bestScoreText", Text<TextMeshProUGUI>("BestScore", go.transform, "", 0, 40));
            Image("CoinIcon", go.transform, "UI/Coin", -60, -30, 60, 60);
            Set(popup, "m_coinRewardText", Text<TextMeshProUGUI>("Coins", go.transform, "", 40, -30));
            Set(popup, "m_nativeAdsPanel", NativeAdPanel(go.transform, -200));
            Set(popup, "m_buttonNext", Button("NextButton", go.transform, "UI/Next", 0, -360));
        }

        /// <summary>The lose popup: the native-ad panel or the plain one, each with level, score, coins, Retry and Menu.</summary>
        static void BuildLosePopup(Transform parent)
        {
            var go = Popup("LosePopup", parent, UIPopupNameType.Lose).gameObject;
            var popup = go.AddComponent<UILosePopup>();
            var native = LosePanel<UILoseNativeAdsPanel>("NativePanel", go.transform);
            NativeAdPanel(native.transform, -120);
            Set(native, "m_uiCamera", UIManager.Instance.m_UICamera);
            var plain = LosePanel<UILoseNoneNativeAdsPanel>("PlainPanel", go.transform);
            Set(plain, "m_bestScoreText", Text<TextMeshProUGUI>("BestScore", plain.transform, "", 0, 120));
            Set(popup, "m_loseNativeAdsPanel", native);
            Set(popup, "m_loseNoneNativeAdsPanel", plain);
        }

        static T LosePanel<T>(string name, Transform parent) where T : Component
        {
            var panel = Ui(name, parent, 0, 0, 620, 860).gameObject.AddComponent<T>();
            Set(panel, "m_levelNameText", Text<TextMeshProUGUI>("Level", panel.transform, "", 0, 360));
            Set(panel, "m_scoreText", Text<TextMeshProUGUI>("Score", panel.transform, "", 0, 200));
            Image("CoinIcon", panel.transform, "UI/Coin", -60, 60, 60, 60);
            Set(panel, "m_coinRewardText", Text<TextMeshProUGUI>("Coins", panel.transform, "", 40, 60));
            Set(panel, "m_buttonRetry", Button("RetryButton", panel.transform, "UI/Retry", -140, -360));
            // Menu closes the popup: the lose logic then returns to the level select
            Set(panel, "m_buttonMenu", HideButton("MenuButton", panel.transform, "UI/Menu", 140, -360).GetComponent<Button>());
            return panel;
        }

        /// <summary>The paused popup: "LEVEL n", Quit and Retry on the native-ad panel or the plain one; Close plays on.</summary>
        static void BuildPausedPopup(Transform parent)
        {
            var go = Popup("PausedPopup", parent, UIPopupNameType.Paused).gameObject;
            var popup = go.AddComponent<UIPausedPopup>();
            var native = PausePanel<UIPauseNativeAdsPopup>("NativePanel", go.transform);
            NativeAdPanel(native.transform, -120);
            Set(native, "m_uiCamera", UIManager.Instance.m_UICamera);
            Set(popup, "m_pauseNativeAdsPanel", native);
            Set(popup, "m_pauseNoneNativeAdsPanel", PausePanel<UIPauseNoneNativeAdsPopup>("PlainPanel", go.transform));
            HideButton("CloseButton", go.transform, "UI/Close", 260, 380);
        }

        static T PausePanel<T>(string name, Transform parent) where T : Component
        {
            var panel = Ui(name, parent, 0, 0, 620, 860).gameObject.AddComponent<T>();
            Set(panel, "m_levelNameText", Text<TextMeshProUGUI>("Level", panel.transform, "", 0, 360));
            Set(panel, "m_UIButton", UiButton("QuitButton", panel.transform, "UI/Quit", -140, -360));
            Set(panel, "m_buttonRetry", UiButton("RetryButton", panel.transform, "UI/Retry", 140, -360));
            return panel;
        }

        /// <summary>The "having fun?" popup after a win: Rate, or Close.</summary>
        static void BuildRatePopup(Transform parent)
        {
            var go = Popup("RatePopup", parent, UIPopupNameType.HaveFun).gameObject;
            Text<TextMeshProUGUI>("Title", go.transform, "Having fun? Rate us!", 0, 200);
            Set(go.AddComponent<UIRatePopup>(), "m_buttonFree", Button("RateButton", go.transform, "UI/Rate", 0, -300));
            HideButton("CloseButton", go.transform, "UI/Close", 260, 380);
        }

        /// <summary>The continue offer for a rating: Rate gives 10 more shots, Close declines.</summary>
        static void BuildRateSupplementPopup(Transform parent)
        {
            var go = Popup("RateSupplementPopup", parent, UIPopupNameType.RateSupplement).gameObject;
            Text<TextMeshProUGUI>("Title", go.transform, "Rate us and get 10 more shots!", 0, 200);
            Set(go.AddComponent<UIRateSupplementPopup>(), "m_buttonFree", Button("RateButton", go.transform, "UI/Rate", 0, -300));
            HideButton("CloseButton", go.transform, "UI/Close", 260, 380);
        }

        /// <summary>The continue offer: a free video or coins for 10 more shots, gone after a 10 s countdown.</summary>
        static void BuildFreeVideoPopup(Transform parent)
        {
            var go = Popup("FreeVideoPopup", parent, UIPopupNameType.FreeVideoSupplement).gameObject;
            var popup = go.AddComponent<UIFreeVideoPopup>();
            Text<TextMeshProUGUI>("Title", go.transform, "10 more shots?", 0, 300);
            var bar = Ui("Countdown", go.transform, 0, 150, 400, 40).gameObject.AddComponent<UINormalProgressBar>();
            Set(bar, "_backgroundImage", Image("Background", bar.transform, "UI/CountdownBar", 0, 0, 400, 40));
            var fill = Image("Fill", bar.transform, "UI/CountdownFill", 0, 0, 400, 40);
            var mask = fill.gameObject.AddComponent<StarProgressBarMask>();
            Set(mask, "_maskImage", fill);
            Set(bar, "_mask", mask);
            popup.m_processBar = bar;
            Set(popup, "m_buttonFree", Button("FreeButton", go.transform, "UI/FreeVideo", 0, -150));
            var coin = Button("CoinButton", go.transform, "UI/CoinButton", 0, -300);
            Set(popup, "m_buttonCoin", coin);
            Set(popup, "m_coinText", Text<TextMeshProUGUI>("Price", coin.transform, "", 20, 0));
        }

        /// <summary>Where a native ad is laid out (AdLayoutHelper measures the AdContainer).</summary>
        static GameObject NativeAdPanel(Transform parent, float y)
        {
            var panel = Ui("NativeAdPanel", parent, 0, y, 560, 300).gameObject;
            Ui("AdContainer", panel.transform, 0, 0, 560, 300).gameObject.AddComponent<AdContainer>();
            return panel;
        }

        /// <summary>A UIButton: its click (after the click animation) raises m_onClickEvent.</summary>
        static UIButton UiButton(string name, Transform parent, string sprite, float x, float y)
        {
            var button = Button(name, parent, sprite, x, y);
            button.gameObject.AddComponent<CanvasGroup>();
            return button.gameObject.AddComponent<UIButton>();
        }

        /// <summary>A UIButton that hides the popup it sits in.</summary>
        static UIButton HideButton(string name, Transform parent, string sprite, float x, float y)
        {
            var button = UiButton(name, parent, sprite, x, y);
            button.m_hideUIPopup = true;
            return button;
        }
    }
}
