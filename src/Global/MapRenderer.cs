/*
 * Data holder for a file path, bounds in map-content space and a sprite renderer.
 */
using UnityEngine;

public class MapRenderer : MonoBehaviour {

    public string m_filePath;

    public Bounds m_boundsInContent;

    public SpriteRenderer m_spriteRenderer;
}
