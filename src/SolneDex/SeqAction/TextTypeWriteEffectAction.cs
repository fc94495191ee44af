/*
 * Reveals m_content in m_text one character per frame.
 */
namespace SolneDex.SeqAction
{
	using UnityEngine;
	using UnityEngine.UI;

	public class TextTypeWriteEffectAction : BaseSequenceAction
	{
		public Text m_text;
		public float m_speed;
		public string m_content;

		private int _curIndex;

		protected override void OnStart()
		{
			m_text.enabled = true;
			m_text.text = string.Empty;
			_curIndex = 0;
			base.OnStart();
		}
		protected override void OnUpdate(float dt)
		{
			if (_curIndex < m_content.Length)
			{
				m_text.text += m_content[_curIndex++];
			}
			else
			{
				m_isComplete = true;
			}
		}

		protected override void OnComplete()
		{
			// Writing the whole content covers a skip or timeout that stops before the last
			// character.
			m_text.text = m_content;
			base.OnComplete();
		}
	}


}
