/*
 * Declares an empty MonoBehaviour with no fields, methods or behavior of its own.
 */
using Dest.Math;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class FrogBubbleManager : MonoBehaviour
    {
    }
}
