using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// Asks the player to rate the game in the store; there is no store here, so the request is logged.
    /// </summary>
    public static class HtRating
    {
        public static void ShowRating()
        {
            Debug.Log("HtRating: rating requested, no store to open");
        }
    }
}
