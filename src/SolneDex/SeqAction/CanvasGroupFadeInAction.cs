/*
 * Fades a CanvasGroup from alpha 0 to 1 over m_duration; the tween's completion ends the step.
 */
namespace SolneDex.SeqAction
{
	using UnityEngine;

	using DG.Tweening;

	public class CanvasGroupFadeInAction : BaseSequenceAction
	{
		public CanvasGroup m_canvasGroup;
		public float m_duration;

		protected override void OnUpdate(float dt)
		{
			base.OnUpdate(dt);
		}


		void AnimComplete()
		{
			m_isComplete = true;
		}

		protected override void OnStart()
		{
			m_canvasGroup.alpha = 0.0f;
			m_canvasGroup.DOFade(1.0f, m_duration).OnComplete(AnimComplete);
			base.OnStart();
		}

		protected override void OnComplete()
		{
			// Forcing full alpha and killing the tween covers a skip or timeout that ends the step
			// mid-fade.
			m_canvasGroup.alpha = 1.0f;
			m_canvasGroup.DOKill();
			base.OnComplete();
		}
	}

}
