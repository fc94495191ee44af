/*
 * Handles collection of a bubble by making its physics body kinematic, then playing the collected
 * animation through BubbleAnimationManager with zero delay.
 */
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play.Logic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class CollectableBubble : MonoBehaviour,ICollectable
	{

		#region ICollectable implementation

		public void OnCollected ()
		{
			BubbleEntity bubble = gameObject.GetComponent<BubbleGraphic>().m_bubbleEntity;
			bubble.m_bubbleGraphic.m_rigidbody2D.isKinematic = true;
			this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowCollectedAnimation(bubble,0.0f);		
		}

		#endregion
	}
}
