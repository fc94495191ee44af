/*
 * One booster entry in the alternate sliding booster panel. It shows its item's icon and count and
 * forwards clicks to the parent UIBoosterBar3, which shows or hides its parent slot.
 */
using SolneDex.Bubble.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    public class UIBooster3 : MonoBehaviour
    {
        [SerializeField]
        Button m_button;

        [SerializeField]
        Image m_image;

        [SerializeField]
        TextMeshProUGUI m_count;

        [SerializeField]
        GameItem.Type m_itemType;

        UIBoosterBar3 m_boosterBar;
        
        /// <summary>
        /// The parent slot; the bar toggles this object, not the booster itself, to show or hide
        /// the entry.
        /// </summary>
        public RectTransform m_slotTransform
        {
            get;
            private set;
        }

        /// <summary>
        /// Must run before any click or slot access, because it caches the slot and the parent bar.
        /// UIBoosterBar3.Awake calls it.
        /// </summary>
        public void Init()
        {
            m_slotTransform = transform.parent as RectTransform;
            m_button.onClick.AddListener(OnClick);
            m_boosterBar = GetComponentInParent<UIBoosterBar3>();
        }
        
        private void OnClick()
        {
            m_boosterBar.OnBoosterClick(this);
        }

        public void SetGameItemType(GameItem.Type t)
        {
            m_itemType = t;
            UpdateUI();
        }

        public GameItem.Type GetGameItemType()
        {
            return m_itemType;
        }

        /// <summary>
        /// Does nothing for type None. Otherwise the button is interactable only while the count is
        /// above zero.
        /// </summary>
        public void UpdateUI()
        {
            if (m_itemType == GameItem.Type.None)
            {
                return;
            }
            int count = Player.Instance.m_inventory.GetItemCount(m_itemType);
            m_button.interactable = count > 0;

            m_count.text = count.ToString();

            m_image.sprite = ResourceManager.Instance.getInventoryImage(m_itemType);
        }
    }
}
