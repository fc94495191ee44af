using System;
using UnityEngine;

namespace SolneDex.Bubble.Data
{
    /// <summary>
    /// Resources/Data/SaleItemInfo: what can be bought with coins, where, and for how much.
    /// </summary>
    public class SaleItemInfo : ScriptableObject
    {
        [Flags]
        public enum SaleAt
        {
            Shop = 1,
            PreGame = 2,
            InGame = 4,
        }

        [Serializable]
        public class Item
        {
            public GameItem.Type m_name;
            public SaleAt m_saleAt;
            // coins for one item, and the items a purchase gives
            public int m_coin;
            public int m_count = 1;
            public Sprite m_icon;
            public string m_title;
            public string m_desc;
        }

        public Item[] m_items;

        // null when the item is not sold at any of the places in saleAt
        public Item GetItemByGameItemType(GameItem.Type type, SaleAt saleAt)
        {
            for (int i = 0; i < m_items.Length; i++)
            {
                Item item = m_items[i];
                if (item.m_name == type && (item.m_saleAt & saleAt) != 0)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
