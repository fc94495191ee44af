/*
 * Popup announcing a newly unlocked item. SetItemType fills the title, icon and description from
 * the item's game item info, and the continue button hides the popup through UIManager.
 */
using SolneDex.Bubble.Data;
using SolneDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UIUnlockItemPopup : MonoBehaviour
    {
        public Button m_continueButton;
        public TextMeshProUGUI m_titleText;
        public Image m_itemImage;
        public TextMeshProUGUI m_descText;

        void Start() {
            m_continueButton.onClick.AddListener(OnContinueButtonClick);
        }

        public void SetItemType(GameItem.Type type) {
            var itemInfoMgr = ResourceManager.Instance.m_gameItemInfo;
            GameItemInfo.Item itemInfo = itemInfoMgr.GetItemInfo(type);
            m_titleText.text = itemInfo.m_unlockTitle;
            // Sets sprite directly instead of overrideSprite, so the new icon replaces the image's
            // base sprite.
            m_itemImage.sprite = itemInfo.m_icon;
            m_descText.text = itemInfo.m_unlockDesc;
        }

       
        private void OnContinueButtonClick() {
            var uiMgr = UIManager.Instance;
            uiMgr.HidePopup(GetComponent<UIPopup>());
        }
    } 
}
