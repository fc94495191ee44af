/*
 * Shows a generator bubble's state as one of three serialized sprites. It repaints on the paint
 * event. When the BubbleController signals go-to-next, it steps the state in a cycle and repaints.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.BubbleCtrl {
	/// <summary>
	/// Only one of these may sit on an object, so each paint and go-to-next event is handled once.
	/// </summary>
	[DisallowMultipleComponent]
	public class BubbleCtrl_GeneratorBubble : MonoBehaviour {
		BubbleController m_bubbleCtl;

		[SerializeField] Sprite m_spriteState1;
		[SerializeField] Sprite m_spriteState2;
		[SerializeField] Sprite m_spriteState3;

		void Start () {
			m_bubbleCtl = GetComponent<BubbleController>();
			m_bubbleCtl.m_onPaintBubbleEvent += OnPaintBubble;
			m_bubbleCtl.m_ctlGeneratorGoToNextEvent += OnCtrlGeneratorGoToNextState;
		}

		Sprite GetSpriteFromState ( BubbleEntity bubble ) {
			switch (bubble.m_generatorState) {
				case BubbleEntity.GeneratorState.State1: return m_spriteState1;
				case BubbleEntity.GeneratorState.State2: return m_spriteState2;
				case BubbleEntity.GeneratorState.State3: return m_spriteState3;
			}
			// A state outside the three gives a null sprite.
			return null;
		}

		void OnPaintBubble ( BubbleEntity bubble ) {
			var graphic = bubble.m_bubbleGraphic;
			graphic.m_spriteRenderer_1.enabled = true;
			graphic.m_spriteRenderer_1.sprite = GetSpriteFromState(bubble);
		}

		BubbleEntity.GeneratorState GetNextState ( BubbleEntity bubble ) {
			// Adds one to the enum's underlying value, and any result past State3 wraps to State1.
			// So from State3 the cycle restarts at State1.
			var next = bubble.m_generatorState + 1;
			if (next > BubbleEntity.GeneratorState.State3) {
				next = BubbleEntity.GeneratorState.State1;
			}
			return next;
		}

		void OnCtrlGeneratorGoToNextState ( BubbleEntity bubble ) {
			bubble.m_generatorState = GetNextState(bubble);
			// Repaints at once so the sprite matches the new state.
			OnPaintBubble (bubble);
		}
	}
}
