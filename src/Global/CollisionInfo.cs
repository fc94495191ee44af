/*
 * Records the last collision details for a bubble and launches it by enabling its Rigidbody2D
 * physics and applying the given velocity as one impulse, keeping that velocity.
 */
using UnityEngine;

public class CollisionInfo : MonoBehaviour
{
    public GameObject hitTarget;
    public Vector2 relativeVelocity;
    public Vector2 contactPoint;

    public Vector2 originalVeclotiy;

    /// <summary>
    /// Clears only the collision fields; originalVeclotiy keeps the last launch velocity.
    /// </summary>
    public void reset()
    {
        hitTarget = null;
        relativeVelocity = Vector2.zero;
        contactPoint = Vector2.zero;
    }

    public void shootBubble(Vector2 velocity)
    {
        originalVeclotiy = velocity;
        Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
        rigidbody.simulated = true;
        rigidbody.isKinematic = false;
        rigidbody.AddForce(velocity, ForceMode2D.Impulse);
    }
}
