/*
 * Tutorial step that highlights one booster in the booster bar and places a hole prefab over it
 * under the highlight root. ShowTutorial stores the item type so StopTutorial can clear the
 * highlight on the same item. StopTutorial destroys the hole, removes the highlight and then runs
 * the base stop.
 */
using UnityEngine;
using UnityEngine.Events;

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

        /// <summary>
        /// Converts the booster's world position to screen space with the main play camera, then
        /// into the local space of the object tagged HighLightRoot. The hole is offset by (-5, 30)
        /// in that space. SetParent with false keeps the prefab's local values, so anchoredPosition
        /// is measured in the root's space.
        /// </summary>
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
