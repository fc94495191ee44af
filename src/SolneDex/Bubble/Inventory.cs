/*
 * Keeps item counts in a dictionary mirrored to PlayerPrefs, one int key per item. Load rebuilds
 * the dictionary from the saved keys. Each change goes through SetItemCount, which stores and
 * saves the value and then raises m_onGameItemChangeEvent with the new count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// The player's coins and boosters, kept in PlayerPrefs ("Inventory_" + item name).
    /// </summary>
    public class Inventory
    {
        const string KeyPrefix = "Inventory_";

        readonly Dictionary<GameItem.Type, int> m_counts = new Dictionary<GameItem.Type, int>();

        // (item, its new count)
        public event Action<GameItem.Type, int> m_onGameItemChangeEvent;

        public void Load()
        {
            m_counts.Clear();
            // Only types with a saved key enter the dictionary; any other type reads as zero
            // through GetItemCount.
            foreach (GameItem.Type type in Enum.GetValues(typeof(GameItem.Type)))
            {
                if (type != GameItem.Type.None && PlayerPrefs.HasKey(KeyPrefix + type))
                {
                    m_counts[type] = PlayerPrefs.GetInt(KeyPrefix + type);
                }
            }
        }

        public int GetItemCount(GameItem.Type type)
        {
            int count;
            return m_counts.TryGetValue(type, out count) ? count : 0;
        }

        public void AddItem(GameItem.Type type, int count)
        {
            // A zero or negative count is ignored without the warning that ConsumeItem logs.
            if (type == GameItem.Type.None || count <= 0)
            {
                return;
            }
            SetItemCount(type, GetItemCount(type) + count);
        }

        // nothing is taken when there are fewer than count
        public void ConsumeItem(GameItem.Type type, int count)
        {
            int have = GetItemCount(type);
            // Example: with 2 held, consuming 3 logs a warning and leaves 2, while consuming 2
            // leaves 0, which is saved as 0 and not deleted.
            if (type == GameItem.Type.None || count <= 0 || have < count)
            {
                Debug.LogWarningFormat("cannot consume {0} {1}, have {2}", count, type, have);
                return;
            }
            SetItemCount(type, have - count);
        }

        void SetItemCount(GameItem.Type type, int count)
        {
            m_counts[type] = count;
            PlayerPrefs.SetInt(KeyPrefix + type, count);
            PlayerPrefs.Save();

            if (m_onGameItemChangeEvent != null)
            {
                m_onGameItemChangeEvent(type, count);
            }
        }
    }
}
