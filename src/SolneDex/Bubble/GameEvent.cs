/*
 * A static hub of C# events for gameplay. Each On…, Spawn… and Despawn… method raises its matching
 * event with its arguments, synchronously and in subscription order, and does nothing when no
 * handler is attached. Because the events are static, a handler stays attached across scene loads
 * until it removes itself with -=. RescueEntityManager does this in OnDestroy for the handlers it
 * adds in Start. An exception thrown by one handler stops the handlers after it from running.
 */
using UnityEngine;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.DB;

namespace SolneDex.Bubble
{
	static public class GameEvent
	{
		public static event System.Action m_onkernelLoadedEvent;
		public static void OnKernelLoaded()
		{
			// The null check matters: invoking an event with no subscribers would throw
			// NullReferenceException.
			if (m_onkernelLoadedEvent != null)
				m_onkernelLoadedEvent ();
		}

		public static event System.Action<GameItem.Type> m_onGameItemUnlocked;
		public static void OnGameItemUnlocked(GameItem.Type itemType)
		{
			if (m_onGameItemUnlocked != null)
				m_onGameItemUnlocked (itemType);
		}

		
		//连击的技能
		public static event System.Action<int, int> m_onComboChangedEvent;
		public static void OnComboChanged(int oldCount,int newCount)
		{
			if (m_onComboChangedEvent != null)
				m_onComboChangedEvent (oldCount, newCount);
		}

		//queue的改变的event
		public static event System.Action<int> m_onTurretQueueCountChangeEvent;
		public static void OnTurretQueueCountChangeEvent (int oldCount)
		{
			if(m_onTurretQueueCountChangeEvent != null)
				m_onTurretQueueCountChangeEvent(oldCount);
		}

		//超级模式
		//通过这个event call back来不停的调整proportion和velocity
		public static event System.Action<bool,bool,int> m_onSuperModeEvent;
		/// <summary>
		/// Handlers receive both the new and the previous super-mode flag along with a count, so
		/// they can compare the two states.
		/// </summary>
		public static void OnSuperModeChanged(bool isSuperMode,bool lastIsSuperMode,int count)
		{
			if (m_onSuperModeEvent != null)
				m_onSuperModeEvent (isSuperMode,lastIsSuperMode,count);
		}


        public static event System.Action<bool> m_onGameStartEvent;
        /// <summary>
        /// isRestart is passed through to handlers unchanged.
        /// </summary>
        public static void  OnGameStart(bool isRestart)
        {
            if (m_onGameStartEvent != null)
                m_onGameStartEvent(isRestart);
        }




        //玩家点击了booster道具
        public static event System.Action<GameItem.Type,BubbleType.Type,bool> m_onPlayerClickBoosterItem;
        public static void OnPlayerClickBoosterItem(GameItem.Type gameItem,BubbleType.Type bubbleType,bool fromTutorial) 
        {
            if (m_onPlayerClickBoosterItem != null)
                m_onPlayerClickBoosterItem(gameItem, bubbleType, fromTutorial);
        }


		public static event System.Action<BubbleEntity,PlayerBubbleMatchResult> m_onPlayerBubbleMatchWithResultEvent;
		public static void OnPlayerBubbleMatchWithResult(BubbleEntity bubble, PlayerBubbleMatchResult result)
		{
			if (m_onPlayerBubbleMatchWithResultEvent != null)
				m_onPlayerBubbleMatchWithResultEvent(bubble,result);
		}



		public static event System.Action<BubbleEntity> m_onPlayerBubbleAttachedEvent;
		public static void OnPlayerBubbleAttached(BubbleEntity bubbleEntity)
		{
			if (m_onPlayerBubbleAttachedEvent != null)
				m_onPlayerBubbleAttachedEvent(bubbleEntity);
		}

	
			public static event System.Action<BaseGameTarget> m_onGameTargetSetupEvent;
			public static void OnGameTargetSetup(BaseGameTarget target)
			{
				if (m_onGameTargetSetupEvent != null)
					m_onGameTargetSetupEvent(target);
			}


		//Called in the following cases.
		//1.A drag begins or ends.
		//2.A tutorial starts or ends.
		//3.A nuke mode beings or ends.
		//4.The first prior shoot becomes the second,and as first.
		//5.Load a game.
		public static event System.Action<BaseBubbleTurret> m_onTurretDragStateChangeEvent;
		public static void OnTurretDragStateChange(BaseBubbleTurret turret)
		{
			if (m_onTurretDragStateChangeEvent != null)
				m_onTurretDragStateChangeEvent(turret);
		}

		//显示或者隐藏小动物
		public static event System.Action<Vector3,bool> m_spawnGadgetEvent;
		/// <summary>
		/// With no arguments, fromPos is Vector3.zero and fromRandomPos is true, so a bare
		/// SpawnGadget() asks for a random start position.
		/// </summary>
		public static void SpawnGadget(Vector3 fromPos = default(Vector3), bool fromRandomPos = true)
		{
			if (m_spawnGadgetEvent != null)
				m_spawnGadgetEvent (fromPos, fromRandomPos);
		}

		public static event System.Action m_despawnGadgetEvent;
		public static void DespawnGadget()
		{
			if (m_despawnGadgetEvent != null)
				m_despawnGadgetEvent ();
		}


		public static event System.Action<bool> m_gameBackgroundDimEvent;
		public static void GameBackgroundDim(bool isStart)
		{
			if (m_gameBackgroundDimEvent != null)
				m_gameBackgroundDimEvent (isStart);
		}


        //成功，失败后的小动物
        public static event System.Action<Vector3,bool> m_spawnRescueEntityEvent;
        /// <summary>
        /// Unlike SpawnGadget, fromRandomPos defaults to false here. RescueEntityManager then
        /// starts the entity from fromPos itself.
        /// </summary>
        public static void SpawnRescueEntity(Vector3 fromPos, bool fromRandomPos=false)
        {
            if (m_spawnRescueEntityEvent != null)
                m_spawnRescueEntityEvent(fromPos, fromRandomPos);
        }

        public static event System.Action m_despawnRescueEntityEvent;
        /// <summary>
        /// RescueEntityManager handles this by sending one randomly chosen entity out with speed
        /// -1. Each call removes at most one entity.
        /// </summary>
        public static void DespawnRescueEntity()
        {
            if (m_despawnRescueEntityEvent != null)
                m_despawnRescueEntityEvent();
        }




    }

}
