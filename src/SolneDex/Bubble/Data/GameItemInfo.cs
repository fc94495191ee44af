using System;
using UnityEngine;

namespace SolneDex.Bubble.Data
{
    /// <summary>
    /// Resources/Data/GameItemInfo: each booster's kind, the level that unlocks it (0: from the start)
    /// and the text of its unlock popup.
    /// </summary>
    public class GameItemInfo : ScriptableObject
    {
        [Serializable]
        public class Item
        {
            public GameItem.Type m_name;
            // used at the start of a game, not from the booster bar
            public bool m_isPreBooster;
            public int m_unlockLevel;
            public string m_unlockTitle;
            public string m_unlockDesc;
            public Sprite m_icon;
        }

        public Item[] m_items;

        public Item GetItemInfo(GameItem.Type type)
        {
            for (int i = 0; i < m_items.Length; i++)
            {
                if (m_items[i].m_name == type)
                {
                    return m_items[i];
                }
            }
            return null;
        }
    }
}
