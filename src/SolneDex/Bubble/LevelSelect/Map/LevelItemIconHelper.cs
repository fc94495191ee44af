/*
 * Refreshes one map level icon from its level info: a locked or unlocked sprite, a star row for
 * unlocked levels with at least one star, and a level number shown only when unlocked. SetupStar
 * lays out one, two or three star renderers, each with its own position, tilt and scale.
 */
using UnityEngine;
using SolneDex.Bubble.Level;

namespace SolneDex.Bubble.LevelSelect.Map
{
    public static class LevelItemIconHelper
    {
        public static void SetupUI(UIMapLevelItem mapLevelItem)
        {
            SetupDefaultUI(mapLevelItem);
        }

        static void SetupDefaultUI(UIMapLevelItem levelItemUI)
        {
            // Every value shown is read from the level info on the icon's m_mapLevelItem.
            LevelItemInfo levelItemInfo = levelItemUI.m_mapLevelItem.m_levelItemInfo;
            bool isUnlocked = levelItemInfo.m_status.m_isUnlocked;

            //update sprite
            Sprite spr = isUnlocked ? levelItemUI.m_spriteUnlock : levelItemUI.m_spriteLocked;
            levelItemUI.m_spriteRenderer.sprite = spr;

            //update star
            if (isUnlocked)
            {
                // An unlocked level with zero stars, or any locked level, hides the whole star
                // container.
                if (levelItemInfo.m_status.m_highestStars > 0)
                {
                    levelItemUI.m_starContainer.SetActive(true);
                    SetupStar(levelItemUI, levelItemInfo.m_status.m_highestStars);
                }
                else
                {
                    levelItemUI.m_starContainer.SetActive(false);
                }
            }
            else
            {
                levelItemUI.m_starContainer.SetActive(false);
            }

            //Update level name
            levelItemUI.m_levelNameRenderer.gameObject.SetActive(isUnlocked);
            // The text is set even while hidden, so it is already correct if the level later
            // unlocks.
            levelItemUI.m_levelNameRenderer.text = levelItemUI.m_mapLevelItem.m_levelName.ToString();
        }


        /// <summary>
        /// Counts other than 1, 2 or 3 change nothing. With two stars, the left and middle
        /// renderers sit at x = ±0.15, tilted ±10° and scaled 0.95, and the right renderer is
        /// hidden. The middle renderer therefore moves off centre, unlike in the one- and
        /// three-star layouts.
        /// </summary>
        static void SetupStar(UIMapLevelItem levelItemUI, int starCount)
        {
            if (starCount == 1)
            {
                levelItemUI.m_starRendererMiddle.gameObject.SetActive(true);
                levelItemUI.m_starRendererMiddle.transform.localPosition = Vector3.zero;
                levelItemUI.m_starRendererMiddle.transform.localEulerAngles = Vector3.zero;
                levelItemUI.m_starRendererMiddle.transform.localScale = new Vector3(1f, 1f, 1f);

                levelItemUI.m_starRendererLeft.gameObject.SetActive(false);
                levelItemUI.m_starRendererRight.gameObject.SetActive(false);
            }
            else if (starCount == 2)
            {
                levelItemUI.m_starRendererLeft.gameObject.SetActive(true);
                levelItemUI.m_starRendererLeft.transform.localPosition = new Vector3(-0.15f, -0.02f, 0);
                levelItemUI.m_starRendererLeft.transform.localEulerAngles = new Vector3(0f, 0, 10f);
                levelItemUI.m_starRendererLeft.transform.localScale = new Vector3(0.95f, 0.95f, 1f);

                levelItemUI.m_starRendererMiddle.gameObject.SetActive(true);
                levelItemUI.m_starRendererMiddle.transform.localPosition = new Vector3(0.15f, -0.02f, 0);
                levelItemUI.m_starRendererMiddle.transform.localEulerAngles = new Vector3(0f, 0, -10f);
                levelItemUI.m_starRendererMiddle.transform.localScale = new Vector3(0.95f, 0.95f, 1f);

                levelItemUI.m_starRendererRight.gameObject.SetActive(false);
            }
            else if (starCount == 3)
            {
                // Three stars form an arc: the outer stars sit 0.253 to each side and 0.05 lower,
                // scaled 0.9 and tilted in opposite directions, around a full-size upright centre
                // star.
                levelItemUI.m_starRendererLeft.gameObject.SetActive(true);
                levelItemUI.m_starRendererLeft.transform.localPosition = new Vector3(-0.253f, -0.05f, 0);
                levelItemUI.m_starRendererLeft.transform.localEulerAngles = new Vector3(0f, 0, 10f);
                levelItemUI.m_starRendererLeft.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

                levelItemUI.m_starRendererMiddle.gameObject.SetActive(true);
                levelItemUI.m_starRendererMiddle.transform.localPosition = Vector3.zero;
                levelItemUI.m_starRendererMiddle.transform.localEulerAngles = Vector3.zero;
                levelItemUI.m_starRendererMiddle.transform.localScale = new Vector3(1f, 1f, 1f);

                levelItemUI.m_starRendererRight.gameObject.SetActive(true);
                levelItemUI.m_starRendererRight.transform.localPosition = new Vector3(0.253f, -0.05f, 0);
                levelItemUI.m_starRendererRight.transform.localEulerAngles = new Vector3(0f, 0, -10f);
                levelItemUI.m_starRendererRight.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            }
        }
    }
}
