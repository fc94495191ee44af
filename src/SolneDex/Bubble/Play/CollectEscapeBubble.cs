/*
 * Destroys any bubble whose collider enters this trigger; colliders on layers other than the hang
 * layer are logged as errors and ignored.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class CollectEscapeBubble : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.layer != BubbleLayer.HangLayerIndex)
            {
                Debug.LogError("Bug here");
                return;
            }

            // The bubble is found through the BubbleGraphic on the collider or its parents.
            var graphic = other.GetComponentInParent<BubbleGraphic>();
            Debug.LogError("CollectEscapeBubble " + graphic.m_bubbleType);
            graphic.m_bubbleEntity.DestroyBubble();
        }
    }
}
