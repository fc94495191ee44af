namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Which bubble types take which attribute or effect.
    /// </summary>
    public static class BubbleUtility
    {
        static bool IsColorBubble(BubbleType.Type type)
        {
            return type == BubbleType.Type.RegularBubble || type == BubbleType.Type.ChameleonBubble;
        }

        public static bool IsAnimalType(BubbleType.Type type)
        {
            return type == BubbleType.Type.Grid1AnimalBubble
                || type == BubbleType.Type.Grid3AnimalBubble
                || type == BubbleType.Type.Grid7AnimalBubble;
        }

        /// <summary>The shield booster goes on a regular ammo bubble.</summary>
        public static bool CanAddShield(BubbleType.Type type)
        {
            return type == BubbleType.Type.RegularBubble;
        }

        public static bool CanBeFreeze(BubbleType.Type type)
        {
            return IsColorBubble(type);
        }

        public static bool CanBeCover(BubbleType.Type type)
        {
            return IsColorBubble(type);
        }

        public static bool IsBubbleCanbeDestroyByLavaBubble(BubbleType.Type type)
        {
            return IsColorBubble(type);
        }

        /// <summary>
        /// True for the bubbles a flying fire bubble burns through (the movement destroys them and goes on);
        /// any other bubble stops it.
        /// </summary>
        public static bool CanBubbleBlockFireBubble(BubbleType.Type type)
        {
            return IsColorBubble(type) || type == BubbleType.Type.EmptyBubble;
        }
    }
}
