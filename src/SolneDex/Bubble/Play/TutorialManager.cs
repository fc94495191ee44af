/*
 * Scene-wide single instance that picks the tutorial prefab for a level and loads it from
 * Resources under a root transform. It records per-level completion in PlayerPrefs. One tutorial
 * at a time is held in m_curTutorial, and that tutorial's completion event destroys it and hides
 * the root. It also listens for booster clicks and shows a one-time popup per booster type, which
 * the player object remembers.
 */
using UnityEngine;
using SolneDex.UI;
using SolneDex.Bubble;

namespace SolneDex.Bubble.Play
{
    public class TutorialManager : MonoBehaviour
    {
        public static TutorialManager Instance;

        // Use this for initialization
        void Awake()
        {
            // A second manager logs an error and leaves the first as Instance. The duplicate
            // object stays alive and still subscribes to booster clicks in Start.
            if (Instance != null)
            {
                Debug.LogError("bug");
                return;
            }

            Instance = this;

            if(m_rootTr != null)
            {
                m_rootTr.gameObject.SetActive(false);
            }
        }

        void Start()
        {
            GameEvent.m_onPlayerClickBoosterItem += OnPlayerClickInventoryItem;
        }

        private void OnDestroy()
        {
            GameEvent.m_onPlayerClickBoosterItem -= OnPlayerClickInventoryItem;
        }

        public Transform m_rootTr;

        /// <summary>
        /// The prefab path is the enum name, so TutorialType.FirstStart loads
        /// GamePlay/Tutorials/FirstStart. The root is shown, but the tutorial object itself is
        /// returned inactive.
        /// </summary>
        private BaseTutorial LoadTutorialByType(TutorialType type)
        {
            GameObject prefab = Resources.Load<GameObject>(string.Format("GamePlay/Tutorials/{0}", type.ToString()));
            m_curTutorial = Instantiate(prefab).GetComponent<BaseTutorial>();
            m_curTutorial.Initialize();
            m_curTutorial.transform.SetParent(m_rootTr, false);
            // The handler reads the m_curTutorial property rather than a local copy, so it acts on
            // whichever tutorial is current when it fires.
            m_curTutorial.m_onCompleteEvent += delegate()
            {
                Destroy(m_curTutorial.gameObject);
                m_curTutorial = null;
                m_rootTr.gameObject.SetActive(false);
            };

            m_rootTr.gameObject.SetActive(true);

            m_curTutorial.m_levelIndex = CachedMonoBehavior<PlaySceneSettings>.Instance.m_levelName;
            m_curTutorial.gameObject.SetActive(false);

            return m_curTutorial;
        }

        public BaseTutorial m_curTutorial { get; protected set; }

        /// <summary>
        /// Only level 1 maps to a tutorial; every other level returns null. If that tutorial type
        /// is already loaded, the same instance is returned. Completion is written before loading,
        /// so a level's tutorial loads at most once across sessions, even if it is never finished.
        /// </summary>
        public BaseTutorial GetTutorialForLevel(int levelIndex)
        {
            TutorialType type;
            switch (levelIndex)
            {
                case 1:
                    {
                        type = TutorialType.FirstStart;
                    }
                    break;
                default:
                    return null;
            }

            if (m_curTutorial != null && m_curTutorial.Type == type)
            {
                return m_curTutorial;
            }

            if (IsTutorialComplete(levelIndex))
            {
                return null;
            }

            SetTutorialComplete(levelIndex);
            return LoadTutorialByType(type);
        }

        public void SetTutorialComplete(int levelIndex)
        {
            PlayerPrefs.SetInt("Tutorial_" + levelIndex, 1);
        }

        public bool IsTutorialComplete(int levelIndex)
        {
            // PlayerPrefs returns 0 for a missing key, so a level with no saved entry reads as not
            // complete.
            return PlayerPrefs.GetInt("Tutorial_" + levelIndex) != 0;
        }

        public void StopAllTutorials()
        {
            if (m_curTutorial != null)
            {
                m_curTutorial.StopTutorial();
            }
        }

        void OnPlayerClickInventoryItem(GameItem.Type gameItem, BubbleType.Type bubbleType, bool fromTutorial)
        {
            var player = Singleton<Player>.Instance;

            var popupType = GameTypeToTutorialPopupType(gameItem);
            if (popupType != UIPopupNameType.Other && !player.ToturialTypeShowed(popupType))
            {
                Singleton<UIManager>.Instance.ShowPopup(popupType, false);
                player.MarkToturialTypeShowed(popupType);
            }
        }

        UIPopupNameType GameTypeToTutorialPopupType(GameItem.Type gameItem)
        {
            var popupType = UIPopupNameType.Other;
            switch (gameItem)
            {
                case GameItem.Type.AimingLine:
                    popupType = UIPopupNameType.Toturial3;
                    break;
                case GameItem.Type.RainbowBuble:
                    popupType = UIPopupNameType.Toturial5;
                    break;
                case GameItem.Type.Shield:
                    popupType = UIPopupNameType.Toturial4;
                    break;
                case GameItem.Type.BombBubble:
                    popupType = UIPopupNameType.Toturial6;
                    break;
                case GameItem.Type.FireBubble:
                    popupType = UIPopupNameType.Toturial7;
                    break;
            }
            return popupType;
        }
    }
}
