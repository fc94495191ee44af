// The play scene's boosters: the bottom booster bar (UIBoosterBar) and the side bar of owned boosters
// (UIBoosterBar3 through BoosterBarManager), the buy-booster and more-shots popups, the controllers of the
// bubbles boosters load (bomb, fire, rainbow, lava), the handlers of the bomb, the award bubble and lava, and the
// award effects that bring extra shots (pre-game +8/+10, an award bubble popped in play).
using SolneDex;
using SolneDex.Advertisement;
using SolneDex.Bubble;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.BubbleCtrl;
using SolneDex.Bubble.Play.Handler;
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
        /// <summary>The boosters of the bars, in the order they unlock; the side bar's names are "Side" + the short name.</summary>
        static readonly (GameItem.Type type, string name)[] s_boosters =
        {
            (GameItem.Type.BombBubble, "Bomb"), (GameItem.Type.FireBubble, "Fire"), (GameItem.Type.RainbowBuble, "Rainbow"),
            (GameItem.Type.Shield, "Shield"), (GameItem.Type.LavaBubble, "Lava"),
        };

        static void BuildBoosters(GameObject root, Canvas canvas)
        {
            BuildAward10Prefab(root.transform.Find("PoolablePrefabDB").GetComponent<PoolablePrefabDB>());

            BuildBoosterBar(canvas.transform.Find("BottomInventory"));
            var side = BuildSideBoosterBar(canvas.transform);
            Go("BoosterBarManager", root).AddComponent<BoosterBarManager>().m_rightBoosterBar = side;
            BuildBuyBoosterPopup(canvas.transform);
        }

        /// <summary>The pre-game Award10 booster's effect: its extra shots fly to the shooter (AwardEffect, as award bubbles).</summary>
        static void BuildAward10Prefab(PoolablePrefabDB db)
        {
            var list = (EntityBase[])Get(db, "_poolableList");
            list[(int)PrefabName.VisualEffect_Award10] = Entity<Award10BubbleVisualEffect>("Award10", PrefabName.VisualEffect_Award10, go =>
            {
                var effect = go.GetComponent<Award10BubbleVisualEffect>();
                Set(effect, "_speed", 8f);
                Set(effect, "_speedVariant", 1f);
                effect.m_spawnRadius = 1f;
                Set(effect, "_spriteRender_10", SpriteChild("Plus", go.transform, "Play/AwardPlus"));
            });
        }

        /// <summary>The bottom bar: a button a booster, locked or with its count ("+" when none is left).</summary>
        static void BuildBoosterBar(Transform bottomInventory)
        {
            var go = Ui("BoosterBar", bottomInventory, 0, 0, 720, 120).gameObject;
            for (int i = 0; i < s_boosters.Length; i++)
            {
                var (type, name) = s_boosters[i];
                var background = Image(name + "Booster", go.transform, "Play/BoosterSlot", -240 + 120 * i, 0, 100, 100);
                var booster = background.gameObject.AddComponent<UIBooster>();
                booster.m_button = background.gameObject.AddComponent<Button>();
                booster.m_button.targetGraphic = background;
                var countBg = Image("CountBg", background.transform, "Play/BoosterCount", 35, -35, 40, 40);
                Set(booster, "_backgroundImage", background);
                Set(booster, "_itemImage", Image("Icon", background.transform, null, 0, 0, 80, 80));
                Set(booster, "_lockBgImg", Image("Lock", background.transform, "Play/BoosterLocked", 0, 0, 100, 100));
                Set(booster, "_type", type);
                Set(booster, "_countText", Text<TextMeshProUGUI>("Count", countBg.transform, "", 0, 0));
                Set(booster, "_countImageBg", countBg);
                Set(booster, "_blockImage", Image("Block", background.transform, "Play/BoosterBlock", 0, 0, 100, 100));
            }
            var bar = go.AddComponent<UIBoosterBar>();
            Set(bar, "canvasGroup", go.AddComponent<CanvasGroup>());
            Set(bar, "_thisCanvas", bottomInventory.GetComponentInParent<Canvas>());
        }

        /// <summary>
        /// The side bar at the right edge: a slot a booster, shown only for the boosters owned when the game starts; it slides
        /// in from off screen and out again while the turret is dragged.
        /// </summary>
        static UIBoosterBar3 BuildSideBoosterBar(Transform parent)
        {
            var go = Ui("SideBoosterBar", parent, 360, -200, 100, 600).gameObject;
            var container = Ui("Container", go.transform, 0, 0, 100, 600);
            container.anchorMin = container.anchorMax = new Vector2(0f, 0.5f);
            container.pivot = new Vector2(0f, 0.5f);
            container.gameObject.AddComponent<VerticalLayoutGroup>();
            foreach (var (type, name) in s_boosters)
            {
                var slot = Ui("SideSlot" + name, container, 0, 0, 100, 110);
                slot.gameObject.AddComponent<LayoutElement>().preferredHeight = 110;
                var background = Image("Side" + name, slot, "Play/BoosterSlot", 0, 0, 100, 100);
                var booster = background.gameObject.AddComponent<UIBooster3>();
                var button = background.gameObject.AddComponent<Button>();
                button.targetGraphic = background;
                Set(booster, "m_button", button);
                Set(booster, "m_image", Image("Icon", background.transform, null, 0, 0, 80, 80));
                Set(booster, "m_count", Text<TextMeshProUGUI>("Count", background.transform, "", 35, -35));
                Set(booster, "m_itemType", type);
            }
            return go.AddComponent<UIBoosterBar3>();
        }

        /// <summary>The popup a booster with none left opens: its price for the pack, Buy, and a close button.</summary>
        static void BuildBuyBoosterPopup(Transform parent)
        {
            var go = Popup("BuyBoosterPopup", parent, UIPopupNameType.BuyBooster).gameObject;
            var buy = Button("BuyButton", go.transform, "UI/Buy", 0, -250);
            var popup = go.AddComponent<UIBuyBooster>();
            Set(popup, "m_titleText", Text<TextMeshProUGUI>("Title", go.transform, "", 0, 330));
            Set(popup, "m_propImg", Image("Icon", go.transform, null, 0, 150, 160, 160));
            Set(popup, "m_propCount", Text<TextMeshProUGUI>("Count", go.transform, "", 80, 90));
            Set(popup, "m_descPropImg", Image("DescIcon", go.transform, null, -200, -50, 80, 80));
            Set(popup, "m_descText", Text<TextMeshProUGUI>("Desc", go.transform, "", 50, -50));
            Set(popup, "m_coinText", Text<TextMeshProUGUI>("Price", buy.transform, "", 20, 0));
            Set(popup, "m_buyButton", buy);
            // the scene's close button takes the popup off the stack
            Button("CloseButton", go.transform, "UI/Close", 260, 380, () => UIManager.Instance.HidePopup(UIPopupNameType.BuyBooster));
        }

        // ---- free coins, in the level scene ----

        /// <summary>
        /// The free-coin buttons of the level select: a video for coins (shown only while a video is there to play) and
        /// the offer wall (enabled only while it has an offer), and the popup that shows the coins they award.
        /// </summary>
        static void BuildFreeCoins(Transform canvas)
        {
            var video = Button("FreeVideoButton", canvas, "LevelSelect/FreeVideo", 270, -420);
            var spin = Image("Shine", canvas, "LevelSelect/FreeVideoShine", 270, -420, 120, 120).gameObject.AddComponent<SpinAnim>();
            var freeVideo = Go("FreeVideoAds", canvas, ui: true).AddComponent<UIFreeVideoAds>();
            Set(freeVideo, "m_freeVideoButton", video);
            Set(freeVideo, "m_spinAnim", spin);
            var offer = Button("OfferButton", canvas, "LevelSelect/Offer", 270, -520);
            Set(offer.gameObject.AddComponent<OfferAds>(), "m_button", offer);

            var go = Popup("AwardCoinPopup", canvas, UIPopupNameType.HintAwardCoin).gameObject;
            Text<TextMeshProUGUI>("Title", go.transform, "Free coins!", 0, 330);
            Image("CoinIcon", go.transform, "UI/Coin", 0, 100, 160, 160);
            Set(go.AddComponent<HintRewardCoinPopup>(), "m_rewardCoinsTxt", Text<TextMeshProUGUI>("Coins", go.transform, "0", 0, -50));
            // the scene's OK button takes the popup away
            Button("OkButton", go.transform, "UI/Ok", 0, -300, () => UIManager.Instance.HidePopup(UIPopupNameType.HintAwardCoin));
        }
    }
}
