/*
 * Loads the sale and game item catalogues from Resources when none was assigned, gives each
 * catalogue item without an icon the sprite named after its type, and answers icon lookups by item
 * type. Init must run before getInventoryImage, because the lookup reads m_gameItemInfo.
 */
using UnityEngine;

namespace SolneDex.Bubble.Data
{
    /// <summary>
    /// The item and sale catalogues (Resources/Data/GameItemInfo and SaleItemInfo) and the item icons.
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        const string IconFolder = "GameItem/";

        public SaleItemInfo m_saleItemInfo;
        public GameItemInfo m_gameItemInfo;

        public void Init()
        {
            // An asset assigned in the inspector is kept; only a null field is loaded from
            // Resources.
            if (m_saleItemInfo == null)
            {
                m_saleItemInfo = Resources.Load<SaleItemInfo>("Data/SaleItemInfo");
            }
            if (m_gameItemInfo == null)
            {
                m_gameItemInfo = Resources.Load<GameItemInfo>("Data/GameItemInfo");
            }

            // an item without an icon shows the art named after it
            foreach (var item in m_saleItemInfo.m_items)
            {
                if (item.m_icon == null)
                {
                    // For example a Shield item with no icon loads GameItem/Shield; a missing
                    // sprite leaves m_icon null.
                    item.m_icon = Resources.Load<Sprite>(IconFolder + item.m_name);
                }
            }
            foreach (var item in m_gameItemInfo.m_items)
            {
                if (item.m_icon == null)
                {
                    item.m_icon = Resources.Load<Sprite>(IconFolder + item.m_name);
                }
            }
        }

        public Sprite getInventoryImage(GameItem.Type type)
        {
            GameItemInfo.Item info = m_gameItemInfo.GetItemInfo(type);
            // A type absent from the catalogue logs an error and gives null instead of throwing.
            if (info == null)
            {
                Debug.LogErrorFormat("no inventory image for {0}", type);
                return null;
            }
            return info.m_icon;
        }
    }
}
