/*
 * Base character whose virtual hooks for shooting, failing and winning do nothing; subclasses such
 * as CatCharacter override them.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play {
    public class MainCharacter : MonoBehaviour {
        public virtual void PlayShooterAnim(bool isShooted) {
        }

        public virtual void PlayFailAnim() {
        }

        public virtual void PlayWinAnim() {
        }
    }
}
