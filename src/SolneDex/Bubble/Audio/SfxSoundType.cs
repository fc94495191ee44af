namespace SolneDex.Bubble.Audio
{
    /// <summary>
    /// The sound effects; each name is its Fabric event. AudioManager caches the names of 1..68; 0 names no event.
    /// </summary>
    public enum SfxSoundType
    {
        Sfx_Generic_Button_1 = 1,
        Sfx_Generic_Button_2,
        Sfx_Show_Dialog,
        Sfx_Game_Lose,
        Sfx_Bubble_Hit,
        Sfx_Bubble_Swipe,
        sfx_bubble_shoot,
        Sfx_Fire_Shoot,
        Sfx_Match_Fail,
        Sfx_Match_Success_Few,
        Sfx_Match_Success_Medium,
        Sfx_Match_Success_Large,
        Sfx_Explosion,
        Sfx_Lightning,
        Sfx_Wood_Break,
        Sfx_Award_Bubble,
        Sfx_Collect_Diamon,
        Sfx_Generate_Bubble,
        Sfx_BlackHole_Absorb,
        Sfx_Skill_Assimilate,
        Sfx_Dragon_Fly,
        Sfx_DragonFly_Bounce_1,
        Sfx_DragonFly_Bounce_2,
        Sfx_DragonFly_Bounce_3,
        sfx_cheerup_good,
        sfx_cheerup_great,
        sfx_cheerup_wonderful,
        sfx_cheerup_exciting,
        Sfx_Game_Win,
        End,
    }
}
