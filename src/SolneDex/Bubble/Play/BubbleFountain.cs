/*
 * Drains the shooter's remaining ammo as a fountain: StartFountain starts one coroutine, which
 * loops while the shooter reports a queue count above zero. Each pass takes one bubble, first from
 * the queued ammo and then from the First and Second slots, and launches it from the first slot's
 * position with a random sideways and a fixed upward velocity. IsRunning goes false only once that
 * count is zero.
 */
using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// After a win, the shots left fly up from the turret one by one and fall into the buckets for their score.
    /// </summary>
    public class BubbleFountain : MonoBehaviour
    {
        [SerializeField]
        float m_spawnInterval = 0.1f;

        [SerializeField]
        float m_upSpeed = 8f;

        [SerializeField]
        float m_sideSpeed = 2f;

        public bool IsRunning { get; private set; }

        public void StartFountain()
        {
            // A second call while the loop runs is ignored, so only one coroutine drains the
            // shooter.
            if (IsRunning)
            {
                return;
            }
            IsRunning = true;
            StartCoroutine(FountainCoroutine());
        }

        IEnumerator FountainCoroutine()
        {
            var shooter = this.FindObjectOfTypeInCache<BubbleShooterManager>();
            while (shooter.GetBubbleQueueCount() > 0)
            {
                BubbleEntity bubble = TakeAmmo(shooter);
                if (bubble == null)
                {
                    // a slot is still moving its bubble in
                    yield return null;
                    continue;
                }
                Launch(bubble, shooter.GetFirstSlotPosition());
                shooter.UpdateQueueCountLabel();
                // The queue label is refreshed after each launch; with 0.1 s and 5 shots, the last
                // one leaves about 0.4 s after the first.
                yield return new WaitForSeconds(m_spawnInterval);
            }
            IsRunning = false;
        }

        static BubbleEntity TakeAmmo(BubbleShooterManager shooter)
        {
            // Queued ammo is used up first; only when m_ammoCount is zero are the First then
            // Second slots emptied, and Third is never taken.
            if (shooter.m_ammoCount > 0)
            {
                return shooter.InstanceTopAmmoInQueue();
            }
            foreach (BubbleSlotName name in new[] { BubbleSlotName.First, BubbleSlotName.Second })
            {
                BaseAmmoSlot slot = shooter.GetBubbleAmmoSlot(name);
                if (!slot.IsBusy && slot.m_bubble != null)
                {
                    return slot.ConsumeAmmo();
                }
            }
            return null;
        }

        void Launch(BubbleEntity bubble, Vector2 from)
        {
            BubbleGraphic graphic = bubble.m_bubbleGraphic;
            if (graphic == null)
            {
                // A bubble with no graphic is already taken from the shooter, so it is destroyed
                // without being shown.
                bubble.DestroyBubble();
                return;
            }
            graphic.m_cachedTr.position = new Vector3(from.x, from.y, 0f);
            graphic.m_cachedTr.localScale = Vector3.one;
            // a bubble off the board falls with physics on the hang layer, into the buckets
            bubble.OnBubbleHang();
            if (graphic.m_rigidbody2D != null)
            {
                // With the defaults the bubble leaves at 8 units/s upward and a random sideways
                // speed in [-2, 2]; without a Rigidbody2D it just hangs.
                graphic.m_rigidbody2D.velocity = new Vector2(Random.Range(-m_sideSpeed, m_sideSpeed), m_upSpeed);
            }
        }
    }
}
