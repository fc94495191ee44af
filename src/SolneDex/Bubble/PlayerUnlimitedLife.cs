using System;

namespace SolneDex.Bubble
{
    /// <summary>
    /// Unlimited lives until a moment kept under GameDataManager.Keys.UnlimitedLifeTime
    /// (UTC seconds since 1970). Nothing in the game grants it, so it stays off.
    /// </summary>
    public class PlayerUnlimitedLife
    {
        public bool IsUnlimitedHealthMode
        {
            get
            {
                float endTime = GameDataManager.Instance.GetFloat(GameDataManager.Keys.UnlimitedLifeTime, 0f);
                double now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                return endTime > now;
            }
        }
    }
}
