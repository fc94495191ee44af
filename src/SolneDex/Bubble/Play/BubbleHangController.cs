/*
 * Empty component that adds no behavior to its object.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play {
	public class BubbleHangController : MonoBehaviour {

	}
}
