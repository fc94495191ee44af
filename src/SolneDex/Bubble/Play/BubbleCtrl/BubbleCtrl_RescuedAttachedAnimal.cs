/*
 * Releases an attached animal when its bubble is removed by another bubble. A bubble with the
 * AttachedAnimal attribute loses it, and a separate AttachedAnimalEntity is spawned at the
 * bubble's position, scaled to the level's current bubble scale. That entity either drops to the
 * bucket under the hang root or flies to the target under the object root. The flying path can
 * also spawn a rescue entity at the same spot. Bubbles without the attribute are left untouched,
 * and the handler returns false in every case.
 */
#region

using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_RescuedAttachedAnimal : MonoBehaviour
    {
        public float m_moveSpeed = 10;

        /// <summary>
        /// Chooses between the bucket drop and the fly-to-target path.
        /// </summary>
        public bool m_dropAnimalOnRescured;

        /// <summary>
        /// Read only on the fly-to-target path.
        /// </summary>
        [SerializeField] private bool m_dropSpineAnimalRescured;

        private BubbleController m_bubbleCtrl;

        private void Start()
        {
            m_bubbleCtrl = GetComponent<BubbleController>();

            m_bubbleCtrl.m_onRemovedByOtherEvent += OnAnimalRescued;
        }


        private bool OnAnimalRescued(BubbleEntity bubble, BubbleType.Type otherBubbleType, float uiDelay)
        {
            if (bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal))
            {
                // Removal goes through the bubble's own m_bubbleCtrl, while the spawn uses this
                // component's controller's bubble factory.
                bubble.m_bubbleCtrl.RemoveAttachedAnimal(bubble);

                AttachedAnimalEntity animalEntity =
                    m_bubbleCtrl.m_bubbleFactory.m_attachedAnimalEntityPrefab.SpawnEntity<AttachedAnimalEntity>();

                float bubbleScale = this.FindObjectOfTypeInCache<GameLevel>().m_curBubbleScale;
                // Only x and y take the level scale; z stays 1. A scale of 0.8 gives (0.8, 0.8,
                // 1).
                animalEntity.m_rootTr.localScale = new Vector3(bubbleScale, bubbleScale, 1);

                if (m_dropAnimalOnRescured)
                {
                    // Parenting with worldPositionStays false and then setting the world position
                    // puts the animal exactly on the bubble, whatever the new parent's transform.
                    animalEntity.m_cachedTr.SetParent(
                        this.FindObjectOfTypeInCache<GameEnv>().m_hangRootTr, false);
                    animalEntity.m_cachedTr.position = bubble.GetRootTransform().position;

                    animalEntity.DropToBucket();
                }
                else
                {
                    animalEntity.m_cachedTr.SetParent(
                        this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr, false);
                    animalEntity.m_cachedTr.position =
                        bubble.GetRootTransform().position;
                    // The local z of -51 is set after the position, so it overrides the z copied
                    // from the bubble.
                    animalEntity.m_cachedTr.SetLocalZ(-51);
                    animalEntity.GotoTargetAndCollect();

                    if (m_dropSpineAnimalRescured)
                    {
                        Vector3 position = bubble.GetRootTransform().position;
                        GameEvent.SpawnRescueEntity(position, false);
                    }
                }
            }

            // Both the attribute path and the plain path return false.
            return false;
        }
    }
}
