namespace SolneDex.Bubble.Play.Logic
{
    /// <summary>
    /// Coins earned at the end of a level; the DoubleCoins pre-game booster doubles them.
    /// </summary>
    public static class DoubleCoinHelper
    {
        // one coin for each full SCORE_PER_COIN points
        private const int SCORE_PER_COIN = 1000;
        private const int COINS_PER_STAR = 10;
        // levels give one more coin a star every LEVELS_PER_STAR_BONUS levels
        private const int LEVELS_PER_STAR_BONUS = 10;

        public static int GetWinRewardCoins(int levelName, int score, int stars, bool isDouble)
        {
            int perStar = COINS_PER_STAR + levelName / LEVELS_PER_STAR_BONUS;
            int coins = stars * perStar + GetScoreCoins(score);
            return isDouble ? coins * 2 : coins;
        }

        public static int GetFailRewardCoins(int score, bool isDouble)
        {
            int coins = GetScoreCoins(score);
            return isDouble ? coins * 2 : coins;
        }

        private static int GetScoreCoins(int score)
        {
            return score > 0 ? score / SCORE_PER_COIN : 0;
        }
    }
}
