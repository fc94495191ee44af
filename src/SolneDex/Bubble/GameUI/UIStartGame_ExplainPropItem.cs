/*
 * Fills one entry of the start popup's explanation panel with the icon, title and description of
 * the item type's PreGame sale entry. SetItemType stores the type and refreshes the entry at once.
 */
using System;
using SolneDex.Bubble.Data;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace SolneDex.Bubble.GameUI {
    public class UIStartGame_ExplainPropItem : MonoBehaviour {

        [SerializeField] TextMeshProUGUI m_propTitleText;
        [SerializeField] TextMeshProUGUI m_propDescText;
        [SerializeField] Image m_propImg;

        private GameItem.Type m_itemType;

        void Start() {

        }

        public void SetItemType(GameItem.Type type)
        {
            m_itemType = type;
            UpdateUI();
        }

        public void UpdateUI() {
            var saleItemInfo = ResourceManager.Instance.m_saleItemInfo;
            SaleItemInfo.Item saleItem = saleItemInfo.GetItemByGameItemType(m_itemType, SaleItemInfo.SaleAt.PreGame);

            // A type without a PreGame entry logs an error and leaves the previous contents shown.
            if (saleItem == null)
            {
                Debug.LogErrorFormat("Can't get game item type info ,type name is {0}", m_itemType);
                return;
            }

            // The sprite's bounds are in world units, so a 1.28 by 1.28 icon becomes 128 by 128 UI
            // units.
            Vector3 size = saleItem.m_icon.bounds.size * 100f;
            m_propImg.rectTransform.sizeDelta = size;
            m_propImg.overrideSprite = saleItem.m_icon;
            m_propTitleText.text = saleItem.m_title;
            m_propDescText.text = saleItem.m_desc;
        }

        
    }
}
