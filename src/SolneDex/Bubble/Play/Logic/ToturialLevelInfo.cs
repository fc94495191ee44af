using SolneDex.Bubble.Data;
using SolneDex.UI;

namespace SolneDex.Bubble.Play.Logic
{
    /// <summary>
    /// The levels that open with a booster tutorial popup: the level that unlocks the booster
    /// (GameItemInfo.m_unlockLevel) shows how to use it.
    /// </summary>
    public class ToturialLevelInfo
    {
        public static readonly ToturialLevelInfo Instance = new ToturialLevelInfo();

        /// <summary>The tutorial popup the level opens with, or Other for none.</summary>
        public UIPopupNameType GetToturialPopupTypeByLevel(int levelName)
        {
            GameItemInfo itemInfo = ResourceManager.Instance.m_gameItemInfo;
            if (itemInfo == null || itemInfo.m_items == null)
            {
                return UIPopupNameType.Other;
            }
            foreach (GameItemInfo.Item item in itemInfo.m_items)
            {
                if (item.m_unlockLevel != levelName)
                {
                    continue;
                }
                UIPopupNameType popupType = GetToturialPopupTypeByItem(item.m_name);
                if (popupType != UIPopupNameType.Other)
                {
                    return popupType;
                }
            }
            return UIPopupNameType.Other;
        }

        // the booster tutorials (as TutorialManager opens them on a first booster click)
        private static UIPopupNameType GetToturialPopupTypeByItem(GameItem.Type type)
        {
            switch (type)
            {
                case GameItem.Type.AimingLine:
                    return UIPopupNameType.Toturial3;
                case GameItem.Type.Shield:
                    return UIPopupNameType.Toturial4;
                case GameItem.Type.RainbowBuble:
                    return UIPopupNameType.Toturial5;
                case GameItem.Type.BombBubble:
                    return UIPopupNameType.Toturial6;
                case GameItem.Type.FireBubble:
                    return UIPopupNameType.Toturial7;
                default:
                    return UIPopupNameType.Other;
            }
        }
    }
}
