/*
 * Runs the added actions one after another in a single coroutine, each finishing before the next
 * starts, then fires m_eventOnComplete. RunningActionIndex stays -1 while idle, and that value
 * also stops RunActions from starting a second run.
 */
namespace SolneDex.SeqAction
{
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using System;

	public class SequenceActionManager : MonoBehaviour
	{
		public event Action m_eventOnComplete;

		private List<BaseSequenceAction> _actionList = new List<BaseSequenceAction>();

		public void AddAction(BaseSequenceAction action)
		{
			// An action already added or initialised is rejected, so each action is queued only
			// once.
			if (_actionList.Contains(action) || action.m_isInit)
			{ 
				Debug.LogError("error");
				return ;
			}
			action.Init(this);
			_actionList.Add(action);
		}

		public int RunningActionIndex
		{
			get;
			protected set;
		}

		public BaseSequenceAction RunningAction
		{
			get
			{
				return (RunningActionIndex != -1 ? _actionList[RunningActionIndex] : null);
			}
		}

		void Awake()
		{
			Reset();
		}
		public void Reset()
		{
			RunningActionIndex = -1;
			// Reset also drops completion subscribers, so subscribe after calling it.
			m_eventOnComplete = null;
			_actionList.Clear();
		}

		public void RunActions()
		{
			if (RunningActionIndex == -1)
			{
				StartCoroutine(_runAction());
			}
		}

		IEnumerator _runAction()
		{
			for (int i = 0; i < _actionList.Count; ++i)
			{
				RunningActionIndex = i;
				var action = _actionList[i];
				yield return StartCoroutine(action.RunWrapper());
			}
			if (m_eventOnComplete != null)
			{
				m_eventOnComplete();
			}
			// Reset only after the completion event, so a handler that calls RunActions is
			// ignored.
			RunningActionIndex = -1;
		}
	}
}
