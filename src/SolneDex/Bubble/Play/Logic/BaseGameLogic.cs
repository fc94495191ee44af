/*
 * Serves as the base for game-logic steps run as TaskManager tasks. Start creates the TaskState
 * and hooks its start and finish callbacks. StartLogic stores the arguments and starts
 * LogicCoroutine. IsRunning reports the task's state. Finishing raises m_onCutSceneFinishEvent
 * with this logic.
 */
using System.Collections;
using SolneDex.Soldevo.System;
using UnityEngine;

namespace SolneDex.Bubble.Play.Logic {
	public abstract class BaseGameLogic : MonoBehaviour {
		public event System.Action<BaseGameLogic> m_onCutSceneFinishEvent;

		protected GameLevel m_gameLevel;
		protected Hashtable m_args;
		protected TaskManager.TaskState m_taskState;

		protected virtual void Start() {
			m_taskState = new TaskManager.TaskState();
			m_taskState.OnStartEvent += OnStart;
			m_taskState.OnFinishedEvent += OnFinish;
			m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>();
		}

		public bool IsRunning { get { return m_taskState.Running; } }
		/// <summary>
		/// Requires Start to have run first, since m_taskState is created there.
		/// </summary>
		public virtual void StartLogic(Hashtable args = null) {
			m_args = args;
			m_taskState.SetCoroutine(LogicCoroutine());
			m_taskState.Start();
		}


		protected virtual IEnumerator LogicCoroutine() {
			yield break;
		}

		protected virtual void OnStart() {
		}

		protected virtual void OnFinish(bool m) {
			if (m_onCutSceneFinishEvent != null) {
				m_onCutSceneFinishEvent(this);
			}
		}

	}
}
