/*
 * Loads the level and episode catalogue from a Resources asset and pairs each entry with a
 * progress record. Each record is read from a JSON file under the persistent data path, or created
 * fresh when none is found. Unlock state and star and pass totals are then kept consistent between
 * levels and episodes. Awake builds the two file-path patterns, and Start launches a coroutine
 * that fills the episode list, then the level list, then repairs unlock state and recomputes
 * episode totals. Levels and episodes are addressed by 1-based names mapped to array index name -
 * 1. Every change is applied in memory and written back as one JSON file per record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SolneDex.Bubble.Level
{
    /// <summary>
    /// Singleton that owns all level and episode progress. Its lookups index the arrays directly,
    /// so they assume the loading coroutine has filled them.
    /// </summary>
    public class LevelManager : Singleton<LevelManager>
    {
        /// <summary>
        /// One entry per level in header order, where index i holds level name i + 1. It stays null
        /// until loading reaches the level pass.
        /// </summary>
        public LevelItemInfo[] m_levelItemInfoList { get; private set; }
        /// <summary>
        /// One entry per episode in header order, where index i holds episode name i + 1.
        /// </summary>
        public EpisodeInfo[] m_episodeInfoList { get; private set; }

        /// <summary>
        /// Set true only as the coroutine's last step, after unlock repair. It stays false if the
        /// header is missing or has no levels.
        /// </summary>
        public bool m_levelInfoIsLoaded { get; private set; }

        /// <summary>
        /// Highest unlocked level name. It starts at 1, is raised by loading and UnLockLevel, and
        /// is lowered only by the reset at the start of the level pass.
        /// </summary>
        public int m_lastUnlockLevelName { get; private set; }

        /// <summary>
        /// Format pattern of the form &lt;persistentDataPath&gt;/LevelStatus/LS_{0}.bin, where {0}
        /// is the level name. The files hold JSON text despite the extension.
        /// </summary>
        private string m_persistentLevelStatusFolderPattern;
        private string m_persistentEpisodeStatusFolderPattern;


        private void Awake()
        {
            m_levelInfoIsLoaded = false;

            String levelStatusFolder = Application.persistentDataPath;
            m_persistentLevelStatusFolderPattern = Path.Combine(levelStatusFolder, "LevelStatus");
            // The folder is created before the file-name pattern is appended, so CreateDirectory
            // gets only the folder; it does nothing if the folder already exists.
            Directory.CreateDirectory(m_persistentLevelStatusFolderPattern);
            m_persistentLevelStatusFolderPattern = Path.Combine(m_persistentLevelStatusFolderPattern, "LS_{0}.bin");

            String episodeStatusFolder = Application.persistentDataPath;
            m_persistentEpisodeStatusFolderPattern = Path.Combine(episodeStatusFolder, "EpisodeStatus");
            Directory.CreateDirectory(m_persistentEpisodeStatusFolderPattern);
            m_persistentEpisodeStatusFolderPattern = Path.Combine(m_persistentEpisodeStatusFolderPattern, "ES_{0}.bin");

            // level 1 is always unlocked
            m_lastUnlockLevelName = 1;
        }

        // Use this for initialization
        void Start()
        {
            // Loading is spread over frames, so other components must check m_levelInfoIsLoaded
            // rather than assume the lists exist once Start has run.
            LoadLevelInfo();
        }


        private void LoadLevelInfo()
        {
            StartCoroutine(LoadLevelInfoCoroutine());
        }

        /// <summary>
        /// Yields once before reading the header, once after the episodes, after every 50 levels
        /// and once before the repair steps. Episodes are built before levels because the later
        /// steps look up each level's episode by name.
        /// </summary>
        private IEnumerator LoadLevelInfoCoroutine()
        {
            yield return null;

            var levelHeader = Resources.Load<LevelHeaderScriptableObject>("LevelData/LevelHeader");
            if (levelHeader == null)
            {
                Debug.LogError("Cannot load level header");
                yield break;
            }


            // An empty level list also aborts. In both abort cases m_levelInfoIsLoaded stays
            // false.
            if (levelHeader.m_levels.Length == 0)
            {
                Debug.LogError("No level in level header");
                yield break;
            }

            m_episodeInfoList = new EpisodeInfo[levelHeader.m_episodes.Length];
            for (int i = 0; i < levelHeader.m_episodes.Length; i++)
            {
                EpisodeInfo episodeInfo = new EpisodeInfo();
                m_episodeInfoList[i] = episodeInfo;
                episodeInfo.m_episodeName = i + 1; // level name is start to one
                episodeInfo.m_episodeDefinition = levelHeader.m_episodes[i];
                // A missing or unreadable file gives null, and then a default record holding only
                // the name is used. That default is not saved here.
                episodeInfo.m_episodeStatus = GetEpisodeStatusFromDisk(episodeInfo.m_episodeName);
                if (episodeInfo.m_episodeStatus == null)
                {
                    episodeInfo.m_episodeStatus = CreateDefaultEpisodeStatus(episodeInfo.m_episodeName);

                }
            }


            yield return null;

            // reset variable
            m_lastUnlockLevelName = 1;

            m_levelItemInfoList = new LevelItemInfo[levelHeader.m_levels.Length];
            for (int i = 0; i < levelHeader.m_levels.Length; i++)
            {
                LevelItemInfo itemInfo = new LevelItemInfo();
                m_levelItemInfoList[i] = itemInfo;
                itemInfo.m_levelName = i + 1; // level name is start to one
                itemInfo.m_definition = levelHeader.m_levels[i];
                itemInfo.m_status = GetLevelItemStatusFromDisk(itemInfo.m_levelName);

                if (itemInfo.m_status == null)
                {
                    itemInfo.m_status = CreateDefaultLevelItemStatus(itemInfo.m_levelName);

                }

                // Tracks the highest unlocked level found on disk. For example, files with levels
                // 1 to 7 and level 12 unlocked give 12, and EnsureLevelIsUnlock later fills the
                // gap.
                if (itemInfo.m_status.m_isUnlocked)
                {
                    m_lastUnlockLevelName = Mathf.Max(m_lastUnlockLevelName, itemInfo.m_levelName);
                }

                // True at i = 49, 99, ..., so a yield follows every 50th level and a large
                // catalogue does not stall a single frame.
                if (i % 50 == 49)
                {
                    yield return null;
                }
            }

            // Update even episode is not unlock, you still cand update current level status while playing

            yield return null;

            // Order matters here. Levels are unlocked first, then episode totals are recomputed
            // from the level records, which overwrites the counts UnLockLevel added. Only after
            // that can EnsureEpisodeIsUnlock read m_isAllLevelPass.
            EnsureLevelIsUnlock();

            // Episode names are 1-based, hence i runs from 1 to the episode count inclusive.
            for (int i = 1; i <= levelHeader.m_episodes.Length; i++)
            {
                UpdateEpisodeStatusFromLevelStatus(i);
            }

            EnsureEpisodeIsUnlock();

            // Loading is done here
            m_levelInfoIsLoaded = true;
        }
        #region Episode is unlock status

        /// <summary>
        /// Recomputes an episode's totals from scratch over its level range, start inclusive and
        /// end exclusive. Stars and passes count only for unlocked levels, while any level without
        /// a win, locked or not, clears all-passed. Example: range 4..7 with level 4 unlocked (3
        /// stars, 1 win), level 5 unlocked (2 stars, no win) and level 6 locked gives stars 5,
        /// unlocked 2, passed 1, and both all-flags false.
        /// </summary>
        public void UpdateEpisodeStatusFromLevelStatus(int episodeName)
        {
            int starCount = 0;
            int unlockLevelCount = 0;
            bool isAllLevelUnlock = true;
            bool isAllLevelPass = true;
            int passLevelCount = 0;


            EpisodeInfo episodeInfo = GetEpisodeInfo(episodeName);


            for (int levelName = episodeInfo.m_episodeDefinition.m_levelNameStart; levelName < episodeInfo.m_episodeDefinition.m_levelNameEnd; levelName++)
            {

                LevelItemStatus levelStatus = GetLevelStatus(levelName);
                if (levelStatus.m_isUnlocked)
                {
                    unlockLevelCount++;
                    starCount += levelStatus.m_highestStars;

                    if (levelStatus.m_winCount > 0)
                    {
                        passLevelCount++;
                    }
                }
                else
                {
                    isAllLevelUnlock = false;
                }

                if (levelStatus.m_winCount <= 0)
                {
                    isAllLevelPass = false;
                }
            }

            // Only these five fields are overwritten; unlock and cost fields stay as they were,
            // and nothing is saved to disk here.
            episodeInfo.m_episodeStatus.m_isAllLevelUnlocked = isAllLevelUnlock;
            episodeInfo.m_episodeStatus.m_starCount = starCount;
            episodeInfo.m_episodeStatus.m_unlockedLevelCount = unlockLevelCount;
            episodeInfo.m_episodeStatus.m_isAllLevelPass = isAllLevelPass;
            episodeInfo.m_episodeStatus.m_passLevelCount = passLevelCount;


        }




        /// <summary>
        /// Unlocks and saves every level from 1 to m_lastUnlockLevelName, plus the episode of each
        /// one, closing any gap in the disk data. For example, if level 12 is unlocked, levels 1 to
        /// 11 become unlocked too.
        /// </summary>
        private void EnsureLevelIsUnlock()
        {
            for (int i = 1; i <= m_lastUnlockLevelName; i++)
            {
                LevelItemInfo levelInfo = GetLevelInfo(i);
                if (!levelInfo.m_status.m_isUnlocked)
                {
                    levelInfo.m_status.m_isUnlocked = true;
                    SaveLevelItemStatus(levelInfo.m_status);
                }

                // make sure that episode which contains that level is unlock
                EpisodeInfo episodeInfo = GetEpisodeInfo(levelInfo.m_definition.m_episodeName);
                if (!episodeInfo.m_episodeStatus.m_isUnlock)
                {
                    // Update and save
                    episodeInfo.m_episodeStatus.m_isUnlock = true;
                    SaveEpisodeStatus(episodeInfo.m_episodeStatus);
                }
            }

            // check last unlock level because it can be pass
            LevelItemInfo lastUnlockLevelInfo = GetLevelInfo(m_lastUnlockLevelName);
            // When the highest unlocked level already has a win, the next level is tried with zero
            // coins. This succeeds only for a level with no coin or time cost, or whose timer has
            // run out; past the last level it returns false.
            if (lastUnlockLevelInfo.m_status.m_winCount > 0)
            {
                int nextLevelName = m_lastUnlockLevelName + 1;
                UnLockLevel(nextLevelName, 0);
            }
        }

        /// <summary>
        /// Walks the episodes in order, carrying the previous one. An episode becomes unlocked if
        /// it is the first, if all its own levels are passed, or if the previous episode has all
        /// levels passed. Only the last case also unlocks the episode's first level, and each
        /// changed episode is saved once.
        /// </summary>
        private void EnsureEpisodeIsUnlock()
        {
            EpisodeInfo lastEpisodeInfo = null;

            for (int i = 1; i <= m_episodeInfoList.Length; i++)
            {
                EpisodeInfo info = m_episodeInfoList[i - 1];
                bool dirty = false;

                if (!info.m_episodeStatus.m_isUnlock)
                {
                    // episode name start with one
                    if (info.m_episodeName == 1 || info.m_episodeStatus.m_isAllLevelPass)
                    {
                        info.m_episodeStatus.m_isUnlock = true;
                        dirty = true;
                    }
                }

                if (!info.m_episodeStatus.m_isUnlock)
                {
                    if (lastEpisodeInfo != null)
                    {
                        if (lastEpisodeInfo.m_episodeStatus.m_isAllLevelPass)
                        {
                            info.m_episodeStatus.m_isUnlock = true;
                            // The episode is already marked unlocked at this point, so UnLockLevel
                            // does not call UnLockEpisode again. The level itself still follows
                            // the coin and time rules.
                            UnLockLevel(info.m_episodeDefinition.m_levelNameStart, 0);
                            dirty = true;
                        }
                    }
                }

                if (dirty)
                {
                    SaveEpisodeStatus(info.m_episodeStatus);
                }

                // The previous episode is recorded whether or not it changed, so the check only
                // ever looks one episode back.
                lastEpisodeInfo = info;
            }
        }

        private LevelItemStatus CreateDefaultLevelItemStatus(int levelName)
        {
            LevelItemStatus status = new LevelItemStatus();
            status.m_levelName = levelName;
            return status;
        }

        /// <summary>
        /// Returns null when the file is absent or FileIoUtility gives null text, so the caller
        /// falls back to a default record.
        /// </summary>
        LevelItemStatus GetLevelItemStatusFromDisk(int levelName)
        {
            string path = String.Format(m_persistentLevelStatusFolderPattern, levelName);
            if (!File.Exists(path))
            {
                return null;
            }

            var text = FileIoUtility.ReadFileAsString(path);

            if (text == null)
            {
                return null;
            }

            return JsonUtility.FromJson<LevelItemStatus>(text);
        }

        public void SaveLevelItemStatus(LevelItemStatus status)
        {
            string path = String.Format(m_persistentLevelStatusFolderPattern, status.m_levelName);
            // Writes pretty-printed JSON, replacing any earlier record for the same level name.
            FileIoUtility.SaveFile(path, JsonUtility.ToJson(status, true));
        }

        private EpisodeStatus CreateDefaultEpisodeStatus(int episodeName)
        {
            EpisodeStatus status = new EpisodeStatus();
            status.m_episodeName = episodeName;
            return status;
        }

        private EpisodeStatus GetEpisodeStatusFromDisk(int episodeName)
        {
            string path = String.Format(m_persistentEpisodeStatusFolderPattern, episodeName);
            if (!File.Exists(path))
            {
                return null;
            }

            var text = FileIoUtility.ReadFileAsString(path);

            if (text == null)
            {
                return null;
            }

            return JsonUtility.FromJson<EpisodeStatus>(text);
        }

        private void SaveEpisodeStatus(EpisodeStatus episode)
        {
            string path = String.Format(m_persistentEpisodeStatusFolderPattern, episode.m_episodeName);
            FileIoUtility.SaveFile(path, JsonUtility.ToJson(episode, true));
        }
        #endregion
        /// <summary>
        /// Maps the 1-based name to index name - 1. It returns null for 0, for negatives and for
        /// names past the last episode.
        /// </summary>
        public EpisodeInfo GetEpisodeInfo(int episodeName)
        {
            if (episodeName <= 0 || episodeName > m_episodeInfoList.Length)
            {
                return null;
            }

            return m_episodeInfoList[episodeName - 1];
        }



        /// <summary>
        /// An already unlocked level returns true without changes. Otherwise the unlock paths are
        /// tried in order: paying at least the coin price when there is one, a timed level whose
        /// remaining time has reached zero, or a level with neither cost. Example: a 50-coin level
        /// unlocks with 50 or 60 and stores the amount, while 40 falls through to the later checks.
        /// </summary>
        public bool UnLockLevel(int levelName, int coinToUnlock = 0)
        {
            LevelItemInfo levelInfo = GetLevelInfo(levelName);
            if (levelInfo == null)
            {
                return false;
            }

            if (levelInfo.m_status.m_isUnlocked)
            {
                return true;
            }

            if (levelInfo.m_definition.m_coinToUnlock > 0 && coinToUnlock >= levelInfo.m_definition.m_coinToUnlock)
            {
                // Unclock with coin
                levelInfo.m_status.m_isUnlocked = true;
                levelInfo.m_status.m_coinUsedToUnlocked = coinToUnlock;
            }
            else if (levelInfo.m_definition.m_timeToUnlock > 0 && levelInfo.m_status.m_timeLeftToUnlock <= 0)
            {
                // Unclock with time
                levelInfo.m_status.m_isUnlocked = true;
            }
            else if (levelInfo.m_definition.m_coinToUnlock == 0 && levelInfo.m_definition.m_timeToUnlock == 0)
            {
                // force unlock
                levelInfo.m_status.m_isUnlocked = true;
            }
            else
            {
                return false;
            }

            // Keeps m_lastUnlockLevelName at the maximum unlocked name, which EnsureLevelIsUnlock
            // relies on.
            if (levelName > m_lastUnlockLevelName)
            {
                m_lastUnlockLevelName = levelName;
            }
            SaveLevelItemStatus(levelInfo.m_status);

            // The owning episode's count is raised in memory but not saved here. A locked owning
            // episode is unlocked through UnLockEpisode, which does save it.
            EpisodeStatus episode = GetEpisodeInfo(levelInfo.m_definition.m_episodeName).m_episodeStatus;
            episode.m_unlockedLevelCount++;

            if (!episode.m_isUnlock)
            {
                UnLockEpisode(levelInfo.m_definition.m_episodeName, 0, 0);
            }


            return true;
        }

        /// <summary>
        /// Returns false for unknown, already unlocked or TBC-marked episodes, so false does not
        /// only mean a failed payment. Otherwise it records the coin and time spent and saves the
        /// episode.
        /// </summary>
        public bool UnLockEpisode(int episodeName, float withTime, int withCoin = 0)
        {
            EpisodeInfo episodeInfo = GetEpisodeInfo(episodeName);
            if (episodeInfo == null)
            {
                return false;
            }

            if (episodeInfo.m_episodeStatus.m_isUnlock)
            {
                return false;
            }

            if (episodeInfo.m_episodeDefinition.m_isTBC)
            {
                Debug.LogError("Cannot unlock level marked with TBC");
                return false;
            }

            episodeInfo.m_episodeStatus.m_isUnlock = true;
            episodeInfo.m_episodeStatus.m_coinUsedToUnlocked = withCoin;
            episodeInfo.m_episodeStatus.m_timeUsedToUnlocked = withTime;

            SaveEpisodeStatus(episodeInfo.m_episodeStatus);

            return true;
        }







        /// <summary>
        /// Reads the full definition from a Resources asset named after the level; level 12, for
        /// example, reads LevelData/Level_12.
        /// </summary>
        public LevelItemFullDefinition LoadLevel(int levelName)
        {
            var asset = Resources.Load<LevelItemFullDefinitionScriptableObject>("LevelData/Level_" + levelName);

            return asset.m_level;

        }


        /// <summary>
        /// Returns the highest unlocked episode name, or 1 when none is unlocked.
        /// </summary>
        public int GetLastUnlockedEpisodeName()
        {
            int lastUnlockEpisode = 1;

            for (int i = 0; i < m_episodeInfoList.Length; i++)
            {
                EpisodeInfo info = m_episodeInfoList[i];
                if (!info.m_episodeStatus.m_isUnlock)
                {
                    continue;
                }

                lastUnlockEpisode = Mathf.Max(lastUnlockEpisode, info.m_episodeName);
            }

            return lastUnlockEpisode;
        }


        #region Level status and info utility

        /// <summary>
        /// Uses the same 1-based mapping as GetEpisodeInfo: level 1 is index 0, and names outside
        /// 1..count give null.
        /// </summary>
        public LevelItemInfo GetLevelInfo(int levelName)
        {
            int i = levelName - 1; // index start with 0 so that index = levelName - 1

            if (i < 0)
            {
                return null;
            }

            if (i >= m_levelItemInfoList.Length)
            {
                return null;
            }

            return m_levelItemInfoList[i];
        }
        public LevelItemStatus GetLevelStatus(int levelName)
        {
            LevelItemInfo info = GetLevelInfo(levelName);
            if (info == null)
            {
                return null;
            }
            return info.m_status;
        }


        /// <summary>
        /// Names run from 1 to the array length, so the count is also the last level name.
        /// </summary>
        public int GetLastLevelName()
        {
            return m_levelItemInfoList.Length;
        }

        /// <summary>
        /// Records one play and saves the level. On a win, newStar is the gain over the old best
        /// and goes into the episode's star total, and a first win adds one to its pass count;
        /// these episode changes are not saved here. Example: a best of 2 and a 3-star win give
        /// newStar 1, while a later 1-star win gives -1 and leaves the totals alone.
        /// </summary>
        public void UpdateLevelStatus(int levelName, GameResultType resultType, int score, int stars)
        {
            LevelItemInfo info = GetLevelInfo(levelName);
            if (info == null)
            {
                return;
            }

            var status = info.m_status;

            status.m_lastPlayResult = resultType;
            int newStar = 0;
            bool firstPass = false;
            if (resultType == GameResultType.Win)
            {
                newStar = stars - status.m_highestStars;
                status.m_highestScore = Mathf.Max(status.m_highestScore, score);
                status.m_highestStars = Mathf.Max(status.m_highestStars, stars);
                if (status.m_winCount == 0)
                {
                    firstPass = true;
                }
                status.m_winCount++;

                if (newStar > 0 || firstPass)
                {
                    EpisodeStatus episodeStatus = GetEpisodeInfo(info.m_definition.m_episodeName).m_episodeStatus;
                    if (newStar > 0)
                    {
                        episodeStatus.m_starCount += newStar;
                    }

                    if (firstPass)
                    {
                        episodeStatus.m_passLevelCount++;
                    }
                    
                }

            }
            else
            {
                status.m_loseCount++;

            }

            // The last stars and score are stored for wins and losses alike.
            status.m_lastStars = stars;
            status.m_lastScore = score;
            



            SaveLevelItemStatus(status);
        }
        #endregion
    }
}
