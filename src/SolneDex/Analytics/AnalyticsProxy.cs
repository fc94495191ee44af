/*
 * Forwards analytics calls to a static method of the class named by DEFAULT_PKG_NAME plus
 * CLASS_NAME, through AN_ProxyPool.CallStatic. Each public method passes its own name as the
 * remote method name, along with its one argument.
 */
using UnityEngine;

namespace SolneDex.Analytics
{
	public class AnalyticsProxy
	{
		private const string DEFAULT_PKG_NAME = "com.soldevo.main.lib";
		private const string CLASS_NAME = ".GameDataAnalytics";

		/// <summary>
		/// args is handed on as a params array, so each wrapper's single value arrives as a
		/// one-element array.
		/// </summary>
		private static void CallActivityFunction(string methodName, params object[] args)
		{
		    AN_ProxyPool.CallStatic(DEFAULT_PKG_NAME + CLASS_NAME, methodName, args);
		}


		public static void OnUserEvent(string eventId)
		{
			CallActivityFunction("OnUserEvent", eventId);
		}
		
		public static void EntryLevel(string levelKeyName)
		{
			CallActivityFunction("EntryLevel",levelKeyName);
		}

		public static void PassLevel(string levelKeyName)
		{
			CallActivityFunction("PassLevel",levelKeyName);
		}

		public static void FailLevel(string levelKeyName)
		{
			CallActivityFunction("FailLevel",levelKeyName);
		}

		//游戏是否可以知道玩家等级数据
		public static void SetPlayerLevel(int levelName)
		{
			// The int is passed unchanged; GameAnalyticsManager.SetPlayerMaxLevel has already
			// shifted it by one.
			CallActivityFunction("SetPlayerLevel",levelName);
		}

	}


}
