namespace SolneDex.Bubble
{
    /// <summary>
    /// The items a player owns or buys: coins, pre-game boosters and in-game boosters.
    /// </summary>
    public class GameItem
    {
        public enum Type
        {
            None,
            Coin,
            ReliveCoin,
            DoubleCoins,
            MagicBottle,
            FireBubble,
            LavaBubble,
            RainbowBuble,
            BombBubble,
            Award10,
            Award8,
            Shield,
            AimingLine,
        }

        public static string ToName(Type type)
        {
            return type.ToString();
        }
    }
}
