using System;
using DG.Tweening;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.GameUI;
using SolneDex.UI;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// A single booster button in the bar. UpdateState reads the player's unlock state and
    /// inventory count to pick between a locked look and an unlocked look with a count label.
    /// SetBlock marks a booster as temporarily unusable and works separately from locking.
    /// </summary>
    public class UIBooster : UIBaseBooster
    {
        [SerializeField]
        Image _backgroundImage;

        [SerializeField]
        Image _itemImage;
        
        [SerializeField]
        Image _lockBgImg;

        [SerializeField]
        GameItem.Type _type;

        [SerializeField]
        TextMeshProUGUI _countText;

        [SerializeField]
        Image _countImageBg;

        public override GameItem.Type m_type
        {
            get
            {
                return _type;
            }
        }
        /// <summary>
        /// Read by the bar's click handler; a blocked booster ignores clicks.
        /// </summary>
        public override bool m_blocked
        {
            get;
            protected set;
        }
        public Button m_button;

        [SerializeField]
        Image _blockImage;

        /// <summary>
        /// Locking hides the item image, count badge and block overlay and disables the button.
        /// Unlocking shows them again, but the overlay's Image stays visible only if SetBlock left
        /// it enabled.
        /// </summary>
        public override void SetLock(bool locked)
        {
            if (locked)
            {
                _lockBgImg.gameObject.SetActive(true);
                m_button.interactable = false;
                _itemImage.enabled = false;
                _countImageBg.gameObject.SetActive(false);
                _blockImage.gameObject.SetActive(false);
            }
            else
            {
                _lockBgImg.gameObject.SetActive(false);
                m_button.interactable = true;
                _itemImage.enabled = true;
                _countImageBg.gameObject.SetActive(true);
                _blockImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Toggles the overlay Image component, not its GameObject, so it does not conflict with
        /// SetLock's GameObject toggling.
        /// </summary>
        public override void SetBlock(bool b)
        {
            m_blocked = b;
            _blockImage.enabled = m_blocked;
        }

        private void UpdateImage()
        {
            if (m_type == GameItem.Type.None)
            {
                return;
            }
            _itemImage.sprite = ResourceManager.Instance.getInventoryImage(m_type);
        }

        /// <summary>
        /// A slot with type None always shows as locked. A zero or negative count shows "+",
        /// pointing the player to buying more. For example, count 0 gives "+" and count 3 gives
        /// "3".
        /// </summary>
        public override void UpdateState()
        {
            if (m_type == GameItem.Type.None)
            {
                SetLock(true);
                return;
            }
            UpdateImage();
            var inventory = Player.Instance.m_inventory;

            bool locked = !Player.Instance.IsItemUnlocked(m_type);
            if (locked)
            {
                SetLock(true);
                return;
            }

            SetLock(false);

            int count = inventory.GetItemCount(m_type);
            if (count <= 0)
            {
                _countText.text = "+";
            }
            else
            {
                _countText.text = count.ToString();
            }
        }

        public override string ToString()
        {
            return string.Format("[InventoryItem: type={0}]", m_type);
        }
    }
}
