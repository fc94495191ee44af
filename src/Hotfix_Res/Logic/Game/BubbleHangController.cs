using UnityEngine;
using SolneDex.Bubble.GameDef;

namespace SolneDex.Bubble.Play {
	public class BubbleHangController : MonoBehaviour {

	}
}
