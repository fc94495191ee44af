using UnityEngine;
using UnityEngine.Events;
using SolneDex.Bubble.Data;

namespace SolneDex.Bubble.Play
{
    public class InventoryTutorial : BaseTutorial
    {
        [SerializeField]
        CanvasGroup _canvasGroup;

        GameItem.Type _itemType;

        [SerializeField]
        GameObject _holePrefab;

        GameObject _holeGameobject;

        public override TutorialType Type
        {
            get { return TutorialType.Inventory; }
        }

        public override void ShowTutorial()
        {
            base.ShowTutorial();

            GameItem.Type inventoryType = GetInventoryType();
            if (inventoryType == GameItem.Type.None)
            {
                Debug.LogError("invalid tutorial");
                return;
            }

            _itemType = inventoryType;

            var bar = this.FindObjectOfTypeInCache<UIBaseBoosterBar>();
            var item = bar.HighlightItem(inventoryType, true);

            // mask
            _holeGameobject = MaskItem(item);
        }

        GameObject MaskItem(UIBaseBooster item)
        {
            var hole = GameObject.Instantiate(_holePrefab);

            var root = GameObject.FindGameObjectWithTag("HighLightRoot");

            var screenPos = GamePlayScene.Instance.mainCamera.WorldToScreenPoint(item.transform.position);
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(root.transform as RectTransform, screenPos, GamePlayScene.Instance.mainCamera, out localPos);

            hole.transform.SetParent(root.transform, false);
            var rectTransform = hole.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = localPos + new Vector2(-5f, 30f);

            return hole;
        }

        GameItem.Type GetInventoryType()
        {
            return GetBoosterUnlockedAt(m_levelIndex);
        }

        // the booster of the booster bar (not a pre-game one) that the level unlocks, or None
        public static GameItem.Type GetBoosterUnlockedAt(int levelName)
        {
            foreach (var item in ResourceManager.Instance.m_gameItemInfo.m_items)
            {
                if (item.m_unlockLevel == levelName && !item.m_isPreBooster)
                {
                    return item.m_name;
                }
            }
            return GameItem.Type.None;
        }

        public override void StopTutorial()
        {
            GameObject.Destroy(_holeGameobject);

            var bar = this.FindObjectOfTypeInCache<UIBaseBoosterBar>();
            bar.HighlightItem(_itemType, false);

            base.StopTutorial();
        }
    }
}
