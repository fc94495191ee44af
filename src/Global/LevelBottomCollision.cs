/*
 * Stops a falling object at the level bottom: when this trigger meets a collider tagged
 * levelBottom and the parent's Rigidbody2D is not moving upward, any onHitLevelBottom handler
 * decides, and the body becomes kinematic unless the handler returns false.
 */
using UnityEngine;

public class LevelBottomCollision : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "levelBottom")
        {
            //freeze object that move down 
            var rg = transform.parent.GetComponent<Rigidbody2D>();

            float dotResult = Vector2.Dot(rg.velocity, Vector2.up);

            // A dot product with up that is zero or less means the body is still or moving down,
            // so objects still rising through the bottom are ignored.
            if (dotResult <= 0)
            {
                bool needStopPhysics = true;
                if (onHitLevelBottom != null)
                {
                    // With several subscribers, a multicast Func returns only the last handler's
                    // result, so only that result decides.
                    needStopPhysics &= onHitLevelBottom(other);
                }

                if (needStopPhysics)
                {
                    //if not, destroy object some where will be not perfect
                    rg.isKinematic = true;
                }

            }

        }
    }

    public event System.Func<Collider2D, bool> onHitLevelBottom;
}
