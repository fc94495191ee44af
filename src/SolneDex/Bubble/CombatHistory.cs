/*
 * Keeps a rolling list of at most 50 play results and saves it as JSON with Unity's JsonUtility.
 * Each public method first loads the file, once per object, so records on disk are merged in
 * before any add, write or query. AddCombatInfo only changes memory; WriteToFile must be called to
 * keep the change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolneDex.Bubble.Level;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// The player's latest play results (level, result, play time), kept in
    /// persistentDataPath/CombatHistory.json. Win and lose read result streaks from it.
    /// </summary>
    [Serializable]
    public class CombatHistory
    {
        public enum ResultType
        {
            Lose,
            Victory,
            Surrent,
        }

        [Serializable]
        public class CombatInfo
        {
            public int m_levelName;
            public ResultType m_result;
            public int m_playTimeMs;
        }

        /// <summary>
        /// Past this count the oldest entries are dropped, so the list never holds more than 50.
        /// </summary>
        private const int MAX_RECORD_COUNT = 50;
        private const string FILE_NAME = "CombatHistory.json";

        [SerializeField]
        private List<CombatInfo> m_records = new List<CombatInfo>();

        [NonSerialized]
        private bool m_isLoaded;

        private static string GetFilePath()
        {
            return Path.Combine(Application.persistentDataPath, FILE_NAME);
        }

        private void LoadIfNeeded()
        {
            if (m_isLoaded)
            {
                return;
            }
            // The flag is set before the read, so an empty or missing file is not read again.
            m_isLoaded = true;

            string text = FileIoUtility.ReadFileAsString(GetFilePath());
            if (!string.IsNullOrEmpty(text))
            {
                // FromJsonOverwrite fills this object's serialized fields in place; m_isLoaded is
                // NonSerialized, so the file cannot reset it.
                JsonUtility.FromJsonOverwrite(text, this);
            }
            // The file can leave the list null, so it is rebuilt empty.
            if (m_records == null)
            {
                m_records = new List<CombatInfo>();
            }
        }

        public void AddCombatInfo(int levelName, ResultType result, int playTimeMs)
        {
            LoadIfNeeded();
            m_records.Add(new CombatInfo { m_levelName = levelName, m_result = result, m_playTimeMs = playTimeMs });
            if (m_records.Count > MAX_RECORD_COUNT)
            {
                // With 51 records, RemoveRange(0, 1) drops the single oldest entry at index 0.
                m_records.RemoveRange(0, m_records.Count - MAX_RECORD_COUNT);
            }
        }

        public void WriteToFile()
        {
            // Loading first keeps the records already on disk from being overwritten by an
            // unloaded, empty list.
            LoadIfNeeded();
            FileIoUtility.SaveFile(GetFilePath(), JsonUtility.ToJson(this, true));
        }

        /// <summary>
        /// True when the latest results are at least count times resultType in a row;
        /// results of ignoredType (surrenders) are passed over without breaking the streak.
        /// </summary>
        public bool HasContinueResult(ResultType resultType, int count, ResultType ignoredType)
        {
            LoadIfNeeded();
            int streak = 0;
            // Walks from the newest record back and stops once the streak reaches count. With
            // records Victory, Surrent, Victory and a query for 2 Victories ignoring Surrent, the
            // streak runs 1, unchanged, 2, giving true; a Lose at the end gives false at once. A
            // count of 0 is true even with no records.
            for (int i = m_records.Count - 1; i >= 0 && streak < count; i--)
            {
                ResultType result = m_records[i].m_result;
                if (result == resultType)
                {
                    streak++;
                }
                else if (result != ignoredType)
                {
                    break;
                }
            }
            return streak >= count;
        }
    }
}
