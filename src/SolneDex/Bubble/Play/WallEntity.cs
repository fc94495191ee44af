using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// A wall of the play area (layer 20): the left and right walls bounce the ammo, the roof may.
    /// </summary>
    public class WallEntity : MonoBehaviour
    {
        public bool m_canBounce = true;

        public SfxSoundType bounceSoundType;

        public EntityType.WallType m_wallType;

        [SerializeField]
        EdgeCollider2D _edgeCollider2D;

        public EdgeCollider2D m_edgeCollider2D
        {
            get
            {
                if (_edgeCollider2D == null)
                {
                    _edgeCollider2D = GetComponent<EdgeCollider2D>();
                }
                return _edgeCollider2D;
            }
        }
    }
}
