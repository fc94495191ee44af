/*
 * Holds the sprite renderer and animator of the character shown on the map.
 */
using UnityEngine;

namespace SolneDex.Bubble.LevelSelect {
    public class UIMapCharacter : MonoBehaviour {
        public SpriteRenderer m_renderer;
        public Animator m_animator;
    }

}
