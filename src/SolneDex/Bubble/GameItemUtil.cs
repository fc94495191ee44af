using System.Collections.Generic;
using SolneDex.Bubble.Data;

namespace SolneDex.Bubble
{
    public static class GameItemUtil
    {
        // the items that the given level unlocks (or an earlier one did) and the player has not unlocked yet
        public static List<GameItemInfo.Item> GetLockedItemListByLevel(int levelName)
        {
            var list = new List<GameItemInfo.Item>();
            Player player = Player.Instance;
            foreach (var item in ResourceManager.Instance.m_gameItemInfo.m_items)
            {
                if (item.m_unlockLevel > 0 && item.m_unlockLevel <= levelName && !player.IsItemUnlocked(item.m_name))
                {
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
