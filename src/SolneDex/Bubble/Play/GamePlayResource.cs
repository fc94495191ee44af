/*
 * Holds sprites and materials assigned in the Inspector for bubble and obstacle visuals, with
 * lookups that map a bubble color to an entry in the color lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
	public class GamePlayResource : MonoBehaviour
	{
		public Sprite m_iceBubbleSprite;
		public Sprite m_punishmentSprite;
		public Sprite m_coverBubbleSprite;
		public Sprite m_shieldSprite;
		public Sprite m_emptyBubbleSprite;
		public Sprite m_t3BubbleSprite;
		public Sprite m_t7BubbleSprite;

		public Sprite m_ghostSprite;
		public Sprite m_woodSprite;
		public Sprite m_damagedWoodSprite;
		public Sprite m_brickSprite;
		public Sprite m_lightSprite;
		public Sprite m_smallBombSprite;
		public Sprite m_blackHoleSprite;
		public Sprite m_goldenStoneSprite1;
		public Sprite m_goldenStoneSprite2;
		public Sprite m_goldenStoneSprite3;
		public Sprite m_tintSprite;
        public Sprite m_attachedAnimalSprite;

        public List<Sprite> m_colorSpriteList;
        
        public List<Material> m_colorMaterialList;
        
        public Sprite GetColorSprite(BubbleColor.Color c)
        {
            if(c == BubbleColor.Color.None)
            {
                Debug.LogError("cannot get sprite for color none");
                return null;
            }
            // The color's integer value minus one is the list index, so value 3 reads element 2;
            // an index past the end logs an error and returns null.
            int index = (int)c - 1;
            if (index >= m_colorSpriteList.Count)
            {
                Debug.LogError("error");
                return null;
            }
            return m_colorSpriteList[index];
        }
        public Material GetColorMaterial(BubbleColor.Color c)
        {
            if (c == BubbleColor.Color.None)
            {
                // For None the last material in the list is returned instead of an error, so the
                // list needs at least one entry.
                return m_colorMaterialList[m_colorMaterialList.Count - 1];
            }
            int index = (int)c - 1;
            if (index >= m_colorMaterialList.Count)
            {
                Debug.LogError("error");
                return null;
            }
            return m_colorMaterialList[index];
        }
	}
}
