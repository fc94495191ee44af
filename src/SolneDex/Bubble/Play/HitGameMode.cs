/*
 * Defines the HIT game mode. During the base Start it puts a HitGameTarget on the scene's target
 * object, then adds a DragonController. On each game start or restart it enables level scrolling,
 * sets up the target and sets the bubble finder's top search offset to 10.
 */
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Play.Event;
using DG.Tweening;
using UnityEngine;

namespace SolneDex.Bubble.Play {
	// 消消樂遊戲主流程
	public class HitGameMode : GameMode {
		internal DragonController m_dragonController;

		public override GameModeType m_modeType {
			get { return GameModeType.HIT; }
		}

		protected override void OnGameStart(OnGameStartEvent e) {
			base.OnGameStart(e);
			CachedMonoBehavior<PlaySceneSettings>.Instance.IsLevelCanScroll = true;

			m_gameTarget.SetupTarget();

			SetupSearchPoint();
		}

		private void SetupSearchPoint() {
			m_playScene.m_bubbleFinder.m_searchTopOffset = 10;
		}

		protected override void Start() {
			base.Start();
			m_dragonController = gameObject.AddComponent<DragonController>();
		}

		/// <summary>
		/// Called from the base Start just before it subscribes to m_onTargetCompleteEvent, so
		/// m_gameTarget must be assigned here.
		/// </summary>
		protected override void CreateGameTarget() {
			base.CreateGameTarget();
			Transform targetTr = m_playScene.m_gameEnv.m_targetObjectTr;
			m_gameTarget = targetTr.gameObject.AddComponent<HitGameTarget>();
		}
	}
}
