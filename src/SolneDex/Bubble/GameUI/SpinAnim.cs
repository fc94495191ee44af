/*
 * Spins its transform about the z axis in FixedUpdate while started; with a positive durationTime
 * it stops after that many seconds, resets the timer and invokes OnCompleted. With isAwakePlay
 * set, Start calls Init and play; otherwise play calls Init itself before starting.
 */
using UnityEngine;
using System;

namespace SolneDex.Bubble.GameUI
{
    public class SpinAnim : MonoBehaviour 
    {
        private Vector3 rotationVector;

        public int rotationSpeed = 300;
        private bool startAnim = false;
        public bool reverseRotate = false;
        public bool isAwakePlay = true;
        private float curDeltaTime = 0;
        public Action OnCompleted;
        public float durationTime;

        void Start()
        {
            if (isAwakePlay)
            {
                Init();
                play();
            }            
        }

        public void play()
        {
            if (!isAwakePlay)
            {
                Init();
            }
            startAnim = true;
        }

        public void stop()
        {
            startAnim = false;
        }

        void FixedUpdate()
        {
            if (startAnim)
            {
                // Step angle is 0.45 × rotationSpeed × deltaTime degrees: 300 at a 0.02 s step
                // gives 2.7, negated when reverseRotate is set.
                transform.Rotate(rotationVector * Time.deltaTime * (reverseRotate ? -1 : 1) * rotationSpeed);

                if (durationTime > 0)
                {
                    curDeltaTime += Time.deltaTime;
                    if (curDeltaTime >= durationTime)
                    {
                        startAnim = false;
                        curDeltaTime = 0;

                        if (OnCompleted != null)
                        {
                            OnCompleted();
                        }
                    }
                }
            }
        }

        internal void Init()
        {
            rotationVector.Set(0, 0, 0.45f);
            startAnim = false;
            // Clearing reverseRotate here means a direction must be set after Init runs.
            reverseRotate = false;
        }
    }
}
