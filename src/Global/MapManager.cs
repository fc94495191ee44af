/*
 * Sizes the world camera so the map's full width fills the screen, then calls the map scroller's
 * Init with this manager; the camera is set up before the scroller starts.
 */
using UnityEngine;

public class MapManager : MonoBehaviour {
    public MapContent m_mapContent;
    public Camera m_worldCamera;

    public MapScroller m_mapScroller;

    Transform _cachedTr;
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

	void Start () {
        SetupCamera();
        m_mapScroller.Init( this );
    }

    void SetupCamera()
    {
        // Example: 512 px at 100 px per unit is 5.12 units; a 1080x1920 screen (aspect 0.5625)
        // gives view height 9.10, so orthographic size is 4.55.
        float worldMapInPixel = m_mapContent.m_mapWidthInPixel;
        float mapWidthInWorld = worldMapInPixel / 100f;
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float worldViewHeight = mapWidthInWorld / screenAspect;
        m_worldCamera.orthographicSize = worldViewHeight / 2;
    }

}
