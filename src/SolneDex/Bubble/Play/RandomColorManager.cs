/*
 * Maps a level's logical bubble colors to randomly chosen real colors. Init must run first,
 * because it allocates the arrays indexed up to EndColor that ResetColor clears.
 * SetupColorFromLevel resets, maps the level's used colors, then maps further colors from
 * StartColor onward until randomColors colors are mapped. GetMappedColor returns a stored mapping
 * or draws an unused color without replacement; GetRandomColor picks uniformly among the colors
 * mapped so far.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public sealed class RandomColorManager
    {
        /// <summary>
        /// Real colors not yet assigned. Removing each color as it is drawn keeps two logical
        /// colors from sharing one real color.
        /// </summary>
        List<BubbleColor.Color> m_unmappedColorList = new List<BubbleColor.Color>();

        public BubbleColor.Color[] m_mappedColor { get; private set; }

        /// <summary>
        /// Real colors in the order they were assigned. Only the first m_mappedColorCount entries
        /// are meaningful, since a reset zeroes the count but does not clear this array.
        /// </summary>
        public BubbleColor.Color[] m_mappedColorOrder { get; private set; }

        public int m_mappedColorCount { get; private set; }

        public void Init()
        {
            m_mappedColorOrder = new BubbleColor.Color[(int)BubbleColor.EndColor + 1];
            m_mappedColor = new BubbleColor.Color[(int)BubbleColor.EndColor + 1];
            this.ResetColor();
        }

        public void SetupColorFromLevel(LevelItemFullDefinition levelDef)
        {
            this.ResetColor();
            if (levelDef.usedColors != null && levelDef.usedColors.Length > 0)
            {
                foreach (BubbleColor.Color color in levelDef.usedColors)
                {
                    GetMappedColor(color);
                }
                
                // This writes back into the level definition. For example, three used colors with
                // randomColors 2 raise randomColors to 3.
                levelDef.randomColors = Mathf.Max(levelDef.randomColors, levelDef.usedColors.Length);
            }

            if (levelDef.randomColors > BubbleColor.MAX_BUBBLE_COLOR)
            {
                levelDef.randomColors = BubbleColor.MAX_BUBBLE_COLOR;
            }
                
            
            BubbleColor.Color nextColor = BubbleColor.StartColor;
            // A color that is already mapped returns without raising the count, so the loop just
            // steps past it. For example, if only StartColor+1 is used and randomColors is 3,
            // StartColor is mapped first (count 2), StartColor+1 is skipped, and StartColor+2
            // brings the count to 3.
            while (m_mappedColorCount < levelDef.randomColors)
            {
                this.GetMappedColor(nextColor);
                nextColor = (BubbleColor.Color)((int)nextColor + 1);
           }
        }

        private void ResetColor()
        {
            m_unmappedColorList.Clear();
            for (BubbleColor.Color color = BubbleColor.StartColor; color <= BubbleColor.EndColor; color = (BubbleColor.Color)((int)color + 1))
            {
                this.m_unmappedColorList.Add(color);
            }
            for(int i = 0; i < m_mappedColor.Length;i++)
            {
                m_mappedColor[i] = BubbleColor.Color.None;
            }
            Dest.Math.Util.Shuffle<BubbleColor.Color>(this.m_unmappedColorList);
            m_mappedColorCount = 0;
        }

        public BubbleColor.Color GetRandomColor()
        {
            if (m_mappedColorCount == 0)
            {
                Debug.LogError("GetRandomColor m_mappedColorCount==0");
                return BubbleColor.Color.None;
            }
            // The integer overload's upper bound is exclusive, so the index runs from 0 to
            // m_mappedColorCount-1.
            int index = UnityEngine.Random.Range(0, m_mappedColorCount);
            BubbleColor.Color retColor = m_mappedColorOrder[index];
            return retColor;
        }

    
        public BubbleColor.Color GetMappedColor(BubbleColor.Color color)
        {
            // None stands for any color already in play and creates no new mapping.
            if (color == BubbleColor.Color.None)
            {
                return GetRandomColor();
            }

            if (color > BubbleColor.EndColor)
            {
                Debug.LogError("invalid color " + color);
                return BubbleColor.Color.None;
            }
         
            BubbleColor.Color retColor = this.m_mappedColor[(int)color];
            if (retColor != BubbleColor.Color.None)
            {
                return retColor;
            }
            if (m_unmappedColorList.Count == 0)
            {
                Debug.LogError("Bug");
                return BubbleColor.Color.None;
            }
            int randomIndex = UnityEngine.Random.Range(0, m_unmappedColorList.Count);
            
            retColor = m_unmappedColorList[randomIndex];
            m_unmappedColorList.RemoveAt(randomIndex);
            m_mappedColorOrder[m_mappedColorCount++] = retColor;
            m_mappedColor[(int)color] = retColor;
            return retColor;
        }
    }
}
