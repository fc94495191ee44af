/*
 * Stores the player's profile in PlayerPrefs. Every write goes through SetInt, which saves at
 * once. Init must run before the inventory is used: it loads the inventory and gives the starting
 * coins once, when the created flag is first written. Lives are clamped between 0 and MaxHealth.
 * Yes/no states are stored as 0/1 ints, one key per item or popup type, while the play count is
 * kept in GameDataManager.
 */
using System;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.Level;
using SolneDex.UI;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// The player's profile, kept in PlayerPrefs: inventory (coins and boosters), lives, play count,
    /// unlocked items, rating, and which first-time hints and tutorials were shown.
    /// </summary>
    public class Player : Singleton<Player>
    {
        /// <summary>
        /// Upper bound for lives. It is also the value read when no health key exists yet, so a new
        /// player starts full.
        /// </summary>
        const int MaxHealth = 5;
        const int NewPlayerCoins = 100;

        const string HealthKey = "Player_Health";
        const string NewPlayerKey = "Player_Created";
        const string RatedLevelKey = "Player_RatedLevel";
        const string PlayVideoCountKey = "Player_ContinuePlayVideoCount";
        const string GiftboxOpenedKey = "Player_GiftboxOpened";
        const string TaskShownKey = "Player_TaskShown";
        /// <summary>
        /// Prefix plus the enum name forms one key for each type, e.g. Player_ItemUnlocked_Shield.
        /// </summary>
        const string ItemUnlockedKeyPrefix = "Player_ItemUnlocked_";
        const string ToturialShownKeyPrefix = "Player_ToturialShown_";

        // levels whose win asks for a rating, while the player has not rated
        [SerializeField]
        int[] m_ratePopupLevels = { 6, 12, 24 };

        // ads stay off up to this unlocked level
        public int m_noAdsLevel = 0;

        // bought no-ads: there is no purchase in the game
        public bool m_isNoneAdsPlayer { get { return false; } }

        readonly Inventory _inventory = new Inventory();
        public Inventory m_inventory { get { return _inventory; } }

        readonly CombatHistory _combatHistory = new CombatHistory();
        public CombatHistory m_combatHistory { get { return _combatHistory; } }

        readonly PlayerUnlimitedLife _playerUnlimitedLife = new PlayerUnlimitedLife();
        public PlayerUnlimitedLife m_playerUnlimitedLife { get { return _playerUnlimitedLife; } }

        /// <summary>
        /// Loads the saved inventory before any starting coins are added to it.
        /// </summary>
        public void Init()
        {
            m_inventory.Load();
            if (!PlayerPrefs.HasKey(NewPlayerKey))
            {
                SetInt(NewPlayerKey, 1);
                m_inventory.AddItem(GameItem.Type.Coin, NewPlayerCoins);
            }
        }

        #region ads
        public bool IsNoAdMode()
        {
            // With m_noAdsLevel 0, ads are off only while the last unlocked level is 0 or below.
            return m_isNoneAdsPlayer || LevelManager.Instance.m_lastUnlockLevelName <= m_noAdsLevel;
        }
        #endregion

        #region items
        // boosters last one game: what is left of them goes when a game ends
        public void ConsumeUnusedGameItems()
        {
            // Every item type except None and Coin is emptied to 0, so coins are the only item
            // carried between games.
            foreach (GameItem.Type type in Enum.GetValues(typeof(GameItem.Type)))
            {
                if (type == GameItem.Type.None || type == GameItem.Type.Coin)
                {
                    continue;
                }
                int count = m_inventory.GetItemCount(type);
                if (count > 0)
                {
                    m_inventory.ConsumeItem(type, count);
                }
            }
        }

        public void UnlockItem(GameItem.Type type)
        {
            // The early return keeps the unlock event to once per type, and also skips items that
            // count as unlocked from the start.
            if (IsItemUnlocked(type))
            {
                return;
            }
            SetFlag(ItemUnlockedKeyPrefix + type, true);
            GameEvent.OnGameItemUnlocked(type);
        }

        // an item with no unlock level (0) is there from the start
        public bool IsItemUnlocked(GameItem.Type type)
        {
            if (GetFlag(ItemUnlockedKeyPrefix + type))
            {
                return true;
            }
            GameItemInfo.Item info = ResourceManager.Instance.m_gameItemInfo.GetItemInfo(type);
            // A type with no item info counts as locked unless its flag was set.
            return info != null && info.m_unlockLevel <= 0;
        }
        #endregion

        #region lives
        public int GetHealthCount()
        {
            return PlayerPrefs.GetInt(HealthKey, MaxHealth);
        }

        public void ConsumeHealth(int count)
        {
            // Clamped at 0: with 2 lives, consuming 3 leaves 0.
            SetInt(HealthKey, Mathf.Max(0, GetHealthCount() - count));
        }

        public void RestoreHealth(int count)
        {
            // Clamped at MaxHealth: with 4 lives, restoring 3 gives 5.
            SetInt(HealthKey, Mathf.Min(MaxHealth, GetHealthCount() + count));
        }
        #endregion

        #region play count
        public int GetPlayCount()
        {
            // Read from GameDataManager, not PlayerPrefs, unlike the other counters here.
            return GameDataManager.Instance.GetInt(GameDataManager.Keys.PlayCount, 0);
        }

        public void IncreasePlayCount()
        {
            GameDataManager.Instance.SetInt(GameDataManager.Keys.PlayCount, GetPlayCount() + 1);
        }

        // free videos offered in a row to continue a lost game
        public int GetContinuePlayVideoCount()
        {
            return PlayerPrefs.GetInt(PlayVideoCountKey, 0);
        }

        public void SetPlayVideoCount(int count)
        {
            SetInt(PlayVideoCountKey, count);
        }

        public void IncreasePlayVideoCount()
        {
            SetPlayVideoCount(GetContinuePlayVideoCount() + 1);
        }

        // a player who rated is offered one more free video before the count starts again
        public int GetPlayFreeVideoMaxCountByRate()
        {
            // 2 for a player who has not rated, 3 once rated.
            return GetUserRatedLevel() == 0 ? 2 : 3;
        }
        #endregion

        #region rating
        // 0: not rated
        public int GetUserRatedLevel()
        {
            return PlayerPrefs.GetInt(RatedLevelKey, 0);
        }

        public void RecordUserRatedLevel(int levelName)
        {
            // The rated level doubles as the rated flag, so recording level 0 reads back as not
            // rated.
            SetInt(RatedLevelKey, levelName);
        }

        public bool IsNeedShowRatePopupLevel(int levelName)
        {
            // With the default levels, an unrated player winning level 12 gets true; after any
            // rating, all levels give false.
            return GetUserRatedLevel() == 0 && Array.IndexOf(m_ratePopupLevels, levelName) >= 0;
        }
        #endregion

        #region first-time hints
        public bool IsFirstOpenGiftbox()
        {
            return !GetFlag(GiftboxOpenedKey);
        }

        public void MarkFirstOpenedGiftbox()
        {
            SetFlag(GiftboxOpenedKey, true);
        }

        public bool IsFirstShowTask()
        {
            return !GetFlag(TaskShownKey);
        }

        public void MarkFirstShowTask()
        {
            SetFlag(TaskShownKey, true);
        }

        public bool ToturialTypeShowed(UIPopupNameType type)
        {
            return GetFlag(ToturialShownKeyPrefix + type);
        }

        public void MarkToturialTypeShowed(UIPopupNameType type)
        {
            SetFlag(ToturialShownKeyPrefix + type, true);
        }
        #endregion

        static bool GetFlag(string key)
        {
            // A missing key reads as 0, i.e. false.
            return PlayerPrefs.GetInt(key, 0) != 0;
        }

        static void SetFlag(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        /// <summary>
        /// Saving on every write makes each change persist at once, at the cost of one save per
        /// call.
        /// </summary>
        static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }
    }
}
