/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class ChameleonBubbleManager : MonoBehaviour
    {
    }
}
