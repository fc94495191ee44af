using UnityEngine;

namespace SolneDex.Leaderboard
{
    /// <summary>
    /// The game's leaderboard (the player's highest level). No player is signed in to a leaderboard
    /// service, so nothing is shown or posted.
    /// </summary>
    public static class LeaderboardsProxy
    {
        public static void showLeaderboardsRequested()
        {
            Debug.Log("Leaderboards: no player signed in, nothing to show");
        }

        public static void pushTotalLevel(int levelName)
        {
            Debug.Log("Leaderboards: no player signed in, level " + levelName + " not posted");
        }
    }
}
