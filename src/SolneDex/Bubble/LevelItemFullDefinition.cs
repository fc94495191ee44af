using System;
using SolneDex.Bubble.Play;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// One level as the game plays it.
    /// </summary>
    [Serializable]
    public class LevelItemFullDefinition
    {
        /// <summary>
        /// One bubble of the level's grid: its offset cell (col from the left, row down from the roof row 0;
        /// long rows, the even ones, have 11 columns, the others 10), its type, colour and attributes.
        /// A colour is a level colour, mapped to a random real colour at load; None on a regular bubble is any colour.
        /// </summary>
        [Serializable]
        public class GridCell
        {
            public int col;
            public int row;
            public BubbleType.Type type = BubbleType.Type.RegularBubble;
            public BubbleColor.Color color;
            public BubbleAttrFlagType attr;
        }

        public int m_levelName;
        public int m_episodeName;

        public TargetType m_targetType;

        /// <summary>The shots the player has.</summary>
        public int queue;

        /// <summary>For 1, 2 and 3 stars: the shots that must be left at the win.</summary>
        public int[] starLevel = new int[3];

        /// <summary>The level colours its grid uses.</summary>
        public BubbleColor.Color[] usedColors;

        /// <summary>How many real colours the level plays with (at least the used ones).</summary>
        public int randomColors;

        /// <summary>The offset cell the board turns about (wheel levels).</summary>
        public Vector2Int pivotPoint;

        /// <summary>The boosters offered before the level.</summary>
        public GameItem.Type[] m_gameItems;

        /// <summary>The bubbles of the board, read only by GameLevel.LoadLevel.</summary>
        public GridCell[] m_grid;
    }
}
