/*
 * Shows the level goal icon and a current/max counter. When the game announces its target, the
 * icon is chosen from the target's type. On the first announcement the component also subscribes
 * to that target's count-change events. Each change re-reads both counts from the cached
 * BaseGameTarget and replays the pulse animation.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    public class UIGameTarget : MonoBehaviour
    {
        [SerializeField]
        private Image _gameTypeIcon;

        [SerializeField]
        private TextMeshProUGUI _text;

        [SerializeField]
        private Animation _animation;

        public Sprite gameTypeSpriteSave;
        public Sprite gameTypeSpriteHit;
        public Sprite gameTypeSpriteWheel;
        public Sprite gameTypeSpriteClassic;

        // Use this for initialization
        void Start()
        {
            GameEvent.m_onGameTargetSetupEvent += OnGameTargetSetup;
        }

        private void OnDestroy()
        {
            GameEvent.m_onGameTargetSetupEvent -= OnGameTargetSetup;
        }

        bool isEventRegistered;

        void OnGameTargetSetup(BaseGameTarget gameTarget)
        {
            SetupIcon(gameTarget);

            // Later setup events only refresh the icon, so the count handlers are added once and
            // stay attached to the first target announced.
            if (isEventRegistered)
            {
                return;
            }

            isEventRegistered = true;
            gameTarget.m_onCurCollectionCountChangeEvent += OnCurCollectionCountChange;
            gameTarget.m_onMaxCollectionCountChangeEvent += OnMaxCollectionCountChange;
        }

        void OnMaxCollectionCountChange(int count)
        {
            RefreshUI();
        }

        void OnCurCollectionCountChange(int count)
        {
            RefreshUI();
        }

        void SetupIcon(BaseGameTarget target)
        {
            switch (target.m_type)
            {
                case TargetType.Collection:
                    _gameTypeIcon.sprite = gameTypeSpriteClassic;
                    break;
                case TargetType.DestroyDevil:
                    _gameTypeIcon.sprite = gameTypeSpriteHit;
                    break;
                case TargetType.SaveAnimal:
                    _gameTypeIcon.sprite = gameTypeSpriteSave;
                    break;
                case TargetType.SaveGhost:
                    _gameTypeIcon.sprite = gameTypeSpriteWheel;
                    break;
            }
        }

        public void RefreshUI()
        {
            var target = this.FindObjectOfTypeInCache<BaseGameTarget>();
            // Formats the counter as current/max; for example, 3 of 20 collected shows "3/20".
            _text.text = string.Format("{0}/{1}", target.m_curCollectionCount, target.m_maxCollectionCount);
            _animation.Play();
        }

        public Vector3 GetTargetPosition()
        {
            // Returns the icon's world position moved one unit lower on z.
            var pos = _gameTypeIcon.transform.position;
            pos.z -= 1f;
            return pos;
        }
    }
}
