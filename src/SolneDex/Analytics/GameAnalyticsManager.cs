/*
 * A singleton that turns game-side calls into AnalyticsProxy calls. OnEvent reports an EventName
 * member as its identifier text. EntryLevel, PassLevel and FailLevel turn a level number into a
 * "level-N" key before forwarding it. SetPlayerMaxLevel reports the level one above the value it
 * is given. Callers reach it through Singleton<GameAnalyticsManager>.Instance and need no setup
 * call first.
 */
#region

using UnityEngine;
using SolneDex.Bubble.DB;

#endregion

namespace SolneDex.Analytics
{
    public class GameAnalyticsManager : Singleton<GameAnalyticsManager>
    {
		//No.16  进入level+关卡名的使用	x5~x10
		//No.29  通关level+关卡名的使用	x5~x10
		//No.30  失败level+关卡名的使用	X5~X10
		//No.32   玩家当前的等级

		public enum EventName
		{
            // new illustroation
            event_fb_dialog_close,
            event_fb_dialog_login,

            event_open_sid_panel,
            event_sid_challenge_panel,
            event_sid_clk_invite,
            event_sid_clk_rate,
            event_sid_clk_fb_login,
            event_sid_msg_panel,
            event_sig_fb_panel,
            event_fb_first_login,
            event_show_invite_dialog,
            event_show_fb_dialog,
            event_icon_adv_clk,

            // free luck spinner
            event_min_luck_spinner_clk,//really trigger show
            event_clk_free_luck_spinner,//click free button
            event_clk_close_luck_isFree,//close free button
            event_clk_close_luck_onlyopen,//close spinner

            //new illustoration                              
            event_video_dialog_clk_play,
            event_fun_dialog_clk_rate,
            evt_fun_dialog_only_clk_close,
            event_unlock_stage_clk,

            event_start_game_dialog_clk_login,
            event_start_game_dialog_clk_invite,
            event_start_game_open_giftbox,
		}

        // Use this for initialization
        private void Start()
        {

            InitUmengAnalytics();

        }

        public static void SetupDebug(bool debug)
        {


        }

        private void InitUmengAnalytics()
        {
        }

        /// <summary>
        /// name.ToString() yields the member identifier, for example "event_sid_clk_rate". Renaming
        /// an enum member therefore changes the id that is reported.
        /// </summary>
        public void OnEvent(EventName name)
		{

			AnalyticsProxy.OnUserEvent(name.ToString());				
        }


		public void EntryLevel(int levelName)
		{

			// For levelName 7 the key is "level-7". PassLevel and FailLevel build the same format,
			// so entry, pass and fail of one level share a key.
			string lName = string.Format("level-{0}",levelName);
			AnalyticsProxy.EntryLevel(lName);				
        }
		public void PassLevel(int levelName)
		{
			string lName = string.Format("level-{0}",levelName);
			AnalyticsProxy.PassLevel(lName);
		}
		public void FailLevel(int levelName)
		{
			string lName = string.Format("level-{0}",levelName);
			AnalyticsProxy.FailLevel(lName);
		}
		public void BuyPropByCoin(string item, int number, double price)
		{


        }
        public void UseProp(string item, int number, int price)
		{
	
        }

		public void ExtraBonus(double coin, int trigger)
		{

        }
		public void ExtraBonus(string item, int num, double price, int trigger)
		{

        }
		
		public void SetPlayerMaxLevel(int levelName)
		{
			// The increment changes only the local copy of the int, not the caller's value. For
			// example, a max level of 4 is reported as 5.
			levelName++;
			AnalyticsProxy.SetPlayerLevel (levelName);
		}


        public void onProfileSignIn(string ID)
        {
          

        }
        public void onProfileSignIn(string Provider, string ID)
        {

           
        }
    }


	
}
