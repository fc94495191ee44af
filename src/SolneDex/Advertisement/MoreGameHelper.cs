/*
 * Keeps a count of "more game" plays in PlayerPrefs under "AdGameMore", capped at MAX_MORE_COUNT,
 * and refills it one at a time on a 60-second countdown. ConsumeMoreGame takes one play and starts
 * the countdown, and FixedUpdate runs the countdown down and adds a play when it reaches zero.
 * When the app loses focus, the remaining time and a Unix-seconds timestamp are saved and the
 * in-memory timer is cleared. On regaining focus, and at Start, ResumeMoreGameFromData credits the
 * elapsed wall-clock time and grants a refill for each full period that passed. The shared state
 * is m_remainTimeInSecond plus m_isRunning, where a value above zero means a countdown is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace SolneDex.Advertisement
{
    public class MoreGameHelper : MonoBehaviour
    {
        /// <summary>
        /// Seconds left until the next refill; 0 means no countdown, and several methods test "&gt;
        /// 0" to decide whether one is already active.
        /// </summary>
        private float m_remainTimeInSecond = 0;
        private readonly int MAX_MORE_COUNT = 1;
        private readonly int MAX_MORE_TIME = 60;

        /// <summary>
        /// Gates FixedUpdate; it is set together with m_remainTimeInSecond whenever a countdown
        /// starts or stops.
        /// </summary>
        private bool m_isRunning;

        // Send TimeRemain every second callback
        private Action<float> m_timerUpdateCallback;

        // Send when more count change callback
        private Action<int> m_moreGameChangedCallback;

        /// <summary>
        /// Assigned in Awake to the instance that woke last; OnApplicationFocus does nothing while
        /// it is still null.
        /// </summary>
        public static MoreGameHelper Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            InitMoreGame();
        }

        private void OnApplicationFocus(bool focus)
        {
            if (Instance == null)
            {
                return;
            }

            if (focus)
            {
                ResumeMoreGameFromData();
            }
            else
            {
                // SaveData must run before the cancel, because it stores the remaining time only
                // while that is still above zero.
                SaveData();
                ForceCancelMoreGameTimer();
            }
        }

        DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        public int GetMoreGameCount()
        {
            // The default is MAX_MORE_COUNT, so the count starts full when nothing has been stored
            // yet.
            return PlayerPrefs.GetInt("AdGameMore", MAX_MORE_COUNT);
        }

        private void SetMoreGame(int number)
        {
            PlayerPrefs.SetInt("AdGameMore", number);
        }

        private void FullMoreGame()
        {
            // Example: with a stored count of 0 and a cap of 1 this adds 1; at or above the cap it
            // adds nothing.
            int number = MAX_MORE_COUNT - GetMoreGameCount();

            if (number <= 0)
            {
                return;
            }

            AddMoreGame(number);
        }

        public bool ConsumeMoreGame()
        {
            int number = GetMoreGameCount();

            // A count of 0 returns false and leaves storage, timer and callback untouched.
            if (number >= 1)
            {
                SetMoreGame(--number);

                // With the count now below the cap the cancel leaves any countdown alone, and
                // StartTimerIfNeeded starts a 60 s one only if none is running.
                CancelMoreGameTimerIfNeeded();

                StartTimerIfNeeded();

                if (m_moreGameChangedCallback != null)
                {
                    m_moreGameChangedCallback(number);
                }

                return true;
            }

            return false;
        }

        private int AddMoreGameIsLimit(int count)
        {
            // Returns the resulting count, or MAX_MORE_COUNT without storing anything when the
            // count is already exactly at the cap. Example: cap 1, stored 0, count 1 clamps to 1
            // and returns 1.
            int addValueThatIsLimit = MAX_MORE_COUNT - GetMoreGameCount();

            if (addValueThatIsLimit == 0)
            {
                return MAX_MORE_COUNT;
            }

            count = (addValueThatIsLimit < count) ? addValueThatIsLimit : count;

            return AddMoreGame(count);
        }

        private int AddMoreGame(int count)
        {
            int number = GetMoreGameCount();
            number += count;

            SetMoreGame(number);

            // Stops the countdown once the new count reaches the cap; otherwise it starts one if
            // none is active.
            CancelMoreGameTimerIfNeeded();

            StartTimerIfNeeded();

            if (m_moreGameChangedCallback != null)
            {
                m_moreGameChangedCallback(number);
            }

            return number;
        }

        private void StartTimerIfNeeded()
        {
            // An active countdown is never restarted, so repeated consumes do not reset the time
            // left.
            if (m_remainTimeInSecond > 0f)
            {
                return;
            }

            int number = GetMoreGameCount();

            if (number < MAX_MORE_COUNT)
            {
                m_remainTimeInSecond = MAX_MORE_TIME;
                m_isRunning = true;
            }
        }

        private void CancelMoreGameTimerIfNeeded()
        {
            // Unlike ForceCancelMoreGameTimer, this stops the countdown only when the count is at
            // or above the cap.
            if (m_remainTimeInSecond == 0)
            {
                return;
            }

            int number = GetMoreGameCount();

            if (number >= MAX_MORE_COUNT)
            {
                m_isRunning = false;
                m_remainTimeInSecond = 0;
            }
        }

        private void ForceCancelMoreGameTimer()
        {
            if (m_remainTimeInSecond == 0)
            {
                return;
            }

            m_isRunning = false;
            m_remainTimeInSecond = 0;
        }

        private void ResumeMoreGameFromData()
        {
            // An active countdown is kept as is; InitMoreGame zeroes the time first so the first
            // resume is never skipped.
            if (m_remainTimeInSecond > 0f)
            {
                return;
            }

            int number = GetMoreGameCount();

            if (number >= MAX_MORE_COUNT)
            {
                // Here m_remainTimeInSecond is 0, so SaveData writes 0 and "-1", which clears any
                // saved timer.
                SaveData();
                return;
            }
            else if (number < 0)
            {
                number = 0;
                SetMoreGame(number);
            }

            m_remainTimeInSecond = PlayerPrefs.GetFloat("RemainTimeForGameMore", 0f);

            // A saved time outside (0, 60] is replaced by a full period.
            if (m_remainTimeInSecond <= 0f || m_remainTimeInSecond > MAX_MORE_TIME)
            {
                m_remainTimeInSecond = MAX_MORE_TIME;
            }

            long lastTime = (long)(ConvertToDouble(PlayerPrefs.GetString("CurrentSystemTimeGameMore", "-1")));
            float deltaTime = 0f; //  in seconds

            // "-1" marks that no timestamp was saved, and in that case no elapsed time is
            // credited.
            if (lastTime != -1)
            {
                long currentTime = currentTimeSeconds();
                long deltaTimeLong = currentTime - lastTime;

                // If the clock went backwards or less than a second passed, the elapsed time stays
                // 0.
                if (deltaTimeLong > 0)
                {
                    deltaTime = deltaTimeLong; //  in seconds
                }
            }


            int createCount = 0;
            float downTime = m_remainTimeInSecond;

            // Example with cap 1: count 0, 20 s left, 100 s elapsed. The first pass consumes 20 s,
            // leaving 80, and sets createCount to 1. The next pass stops at the cap, the timer
            // stays at 0 and one play is added.
            if (deltaTime >= downTime)
            {
                m_remainTimeInSecond = 0;

                while (true)
                {
                    if (createCount >= (MAX_MORE_COUNT - number))
                        break;

                    if (deltaTime >= downTime)
                    {
                        deltaTime -= downTime;
                        downTime = MAX_MORE_TIME;
                        createCount++;
                    }
                    else
                    {
                        // With a higher cap, leftover time below a full period becomes partial
                        // progress, e.g. 20 s left over gives 40 s remaining.
                        m_remainTimeInSecond = MAX_MORE_TIME - deltaTime;
                        m_isRunning = true;
                        break;
                    }

                    if (deltaTime <= 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                // Less time elapsed than remained, so it is just subtracted, e.g. 50 s left minus
                // 10 s elapsed resumes at 40 s.
                m_remainTimeInSecond -= deltaTime;
                m_isRunning = true;
            }

            if (createCount > 0)
            {
                // AddMoreGame also re-evaluates the timer and fires the count callback after the
                // count changes.
                AddMoreGame(createCount);
            }
        }

        private void InitMoreGame()
        {
            m_remainTimeInSecond = 0;
            ResumeMoreGameFromData();
        }

        private void SaveData()
        {
            // The timestamp lets the next resume measure wall-clock time spent out of focus.
            if (m_remainTimeInSecond > 0)
            {
                PlayerPrefs.SetFloat("RemainTimeForGameMore", m_remainTimeInSecond);
                PlayerPrefs.SetString("CurrentSystemTimeGameMore", currentTimeSeconds().ToString());
            }
            else
            {
                PlayerPrefs.SetFloat("RemainTimeForGameMore", 0f);
                PlayerPrefs.SetString("CurrentSystemTimeGameMore", "-1");
            }
        }

        private void FixedUpdate()
        {
            if (!m_isRunning)
            {
                return;
            }

            // In FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
            float deltaTime = Time.deltaTime;
            m_remainTimeInSecond -= deltaTime;

            if (m_remainTimeInSecond <= 0)
            {
                m_remainTimeInSecond = 0;
                m_isRunning = false;

                // Clamped to the cap; AddMoreGame starts a new countdown if the count is still
                // below it.
                AddMoreGameIsLimit(1);
            }
            else if (m_timerUpdateCallback != null)
            {
                //  need to fire listener

                m_timerUpdateCallback(m_remainTimeInSecond);

            }
        }

        private double ConvertToDouble(string data)
        {
            // TryParse sets the result to 0 on failure, so unparsable text yields 0.
            double outValue = 0f;

            double.TryParse(data, out outValue);

            return outValue;
        }



        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, truncated toward zero.
        /// </summary>
        long currentTimeSeconds()
        {
            return (long)(DateTime.UtcNow - Jan1st1970).TotalSeconds;
        }
    }
}
