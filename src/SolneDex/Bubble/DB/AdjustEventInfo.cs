/*
 * Holds the Adjust event token strings as public fields of one shared object, which callers reach
 * through AdjustEventInfo.Instance.
 */
namespace SolneDex.Bubble.DB
{
    /// <summary>
    /// The Adjust event tokens the game sends.
    /// </summary>
    public class AdjustEventInfo
    {
        /// <summary>
        /// The fields are writable strings, so a change made through Instance is seen by every
        /// reader of it.
        /// </summary>
        public static readonly AdjustEventInfo Instance = new AdjustEventInfo();

        public string m_android_Event_Init_Loading = "init_loading";
        public string m_android_Event_Entry_Menu_Scene = "entry_menu_scene";
        public string m_android_Event_Pass_Guid_Level = "pass_guid_level";
        public string m_android_Event_Pass_10_Level_Guid = "pass_10_level_guid";
        public string m_android_Event_Pass_30_Level_Guid = "pass_30_level_guid";
        public string m_android_Event_Passed_Hard_Level = "passed_hard_level";
    }
}
