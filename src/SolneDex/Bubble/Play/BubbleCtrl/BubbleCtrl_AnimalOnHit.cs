/*
 * Raises the animal-rescued event through the BubbleController after a player bubble hit. If
 * targetBubble is a fire bubble, animal-type bubbles and bubbles with an attached animal are
 * rescued. For any other targetBubble, only empty bubbles carrying an attached animal are rescued.
 */
using UnityEngine;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_AnimalOnHit : MonoBehaviour {
		
		BubbleController m_bubbleCtrl;

		void Start () {
			m_bubbleCtrl = GetComponent<BubbleController>();
			m_bubbleCtrl.m_onHitByPlayerBubbleEvent += OnHitByPlayerBubble;
		}

		void OnHitByPlayerBubble ( BubbleEntity bubble, BubbleEntity targetBubble ) {
			if(targetBubble.m_bubbleType == BubbleType.Type.FireBubble)
			{
				if (BubbleUtility.IsAnimalType(bubble.m_bubbleType) || bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal) )
				{
					m_bubbleCtrl.TriggerAnimalRescuedEvent ( bubble );
				}
			}
			else if(bubble.m_bubbleType == BubbleType.Type.EmptyBubble 
			        &&bubble.HasAttr(BubbleAttrFlagType.AttachedAnimal))
			{
				m_bubbleCtrl.TriggerAnimalRescuedEvent ( bubble );
			}
		}
	}
}
