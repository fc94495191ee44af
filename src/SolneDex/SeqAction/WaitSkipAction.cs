/*
 * Does nothing per frame, so it ends only on a skip request or timeout.
 */
namespace SolneDex.SeqAction
{
	public class WaitSkipAction : BaseSequenceAction
	{
		public override void Init(SequenceActionManager am)
		{
			base.Init(am);
			m_isSkipable = true;
		}
	}
}
