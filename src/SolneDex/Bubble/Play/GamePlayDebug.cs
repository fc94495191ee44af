/*
 * Draws an on-screen debug panel with immediate-mode GUI that shows live play counters and offers
 * buttons to switch the quality level and to unlock several game items. The GamePlayScene instance
 * is cached in Start and read on every OnGUI call. Until GameState reports Running, only the box
 * and the running flag are drawn.
 */
using Spine.Unity;
using UnityEngine;
using DG.Tweening;


using SolneDex.Bubble.Play.Event;
using System.Collections.Generic;

namespace SolneDex.Bubble.Play
{
	public class GamePlayDebug : MonoBehaviour
	{
		private GamePlayScene gamePlay;

		private void Start()
		{
			gamePlay = GamePlayScene.Instance;
		}

		private void UnlockAllGameItem()
		{
			Player player = this.FindObjectOfTypeInCache<Player>();

			// Unlocks a fixed set of five item types for the Player found in the object cache.
			player.UnlockItem(GameItem.Type.Award10);
			player.UnlockItem(GameItem.Type.BombBubble);
			player.UnlockItem(GameItem.Type.FireBubble);
			player.UnlockItem(GameItem.Type.Shield);
			player.UnlockItem(GameItem.Type.RainbowBuble);
		}

		public void OnGUI()
		{
			bool isStarted = CachedMonoBehavior<GameState>.Instance.m_state == GameState.State.Running;
			GUILayout.BeginArea(new Rect(5, 5, 220, Screen.height - 10), string.Empty, "Box");
			GUILayout.Label("isStarted = " + isStarted);

			// BeginArea must be paired with EndArea on every path, so the early return closes the
			// area first.
			if (!isStarted)
			{
				GUILayout.EndArea();
				return;
			}

			float stockBubbleCount = gamePlay.bubbleTracker.m_stockBubbleCount;
			GUILayout.Label("stockcount = " + stockBubbleCount);
			float comboCount = gamePlay.comboTracker.m_comboCount;
			GUILayout.Label("comboCount = " + comboCount);

			BaseGameTarget baseGameTarget = gamePlay.m_gameMode.m_gameTarget;
			// The collection count is shown only when the current target is a
			// CollectionGameTarget.
			CollectionGameTarget collectionGameTarget = baseGameTarget as CollectionGameTarget;
			if (collectionGameTarget != null)
			{
				int collectCount = collectionGameTarget.m_collectionCount;
				GUILayout.Label("collection count = " + collectCount);
			}

			LinkedList<BubbleEntity> bubbleArray = gamePlay.m_gameLevel.m_bubbleLists;
			int bubbleLogicCount = bubbleArray.Count;
			GUILayout.Label("bubble logic count " + bubbleLogicCount);

			int qualityLevel = QualitySettings.GetQualityLevel();
			GUILayout.Label("QualityLevel is " + qualityLevel);
			string[] qualityNameArray = QualitySettings.names;
			GUILayout.BeginVertical();
			for (int i = 0; i < qualityNameArray.Length; i++)
			{
				if (GUILayout.Button(qualityNameArray[i]))
				{
					// Passing true also applies the expensive quality changes when switching
					// levels.
					QualitySettings.SetQualityLevel(i, true);
				}
            }
            GUILayout.EndVertical();

            if (GUILayout.Button("Unlock All GameItem"))
            {
                UnlockAllGameItem();
            }

            GUILayout.EndArea();
        }
	}

}
