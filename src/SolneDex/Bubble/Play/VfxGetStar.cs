using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The effect of a star won on the score bar (the prefab GamePlayUIManager holds).
    /// </summary>
    public class VfxGetStar : MonoBehaviour
    {
    }
}
