/*
 * Picks and reveals the random reward props behind the start popup's gift box. ShowPropAnim first
 * filters the popup's slots, dropping bought pre-boosters and remembering unbought ones. RandUI
 * then shuffles what remains and shows one or two types in m_propItems. Revealing a pre-booster
 * also marks the matching unbought slot as selected and locks its button. After the reveal a gift
 * ad is requested: when the second slide tween ends if two props show, otherwise after a short
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SolneDex.Advertisement;
using SolneDex.Bubble.Data;
using UnityEngine;

namespace SolneDex.Bubble.GameUI
{    
    public class UIStartGame_AwardProp : MonoBehaviour
    {
        public UIStartGame_Item[] m_propItems;
        [SerializeField] ParticleSystem m_giftboxEffect;
        /// <summary>
        /// FilterBoughtPreGameProps refills this list, and DisableNotBoughtUIProps reads it during
        /// RandUI, so the filter must run first.
        /// </summary>
        private List<UIStartGame_Item> m_notBoughtPreGameProps;
       
        void Awake()
        {
            m_giftboxEffect.gameObject.SetActive(false);
            m_notBoughtPreGameProps = new List<UIStartGame_Item>();
        }

        /// <summary>
        /// Stops the effect, empties and hides every prop slot, and hides the panel until the gift
        /// box opens.
        /// </summary>
        public void Init() {
            m_giftboxEffect.Stop();
            m_giftboxEffect.gameObject.SetActive(false);
            
            for (int i = 0; i < m_propItems.Length; i++)
            {
                m_propItems[i].Init();
                m_propItems[i].gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns how many props were shown, or 0 for an empty array. Range(1, 101) yields 1 to
        /// 100, and values 1 to 15 choose two props, a 15% chance. With one candidate the count is
        /// clamped to 1. m_propItems needs at least two entries.
        /// </summary>
        public int RandUI(GameItem.Type[] gameItems)
        {
            if (gameItems.Length == 0)
                return 0;
            List<GameItem.Type> itemList = new List<GameItem.Type>();

            itemList.AddRange(gameItems);
            Dest.Math.Util.Shuffle(itemList);

            int count = 1;

            int prob = UnityEngine.Random.Range(1, 101);
            if (prob <= 15)
            {
                count = 2;
            }

            count = Mathf.Min(count, itemList.Count);

            for (int i = 0; i < count; i++)
            {
                GameItem.Type itemType = itemList[i];
                m_propItems[i].SetItemType(itemType);
                m_propItems[i].gameObject.SetActive(true);
                // Keeping the popup slot's button non-interactable is what stops CancelObtainItem
                // from refunding coins that were never paid for this item.
                DisableNotBoughtUIProps(itemType);
            }

            return count;
        }

        private void DisableNotBoughtUIProps(GameItem.Type type)
        {
            foreach (var item in m_notBoughtPreGameProps)
            {
                if (item.m_itemType == type)
                {
                    item.m_getButton.interactable = false;
                    item.m_selectedImg.gameObject.SetActive(true);
                }
            }
        }

        void OpenParticle()
        {
            m_giftboxEffect.gameObject.SetActive(true);
            m_giftboxEffect.Play();
        }

        public void ShowPropAnim(UIStartGame_Item[] gameItems)
        {
            GameItem.Type[] filteredGameItems = FilterBoughtPreGameProps(gameItems);
            int count = RandUI(filteredGameItems);
            // With no eligible items there is no effect, no prop and no ad.
            if (count == 0) return;
            
            OpenParticle();
            if(count == 2)
            {
                // The two props slide apart to anchored x 90 and -90, and only the second tween
                // requests the ad.
                StartAnim(m_propItems[0].m_rectTransform, 90);
                StartAnim(m_propItems[1].m_rectTransform, -90, true);
            }
            else
            {
                StartCoroutine(DelayShowAds());
            }
        }

        IEnumerator DelayShowAds()
        {
            yield return new WaitForSeconds(.1f);
            var adManager = AdvertisementManager.Instance;
            adManager.ShowGameAd(-1,AdvertisementManager.NgsType.GIFT);
        }

        /// <summary>
        /// Moves the anchored X to dir over 0.25 seconds with a linear ease. Only the tween flagged
        /// isLast requests the gift ad when it completes.
        /// </summary>
        private void StartAnim(RectTransform rectForm, int dir, bool isLast = false)
        {
            var tweener = rectForm.DOAnchorPosX(dir, .25f).SetEase(Ease.Linear);
            tweener.OnComplete(() => {
                if(isLast == true)
                {
                    var adManager = AdvertisementManager.Instance;
                    adManager.ShowGameAd(-1,AdvertisementManager.NgsType.GIFT);
                }
            });
            tweener.Play();
        }

        /// <summary>
        /// Empty slots and bought pre-boosters are dropped, and non-pre-booster items are always
        /// kept. For example, slots A (pre-booster, bought), B (pre-booster, unbought) and C (not a
        /// pre-booster) give [B, C], and B is remembered as unbought.
        /// </summary>
        private GameItem.Type[] FilterBoughtPreGameProps(UIStartGame_Item[] uiItems)
        {
            // Clearing first keeps slots from an earlier showing out of the match.
            m_notBoughtPreGameProps.Clear();

            List<GameItem.Type> res = new List<GameItem.Type>();
            foreach (var uiItem in uiItems)
            {
                GameItem.Type itemType = uiItem.m_itemType;
                if (itemType == GameItem.Type.None)
                {
                    continue;
                }

                var saleItemInfo = ResourceManager.Instance.m_saleItemInfo;
                SaleItemInfo.Item saleItem = saleItemInfo.GetItemByGameItemType(itemType, SaleItemInfo.SaleAt.PreGame);
                bool isBought = uiItem.m_selectedImg.gameObject.activeSelf;
                bool isPreBooster = true;
                
                if (saleItem.m_name != GameItem.Type.None)
                {
                    var gameItemInfomgr = ResourceManager.Instance.m_gameItemInfo;
                    GameItemInfo.Item itemInfo = gameItemInfomgr.GetItemInfo(saleItem.m_name);
                    isPreBooster = itemInfo.m_isPreBooster;
                }
                
                if (isPreBooster)
                {
                    if (isBought)
                    {
                        continue;
                    }
                    else
                    {
                        m_notBoughtPreGameProps.Add(uiItem);
                    }
                }
                
                res.Add(itemType);
            }

            return res.ToArray();
        }
    }
}
