/*
 * Places the map character on a level's anchor, either instantly or with a speed-based DOTween
 * move, and exposes m_isMoving so callers can wait for a move to end. Start must find the episode
 * manager and map content before either method is used.
 */
using UnityEngine;
using Map = SolneDex.Bubble.LevelSelect.Map;
using DG.Tweening;

namespace SolneDex.Bubble.LevelSelect
{
    public class MapCharacter : MonoBehaviour
    {
        public UIMapCharacter m_uiCharacter;
        Map.MapEpisodeManager m_episodeManager;
        Map.MapLevelItem m_currentLevelItem;
        public bool m_isMoving { private set; get; }

        MapContent m_mapContent;

        // Use this for initialization
        void Start()
        {
            m_episodeManager = this.FindObjectOfTypeInCache<Map.MapEpisodeManager>();
            m_mapContent = this.FindObjectOfTypeInCache<MapContent>();
            m_isMoving = false;
        }

        public void SpawnCharacterAt(int levelName)
        {
            m_currentLevelItem = null;
            m_uiCharacter.gameObject.SetActive(true);

            MoveCharacterToLevel(levelName,true);
        }

        public void MoveCharacterToLevel(int levelName, bool instant )
        {
            var mapLevelItem = m_episodeManager.GetMapLevelItem(levelName);
            // The anchor's world position in MapContent local space, flattened to z 0, becomes the
            // character's local position.
            Vector3 levelItemPos = m_mapContent.m_cacheTr.InverseTransformPoint(mapLevelItem.m_cacheTr.position);
            levelItemPos.z = 0;

            Map.MapLevelItem mapCurLevelItem = m_currentLevelItem;
            m_currentLevelItem = mapLevelItem;

            if ( instant )
            {
                m_uiCharacter.transform.localPosition = levelItemPos;
            }
            else
            {
                m_isMoving = true;
                // With SetSpeedBased the 1 is units per second, so longer moves take longer;
                // OutBack overshoots before settling, and OnComplete clears m_isMoving.
                m_uiCharacter.transform.DOLocalMove( levelItemPos, 1f ).SetSpeedBased().SetEase( DG.Tweening.Ease.OutBack ).OnComplete( () =>
                {
                    m_isMoving = false;
                } );
            }
        }

        
    }

}
