/*
 * Base class for one step in a SequenceActionManager queue. The manager calls Init when the action
 * is added, then runs RunWrapper as a coroutine. RunWrapper calls OnStart, then OnUpdate each
 * frame until a subclass sets m_isComplete, a skip is requested or the timeout passes, and finally
 * OnComplete.
 */
namespace SolneDex.SeqAction
{
	using UnityEngine;
	using System.Collections;
	using System;

	public abstract class BaseSequenceAction
	{
		public event Action m_eventOnStart;
		public event Action m_eventOnComplete;

		public bool m_isComplete { get; protected set; }
		public bool m_isInit { get; protected set; }
		public bool m_isSkipable { get; set; }
		public bool IsSkipRequest
		{
			get { return _isSkipRequest; } 
			// Writes are ignored while the action is not skipable.
			set
			{
				if (m_isSkipable)
					_isSkipRequest = value;
			}
		}
		protected bool _isSkipRequest;

		public float m_timeOutDuration { get; set; }
		public float m_elapsedTime { get; protected set; }
		public SequenceActionManager m_actionManager { get; protected set; }

		public virtual void Init(SequenceActionManager am)
		{
			m_actionManager = am;
			m_isInit = true;
			_isSkipRequest = false;
			m_timeOutDuration = 0.0f;
			m_elapsedTime = 0.0f;
			m_isSkipable = true;
		}

		protected virtual void OnStart()
		{
			if (m_eventOnStart != null)
				m_eventOnStart();
		}

		protected virtual void OnUpdate(float dt)
		{
			
		}

		protected virtual void OnComplete()
		{
			if (m_eventOnComplete != null)
				m_eventOnComplete();
		}

		public IEnumerator RunWrapper()
		{
			OnStart();
			while (!m_isComplete && !IsSkipRequest)
			{
				OnUpdate(Time.deltaTime);
				m_elapsedTime += Time.deltaTime;
				// A timeout of zero means no limit.
				if (m_timeOutDuration != 0 && m_elapsedTime > m_timeOutDuration)
				{
					m_isComplete = true;
					break;
				}
				yield return null;
			}

			// A positive timeout also sets a minimum length: with a 2 s timeout, an action that
			// finishes at 0.5 s waits 1.5 s more unless it is skipped.
			if (!IsSkipRequest && m_timeOutDuration > 0 && m_elapsedTime < m_timeOutDuration)
			{
				yield return new WaitForSeconds(m_timeOutDuration - m_elapsedTime);
			}
			OnComplete();
		}
	}

}
