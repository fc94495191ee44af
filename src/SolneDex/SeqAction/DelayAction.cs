/*
 * Counts m_delay down by frame time and completes once it reaches zero.
 */
namespace SolneDex.SeqAction
{
	public class DelayAction : BaseSequenceAction
	{
		public float m_delay;

		protected override void OnUpdate(float dt)
		{
			m_delay -= dt;
			if (m_delay <= 0)
			{
				m_isComplete = true;
			}
		}
	}

}
