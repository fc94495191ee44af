/*
 * Drives the popup shown before a level, where the player buys boosters with coins, can open an
 * ad-gated gift box for a random extra prop, and then presses play. Init resets the per-show state
 * and runs UpdateUI, which loads the level's item list, fills the item and explanation slots and
 * marks the resources as loaded. UpdateGiftboxButtonAvailable decides between the Get It and Play
 * buttons. It runs once both the In animation has finished and the items are loaded, whichever
 * happens last, which m_showAnimCompleted, m_isLoadedRes and m_handledInitedGiftbox track.
 * Pressing play raises m_onPlayButtonClickEvent with this popup, clears the subscribers and hides
 * the popup. CollectPreGameBooster turns the current selection into m_gamePlaySettings entries or
 * inventory items.
 */
using SolneDex.Bubble.Data;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SolneDex.UI.InOut;
using SolneDex.UI;
using SolneDex.Advertisement;
using SolneDex.Bubble.Audio;
using System.Collections;
using SolneDex.Bubble.Level;
using SolneDex.Analytics;

namespace SolneDex.Bubble.GameUI
{
    public class UIStartGamePopup : MonoBehaviour
    {
        [SerializeField] private Button m_playButton;
        [SerializeField] private Button m_getItButton;
        [SerializeField] private UIGiftboxAnimControler m_giftboxAnimCtr;
        [SerializeField] private UIStartGame_AwardProp m_awardProp;
        public TextMeshProUGUI m_levelNameText;

        /// <summary>
        /// Set to true only in OnPlayButtonClick, which the close path also reaches while the gift
        /// box is unopened, and reset by Init. It tells a play apart from a plain close.
        /// </summary>
        public bool m_isPlayButtonClick {get; private set;}

        /// <summary>
        /// Cleared in Init and again after every play or close, so a handler fires at most once and
        /// must be added again for each showing.
        /// </summary>
        public event System.Action<UIStartGamePopup> m_onPlayButtonClickEvent;
        public GamPlaySettings m_gamePlaySettings {get; private set;}
        private UI.UIPopup m_popup;
        [SerializeField]private UIStartGame_Item[] m_items;
        [SerializeField]private UIStartGame_ExplainPropItem[] m_explainPropItems;
        [SerializeField] Button m_explainButton;
        [SerializeField] GameObject m_explainPanel;
        [SerializeField] GameObject m_giftboxPanel;
        
        /// <summary>
        /// The level's item types, stored once UpdateUI has loaded them. Awake sets it to null, and
        /// while it is null or empty the gift box stays hidden.
        /// </summary>
        GameItem.Type[] m_shopProps;
        private int m_StartTotalCoin = 0;
        /// <summary>
        /// These three flags join two independent events, the In animation finishing and UpdateUI
        /// loading the level, so the gift box setup runs after both have happened.
        /// </summary>
        private bool m_handledInitedGiftbox = false;
        private bool m_showAnimCompleted = false;
        private bool m_isLoadedRes = false;

        private void Awake()
        {
            m_playButton.onClick.AddListener(() => {
                OnPlayButtonClick();
            });
            m_getItButton.onClick.AddListener(() => {
                OnGetItButtonClick();
            });
            m_popup = GetComponent<UI.UIPopup>();
            // The In animation events are hooked once here, because Init can run many times on the
            // same instance.
            m_popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionStartEvent.AddListener(OnInAnimationStart);
            m_popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionCompleteEvent.AddListener(OnInAnimationComplete);
            m_shopProps = null;
            // A tap on the gift box itself takes the same path as the Get It button.
            m_giftboxAnimCtr.m_onGiftboxClickedEvent += OnGiftboxClicked;
        }

        void Start()
        {
            // Sets the starting button state from ad availability alone.
            // UpdateGiftboxButtonAvailable later overrides it once the level's items are known.
            bool isNoAdMode = Player.Instance.IsNoAdMode();
            var adManager = AdvertisementManager.Instance;
            bool isGiftboxAvailable = adManager.IsGiftboxAvailable() && !isNoAdMode;
            m_playButton.gameObject.SetActive(!isGiftboxAvailable);
            m_getItButton.gameObject.SetActive(isGiftboxAvailable);
            m_giftboxAnimCtr.gameObject.SetActive(isGiftboxAvailable);
        }

