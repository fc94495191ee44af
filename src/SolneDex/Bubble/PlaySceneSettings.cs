/*
 * Scene-wide play settings reached through a cached instance: the level number and definition, the
 * pre-game boosters chosen for the level, and a table mapping bubble color values to display
 * colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDex.Bubble.Data;
using UnityEngine;

namespace SolneDex.Bubble
{
    [Serializable]
    public class BubbleColorMap
    {
        public BubbleColor.Color bubbleColor;
        public Color realColor;
    }

    public class PlaySceneSettings : MonoBehaviour
    {
        /// <summary>
        /// Resolves through CachedMonoBehavior on each access rather than through a stored field.
        /// </summary>
        public static PlaySceneSettings Instance { get { return CachedMonoBehavior<PlaySceneSettings>.Instance; } }
        //控制是否是从关卡页面加载的场景
        public bool m_isFromLevelScene;

        //关卡中使用的背景素材
        [SerializeField]
        private List<BackgroundDefinition> BackgroundList;

        private void Awake()
        {

        }


        [NonSerialized]
        public int m_levelName;

        public bool IsLevelCanScroll { get; set; }

        [NonSerialized]
        public LevelItemFullDefinition levelDefinition;

        public List<SaleItemInfo.Item> m_preGameBoosterList = new List<SaleItemInfo.Item>();

        [SerializeField]
        private List<BubbleColorMap> bubbleColorMap;

        #region pre game booster

        public bool HasPreGameBooster(GameItem.Type type)
        {
            // Boosters are matched by m_name; the list may hold duplicates, which GetTypeCount
            // counts and RemovePreGameBooster removes together.
            return m_preGameBoosterList.FirstOrDefault(t => t.m_name == type) != null;
        }

        public int GetTypeCount(GameItem.Type type)
        {
            var list = m_preGameBoosterList.FindAll(item => item.m_name == type);
            return list.Count();
        }

        public void RemovePreGameBooster(GameItem.Type type)
        {
            m_preGameBoosterList.RemoveAll(e => e.m_name == type);
        }
        #endregion

        public void UpdateFromSceneSettings(GamPlaySettings settings)
        {
            // Null settings leave everything unchanged, and an empty booster list keeps the
            // current one rather than clearing it.
            if (settings != null)
            {
                m_levelName = settings.m_levelName;
                levelDefinition = settings.m_levelDefinition;
                if (settings.m_preGameBooster.Count > 0)
                    this.m_preGameBoosterList = settings.m_preGameBooster;
            }
        }

        [Serializable]
        public class BackgroundDefinition
        {
            public int episode;
            public string path;
        }



        public BubbleColorMap getBubbleColorInfo(BubbleColor.Color bubbleColor)
        {
            // Returns null when the color has no entry, so getBubbleColorRealColor needs every
            // color it is asked for to be mapped.
            return bubbleColorMap.FirstOrDefault(t => t.bubbleColor == bubbleColor);
        }

        public Color getBubbleColorRealColor(BubbleColor.Color bubbleColor)
        {
            return getBubbleColorInfo(bubbleColor).realColor;
        }

    }
}
