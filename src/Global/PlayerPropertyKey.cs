/*
 * Gathers the string keys under which player settings, map scroll position, story progress and
 * countdown times are stored and read, so writers and readers share one spelling.
 */
using UnityEngine;

public class PlayerPropertyKey
{

    public static readonly string MUSIC_MUTE_KEY = "MusicMuteKey";
    public static readonly string SOUND_EFFECT_MUTE_KEY = "SoundEffectMuteKey";
	public static readonly string MAP_SCROLL_POS_KEY = "MapScrollPosKey";
	public static readonly string GAME_STORY_LINE_KEY = "GameStoryLineKey";
	////体力值倒计时
	public static readonly string HEART_COUNT_DOWN_TIME_KEY = "HeartCountDownTimeKey";
	public static readonly string LUCKRoll_COUNT_DOWN_TIME_KEY = "LuckyRollCountDownTimeKey";
	public static readonly string LUCKRoll_COUNT_DOWN_OVER_KEY = "LuckyRollCountDownOverKey";

	public static readonly string DISCOUNT_INFO_OVERTIME_KEY = "DiscountInfoOverTimeKey";
	public static readonly string DISCOUNT_INFO_COUNTDOWN_KEY = "DiscountInfoCountDownKey";
	/// <summary>
	/// The key text differs from the field name; lookups use the string, so the string is what must
	/// stay stable.
	/// </summary>
	public static readonly string FROM_PUSH_LAUNCHER_KEY = "FromPushTypeKey";

}