        public void Init(int levelName)
        {
            // Drops handlers left from an earlier showing before callers register new ones.
            m_onPlayButtonClickEvent = null;
            m_isPlayButtonClick = false;
            m_handledInitedGiftbox = false;
            m_showAnimCompleted = false;
            m_isLoadedRes = false;
            m_StartTotalCoin = Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin);
            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i].Init();
            }
            m_awardProp.Init();
            m_gamePlaySettings = new GamPlaySettings();
            m_gamePlaySettings.m_levelName = levelName;
            // The explain button stays disabled until UpdateUI has filled the explanation entries.
            m_explainButton.interactable = false;
            // The gift box stays hidden until UpdateGiftboxButtonAvailable decides whether to show
            // it.
            m_giftboxAnimCtr.gameObject.SetActive(false);
            m_levelNameText.text = string.Format("Level {0}", levelName);
            // UpdateUI contains no yield return, so StartCoroutine runs its whole body before
            // returning here.
            StartCoroutine(UpdateUI());
        }

        public void OnExplainCloseBtnClicked() {
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            m_giftboxPanel.SetActive(true);
            m_explainPanel.SetActive(false);
        }

         public void OnExplainBtnClicked() {
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            m_giftboxPanel.SetActive(false);
            m_explainPanel.SetActive(true);
        }

        /// <summary>
        /// Routes each selected sale slot and each visible award prop through its PreGame sale
        /// entry. Items whose game item is a pre-booster, entries with no game item, and Award8 go
        /// to m_preGameBooster, and any other item adds one unit to the inventory. Slots without a
        /// PreGame sale entry are skipped.
        /// </summary>
        public void CollectPreGameBooster()
        {
            // This makes repeat calls do nothing once at least one booster has been collected. If
            // the first call collected none, a later call runs the loops again.
            if (m_gamePlaySettings.m_preGameBooster.Count > 0)
            {
                return;
            }
            
            for (int i = 0; i < m_items.Length; i++)
            {
                UIStartGame_Item itemUI = m_items[i];
                // The visible selected image is the bought flag, so unbought slots are skipped.
                if (!itemUI.m_selectedImg.gameObject.activeSelf)
                {
                    continue;
                }
                
                var saleItemInfoMgr = ResourceManager.Instance.m_saleItemInfo;
                SaleItemInfo.Item saleItemInfo = saleItemInfoMgr.GetItemByGameItemType(itemUI.m_itemType, SaleItemInfo.SaleAt.PreGame);
                if (saleItemInfo == null)
                {
                    continue;
                }
                
                // A sale entry whose m_name is None counts as a pre-booster without any game item
                // lookup.
                bool isPreBooster = true;
                if (saleItemInfo.m_name != GameItem.Type.None)
                {
                    var itemInfoMgr = ResourceManager.Instance.m_gameItemInfo;
                    GameItemInfo.Item itemInfo = itemInfoMgr.GetItemInfo(saleItemInfo.m_name);
                    isPreBooster = itemInfo.m_isPreBooster;
                }
                
                // For example, a bought non-pre-booster item adds 1 to the inventory rather than
                // to the settings, while Award8 always goes to the settings.
                if (!isPreBooster && itemUI.m_itemType != GameItem.Type.Award8)
                {
                    Player.Instance.m_inventory.AddItem(itemUI.m_itemType, 1);
                }
                else
                {
                    m_gamePlaySettings.m_preGameBooster.Add(saleItemInfo);
                }
            }
            
            for (int i = 0; i < m_awardProp.m_propItems.Length; i++)
            {
                UIStartGame_Item itemUI = m_awardProp.m_propItems[i];
                // Award props have no bought flag, so being visible with a real type is enough for
                // them to count.
                if (!itemUI.gameObject.activeSelf || itemUI.m_itemType == GameItem.Type.None)
                {
                    continue;
                }
                
                var saleItemInfoMgr = ResourceManager.Instance.m_saleItemInfo;
                SaleItemInfo.Item saleItemInfo = saleItemInfoMgr.GetItemByGameItemType(itemUI.m_itemType, SaleItemInfo.SaleAt.PreGame);
                if (saleItemInfo == null)
                {
                    continue;
                }
                
                bool isPreBooster = true;
                if (saleItemInfo.m_name != GameItem.Type.None)
                {
                    var itemInfoMgr = ResourceManager.Instance.m_gameItemInfo;
                    GameItemInfo.Item itemInfo = itemInfoMgr.GetItemInfo(saleItemInfo.m_name);
                    isPreBooster = itemInfo.m_isPreBooster;
                }
                
                if (!isPreBooster && itemUI.m_itemType != GameItem.Type.Award8)
                {
                    Player.Instance.m_inventory.AddItem(itemUI.m_itemType, 1);
                }
                else
                {
                    m_gamePlaySettings.m_preGameBooster.Add(saleItemInfo);
                }
            }
        }

        /// <summary>
        /// OnGiftboxClicked swaps the buttons as well, so the two swaps here only repeat that
        /// state.
        /// </summary>
        private void OnGetItButtonClick()
        {
            m_playButton.gameObject.SetActive(true);
            m_getItButton.gameObject.SetActive(false);
            OnGiftboxClicked();
        }

        private void OnPlayButtonClick()
        {
            var audioMgr = AudioManager.Instance;
            audioMgr.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            
            m_isPlayButtonClick = true;
            if (m_onPlayButtonClickEvent != null)
            {
                // Handlers run before the popup hides and its subscribers are cleared, so they can
                // still read m_gamePlaySettings and the slot selection.
                m_onPlayButtonClickEvent(this);
            }

            OnHideBySelf();
            var uiMng = UIManager.Instance;
            uiMng.HidePopup(m_popup);
        }

        private void OnHideByButton(UIButton button)
        {
            OnHideBySelf();
        }

        /// <summary>
        /// Hides the top bar unless the current scene is a level, and clears the play subscribers.
        /// </summary>
        private void OnHideBySelf()
        {
            var mgr = this.FindObjectOfTypeInCache<SceneManager>();
            SceneInfo.Type sceneType = mgr.m_currentScene.SceneType;
            if (sceneType != SceneInfo.Type.Level)
            {
                UITopBar uiTopBar = this.FindObjectOfTypeInCache<UITopBar>();
                uiTopBar.Hide(true);
            }

            m_onPlayButtonClickEvent = null;
        }

        private void OnInAnimationStart(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
        }

        /// <summary>
        /// This is the animation half of the handshake with UpdateUI. If the items are already
        /// loaded, the gift box is set up now. Otherwise UpdateUI does it when loading ends.
        /// </summary>
        private void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            if (m_isLoadedRes) {
                UpdateGiftboxButtonAvailable();    
                m_handledInitedGiftbox = true;
            }
            
            m_showAnimCompleted = true;
        }

        /// <summary>
        /// A coin change refreshes every slot, because affordability may have changed. A change to
        /// another item type refreshes only the slots of that type.
        /// </summary>
        private void OnCoinChange(GameItem.Type type, int count)
        {
            for(int i = 0; i < m_items.Length; i++)
            {
                if(type == GameItem.Type.Coin || type == m_items[i].m_itemType)
                {
                    m_items[i].UpdateUI();
                }
            }
        }

        /// <summary>
        /// While Get It is still showing, the gift box is unopened and closing acts like Play, so
        /// the level starts. Otherwise the popup is dismissed and CancelObtainItem refunds each
        /// bought slot.
        /// </summary>
        public void OnCloseBtnClicked()
        {
            if(m_getItButton.gameObject.activeSelf == true)
            {
                OnPlayButtonClick();
                return;
            }
            OnHideBySelf();
           
            for(int i = 0; i < m_items.Length; i++)
            {
                m_items[i].CancelObtainItem();
            }

            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            UIPopup popup = GetComponent<UI.UIPopup>();
            UIManager.Instance.HidePopup(popup);
        }

        public void OnGiftboxClicked()
        {
            // Award props are picked inside the open-animation callback, from the slots as they
            // are at that moment, so purchases made earlier are taken into account.
            m_giftboxAnimCtr.PlayOpenAnim(() => {
                m_awardProp.gameObject.SetActive(true);
                m_awardProp.ShowPropAnim(m_items);
            });
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_2);
            GameAnalyticsManager.Instance.OnEvent(GameAnalyticsManager.EventName.event_start_game_open_giftbox);
            m_playButton.gameObject.SetActive(true);
            m_getItButton.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            Player.Instance.m_inventory.m_onGameItemChangeEvent += OnCoinChange;
        }

        void OnDisable()
        {
            // Skips unsubscribing when no Player instance exists any more.
            if (Player.HasInstance)
            {
                Player.Instance.m_inventory.m_onGameItemChangeEvent -= OnCoinChange;
            }
        }

        /// <summary>
        /// The gift box is offered only when ads allow it, no-ad mode is off and the level has
        /// items. Its first-show state goes to the controller once, then it is recorded in the
        /// player so later shows are not first.
        /// </summary>
        void UpdateGiftboxButtonAvailable()
        {
            bool isNoAdMode = Player.Instance.IsNoAdMode();
            var adManager = AdvertisementManager.Instance;
            bool isGiftboxAvailable = adManager.IsGiftboxAvailable() && !isNoAdMode;
            bool show = isGiftboxAvailable && m_shopProps != null && m_shopProps.Length > 0;
            bool isFirstShow = show && Player.Instance.IsFirstOpenGiftbox();
            m_getItButton.gameObject.SetActive(show);
            m_playButton.gameObject.SetActive(!show);
            m_giftboxAnimCtr.PlayInitAnim(!show, isFirstShow);
            if (isFirstShow)
                Player.Instance.MarkFirstOpenedGiftbox();
        }

        IEnumerator UpdateUI()
        {
            // This is still null if Init has not run, and then nothing is filled.
            if (m_gamePlaySettings == null)
            {
                yield break;
            }

            UITopBar uiTopBar = this.FindObjectOfTypeInCache<UITopBar>();
            uiTopBar.Show(true);

            LevelManager mgr = LevelManager.Instance;
            LevelItemFullDefinition fullDef = mgr.LoadLevel(m_gamePlaySettings.m_levelName);
            GameItem.Type[] gameItems = fullDef.m_gameItems;
            // A level with no items leaves m_isLoadedRes false. The gift box setup then never runs
            // and the explain button stays disabled.
            if (gameItems == null || gameItems.Length == 0)
            {
                Debug.LogWarningFormat("update ui fail,the level {0} unset shop prop items.",m_gamePlaySettings.m_levelName);
                yield break;
            }

            // For example, 5 level items and 3 slots fill all 3 slots. 2 items and 3 slots leave
            // the third slot and its explanation entry hidden. m_explainPropItems is indexed like
            // m_items, so it needs at least as many entries.
            var count = Mathf.Min(gameItems.Length, m_items.Length);
            for (int i = 0; i < m_items.Length; i++)
            {
                if(i >= count)
                {
                    m_explainPropItems[i].gameObject.SetActive(false);
                    m_items[i].gameObject.SetActive(false);
                    continue;
                }
                m_items[i].gameObject.SetActive(true);
                m_items[i].SetItemType(gameItems[i]);
                m_explainPropItems[i].gameObject.SetActive(true);
                m_explainPropItems[i].SetItemType(gameItems[i]);
            }
            m_shopProps = gameItems;
            m_isLoadedRes = true;
            
            // The animation finished before loading ended, so the gift box setup runs now.
            if (m_showAnimCompleted == true && !m_handledInitedGiftbox) {
                UpdateGiftboxButtonAvailable();
            }

            m_explainButton.interactable = true;
        }
    } 
}
