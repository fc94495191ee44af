/*
 * A clickable level marker on the map. It holds the collider, renderers and sprites for its
 * locked, unlocked and star looks, and passes pointer clicks to m_onClickedEvent with itself as
 * the argument.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

namespace SolneDex.Bubble.LevelSelect.Map {
    public class UIMapLevelItem : MonoBehaviour, IPointerClickHandler {

        public CircleCollider2D m_collider;

        public SpriteRenderer m_spriteRenderer;

        public Sprite m_spriteLocked;
        public Sprite m_spriteUnlock;
        public Sprite m_spriteStar;

        public TextMeshPro m_levelNameRenderer;

        public MapLevelItem m_mapLevelItem;

        public event System.Action<UIMapLevelItem> m_onClickedEvent;

        public GameObject m_starContainer;
        public SpriteRenderer m_starRendererLeft;
        public SpriteRenderer m_starRendererMiddle;
        public SpriteRenderer m_starRendererRight;

        public void Init() {
            // Clearing the event drops all earlier subscribers, so a reused item should be
            // initialised before new ones are attached.
            m_onClickedEvent = null;
        }

        public void OnPointerClick(PointerEventData eventData) {
            Debug.Log("Click");
            m_onClickedEvent?.Invoke(this);
        }

        public Transform _cacheTr;
        public Transform m_cacheTr {
            get {
                if(_cacheTr == null) {
                    _cacheTr = transform;
                }
                return _cacheTr;
            }
        }
    }

}
