/*
 * Holds the map's size and map-space bounds, and groups level anchors by episode: MapEpisode shows
 * or hides itself from a range trigger, and MapEpisodeManager binds level data and pooled
 * clickable icons to each MapLevelItem and forwards clicks on unlocked levels as a level number.
 * SetupLevel must run first, because it creates the icon pool and fills each item's level info and
 * episode link used by CreateUIForLevel and click handling. Each item gets at most one icon, which
 * goes back to the pool with its click handler removed.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneDex.RangeTrigger;
using Level = SolneDex.Bubble.Level;

public class MapContent : MonoBehaviour {

    /// <summary>
    /// Height in world units; FocusLevelNameInMap divides by it and GetLocalBounds uses it as the
    /// top edge.
    /// </summary>
    public float m_mapHeight;
    /// <summary>
    /// Width in pixels at 100 pixels per world unit, so the default 512 is 5.12 units.
    /// </summary>
    public float m_mapWidthInPixel = 512;
    public float m_bottomOffset;// ex:100
    public float m_topOffset;

    public float m_contentOffsetY;// ex:530

    public int m_mapStartIndex;

    public string m_mapResourceFolder = "LevelScene/MapBackground";

    public float m_mapWidth
    {
        get { return m_mapWidthInPixel / 100; }
    }

    private Transform _cachedTr;
    public Transform m_cacheTr
    {
        get
        {
            if(_cachedTr == null )
            {
                _cachedTr = transform;
            }

            return _cachedTr;
        }
    }
    public BackgroundMapContainer m_backgroundMapContainer;

    public Bounds m_visibleBounds;

    /// <summary>
    /// Local-space box spanning x from -w/2 to w/2 and y from 0 to height, shifted by this
    /// transform's local position. Example: width 5.12, height 100, local position (0, -3, 0) give
    /// centre (0, 47, 0) and size (5.12, 100, 0).
    /// </summary>
    public Bounds GetLocalBounds()
    {
        float mapWidth = m_mapWidth;
        float mapHeight = m_mapHeight;
        // Starts as a zero-size box at the left edge and grows to the top-right corner by
        // encapsulation.
        Bounds localBounds = new Bounds( new Vector3( -mapWidth / 2, 0, 0 ), Vector3.zero );
        localBounds.Encapsulate( new Vector3( mapWidth / 2, mapHeight, 0 ) );
        localBounds.center += m_cacheTr.localPosition;

        return localBounds;
    }
}

namespace SolneDex.Bubble.LevelSelect.Map
{
    public class MapEpisode : MonoBehaviour
    {
        public List<MapLevelItem> m_levelItems;
        public Level.EpisodeInfo m_episodeInfo;
        public GameObject m_container;

        public int m_episodeName;
        public Bounds m_bounds;
        public bool m_showBounds;

        RangeTriggerClient m_trigger;

        public void OnDrawGizmos()
        {
            if(m_showBounds)
            {
                Gizmos.color = Color.blue;
                Bounds boundsToDraw = m_bounds;
                // Bounds are stored relative to the parent, so the parent's world position is
                // added before drawing.
                boundsToDraw.center += transform.parent.transform.position;

                SolneDex.GameUtil.DrawGizmosRect( boundsToDraw );
            }
        }

        // Use this for initialization
        void Awake()
        {
            m_trigger = GetComponent<RangeTriggerClient>();
            // Starts visible, so the episode stays active until the trigger reports otherwise.
            m_trigger.m_isVisible = true;
        }

        void Start()
        {
            // Subscribed in Start, after Awake has fetched the trigger.
            m_trigger.m_onRangeVisibilityEvent += OnVisibleChanged;
        }

        protected void OnVisibleChanged( RangeTriggerClient trigger)
        {
            // The trigger's visibility becomes the GameObject's active state.
            gameObject.SetActive( trigger.m_isVisible );
        }
    }

    public class MapEpisodeManager : MonoBehaviour
    {
        public List<MapEpisode> m_mapEpisodes;
        public UIMapLevelItem m_levelIconPrefab;

        /// <summary>
        /// Created in SetupLevel and null before then.
        /// </summary>
        FastPool m_levelIconPrefabPool;
              

        public void SetupLevel()
        {
            m_levelIconPrefabPool = FastPoolManager.CreatePool( m_levelIconPrefab.gameObject );

            Level.LevelManager levelManager = Level.LevelManager.Instance;
            for (int i = 0; i < m_mapEpisodes.Count; i++)
            {
                MapEpisode mapEpisode = m_mapEpisodes[i];

                // Fills each episode and level item with its runtime data from LevelManager.
                mapEpisode.m_episodeInfo = levelManager.GetEpisodeInfo(mapEpisode.m_episodeName);

                for (int j = 0; j < mapEpisode.m_levelItems.Count; j++)
                {
                    MapLevelItem mapLevelItem = mapEpisode.m_levelItems[j];
                    mapLevelItem.m_levelItemInfo = levelManager.GetLevelInfo(mapLevelItem.m_levelName);
                    // Link from each level back to its episode.
                    mapLevelItem.m_mapEpisode = mapEpisode;
                }
            }
        }

        public void CreateUIForAllLevel()
        {
            Level.LevelManager lm = Level.LevelManager.Instance;
            for (int i = 0; i < m_mapEpisodes.Count; i++)
            {
                MapEpisode mapEpisode = m_mapEpisodes[i];

                for (int j = 0; j < mapEpisode.m_levelItems.Count; j++)
                {
                    MapLevelItem mapLevelItem = mapEpisode.m_levelItems[j];

                    CreateUIForLevel(mapLevelItem);
                }
            }
        }

        public void UpdateUIForLevel(int levelName)
        {
            MapLevelItem mapLevelItem = GetMapLevelItem( levelName );
            // Creates the icon if missing, otherwise refreshes the existing one in place.
            if(mapLevelItem.m_ui == null)
            {
                CreateUIForLevel( mapLevelItem );
            }
            else
            {
                LevelItemIconHelper.SetupUI( mapLevelItem.m_ui );
            }
        }

        public void CreateUIForLevel(MapLevelItem levelItem)
        {
            //reject create again
            if(levelItem.m_ui != null)
            {
                return;
            }


            // The icon is parented to the level item's transform.
            UIMapLevelItem uiLvl = m_levelIconPrefabPool.FastInstantiate<UIMapLevelItem>( levelItem.m_cacheTr );


            levelItem.m_ui = uiLvl;
            uiLvl.m_mapLevelItem = levelItem;
            uiLvl.m_cacheTr.localPosition = new Vector3(0, 0, -1);
            uiLvl.Init();
            LevelItemIconHelper.SetupUI(uiLvl);

            uiLvl.m_onClickedEvent += OnLevelItemClick;
        }

        public void RemoveUIForLevel(MapLevelItem levelItem)
        {
            if(levelItem.m_ui == null)
            {
                return;
            }

            UIMapLevelItem ui = levelItem.m_ui;
            // Cleared and unsubscribed before going back to the pool, so a reused instance that
            // CreateUIForLevel subscribes again carries only one handler.
            levelItem.m_ui = null;
            ui.m_onClickedEvent -= OnLevelItemClick;
            
            m_levelIconPrefabPool.FastDestroy( ui.gameObject );
        }

        void OnLevelItemClick(UIMapLevelItem ui)
        {
            // Clicks on locked levels are dropped; m_levelItemInfo comes from SetupLevel.
            if(!ui.m_mapLevelItem.m_levelItemInfo.m_status.m_isUnlocked)
            {
                return;
            }

            int levelItemName = ui.m_mapLevelItem.m_levelName;

            if(m_onLevelItemClickEvent != null)
            {
                m_onLevelItemClickEvent( levelItemName );
            }
        }

        public event System.Action<int> m_onLevelItemClickEvent;

        public MapLevelItem GetMapLevelItem(int levelName)
        {
            Level.LevelItemDefinition levelDef = Level.LevelManager.Instance.GetLevelInfo( levelName ).m_definition;
            int episodeName = levelDef.m_episodeName;
            Level.EpisodeInfo episodeInfo = Level.LevelManager.Instance.GetEpisodeInfo( episodeName );
            // Episode names are 1-based and m_mapEpisodes must be in episode order; the local
            // index is the offset from the episode's first level. Example: episode 2 starting at
            // level 21 maps level 25 to m_mapEpisodes[1].m_levelItems[4].
            MapEpisode episode = m_mapEpisodes[episodeName - 1];
            int episodeLocalIndex = levelName - episodeInfo.m_episodeDefinition.m_levelNameStart;
            MapLevelItem mapLevelItem = episode.m_levelItems[episodeLocalIndex];
            return mapLevelItem;
        }
    }

    public class MapLevelItem : MonoBehaviour
    {
        public int m_levelName;
        public Level.LevelItemInfo m_levelItemInfo;
        public MapEpisode m_mapEpisode;

        public UIMapLevelItem m_ui;

        public bool m_showGizmos = true;

        public Transform _cacheTr;
        public Transform m_cacheTr
        {
            get
            {
                if ( _cacheTr == null )
                {
                    _cacheTr = transform;
                }

                return _cacheTr;
            }
        }

        public void OnDrawGizmos()
        {
            if ( !m_showGizmos )
                return;
            

            Gizmos.color = Color.red;

            Vector3 myPos = transform.position;
            // The sphere is drawn one unit further along z than the item.
            myPos.z += 1;

            Gizmos.DrawSphere( myPos,0.2f );
        }
    }
}
