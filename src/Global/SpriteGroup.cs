/*
 * Applies alpha, sorting layer and sorting order to lists of SpriteRenderers grouped in the
 * Inspector. Each SpriteGroupInfo entry owns one renderer list plus flags. The bulk alpha call
 * honours only the updateAlpha flag, while the index-based calls act on a single entry and ignore
 * the flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteGroup : MonoBehaviour
{
    [SerializeField]
    private List<SpriteGroupInfo> spriteGroups;

    public void SetAllAlpha(float alpha)
    {
        foreach (SpriteGroupInfo sInfo in spriteGroups)
        {
            if (sInfo.updateAlpha)
            {
                SetAlpha(sInfo, alpha);
            }
        }
    }

    /// <summary>
    /// Keeps each renderer's RGB and replaces only alpha; with alpha 0.5 a color (1, 0.2, 0.2, 1)
    /// becomes (1, 0.2, 0.2, 0.5).
    /// </summary>
    public void SetAlpha(SpriteGroupInfo sInfo, float alpha)
    {
        for (int i = 0; i < sInfo.spriteRendererList.Count; i++)
        {
            Color c = sInfo.spriteRendererList[i].color;
            sInfo.spriteRendererList[i].color = new Color(c.r, c.g, c.b, alpha);
        }
    }

    public void SetAlpha(int spriteGroupsIndex, float alpha)
    {
        // An index past the end, or a missing list, makes the call a no-op; with 3 groups, index 3
        // fails the Count < 4 check and returns.
        if (spriteGroups == null || spriteGroups.Count < spriteGroupsIndex+1)
            return;
        SetAlpha(spriteGroups[spriteGroupsIndex], alpha);
    }

    public void SetSortingLayer(int spriteGroupsIndex, string sortingLayer)
    {
        if (spriteGroups == null || spriteGroups.Count < spriteGroupsIndex + 1)
            return;
        for (int i = 0; i < spriteGroups[spriteGroupsIndex].spriteRendererList.Count; i++)
        {
            (spriteGroups[spriteGroupsIndex].spriteRendererList[i]).sortingLayerName = sortingLayer;
        }
    }

    public void SetSortingOrder(int spriteGroupsIndex, int sortingOrder)
    {
        if (spriteGroups == null || spriteGroups.Count < spriteGroupsIndex + 1)
            return;
        for (int i = 0; i < spriteGroups[spriteGroupsIndex].spriteRendererList.Count; i++)
        {
            (spriteGroups[spriteGroupsIndex].spriteRendererList[i]).sortingOrder = sortingOrder;
        }
    }

}

[System.Serializable]
public class SpriteGroupInfo
{
    public string sortingLayer;
    public int sortingOrder;
    public List<SpriteRenderer> spriteRendererList;
    public float alpha = 1f;

    public bool updateAlpha;
    public bool updateSortingLayer;
    public bool updateSortingOrder;
}
