/*
 * Tracks game statistics in one serializable Statistics record, loaded in Awake from the GameStats
 * key in the persistent data path. The record is saved on pause, on quit, after each new local
 * record and whenever a caller asks. Reset clears the per-battle counters while lifetime counters
 * keep growing, and the ability-use properties log an analytics event at milestone counts.
 * SetLocalRecord keeps the longest survival times, and CheckForReviewOffer opens the store review
 * prompt once enough whole days have passed since the last one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{

    [Serializable]
    public class Statistics
    {
        /// <summary>
        /// A new record starts from the moment it is created, so the first review prompt waits a
        /// full interval.
        /// </summary>
        public DateTime LastAskForReviewDate = DateTime.Now;

        public int OverallDamage = 0;

        public int LevelScore = 0;

        public int StructuresLost = 0;

        public int WavesSurvived = 0;

        public int XPEarned = 0;


        public int EnemiesShot = 0;

        public int EnemiesExploaded = 0;

        public int EnemiesSelfKilled = 0;

        public float TimeSurvived = 0;

        public int EnemiesKilled = 0;

        public int KilledMarines = 0;

        public int KilledMachineGunners = 0;

        public int KilledBazookaMen = 0;

        /// <summary>
        /// Each setter logs only when the assigned value equals exactly 10, 50 or 100, so a counter
        /// must rise by single steps to reach them; jumping from 9 to 11 logs nothing.
        /// </summary>
        public int MineTimesUsed
        {
            get { return _mineTimesUsed; }
            set
            {
                _mineTimesUsed = value;
                switch (_mineTimesUsed)
                {
                    case 10:
                        FlurryController.Instance.LogEvent("Use_Ability_1Mine_10");
                        break;
                    case 50:
                        FlurryController.Instance.LogEvent("Use_Ability_1Mine_50");
                        break;
                    case 100:
                        FlurryController.Instance.LogEvent("Use_Ability_1Mine_100");
                        break;
                    default:
                        break;
                }
            }
        }

        public int WireTimesUsed
        {
            get { return _wireTimesUsed; }
            set
            {
                _wireTimesUsed = value;
                switch (_wireTimesUsed)
                {
                    case 10:
                        FlurryController.Instance.LogEvent("Use_Ability_2Wire_10");
                        break;
                    case 50:
                        FlurryController.Instance.LogEvent("Use_Ability_2Wire_50");
                        break;
                    case 100:
                        FlurryController.Instance.LogEvent("Use_Ability_2Wire_100");
                        break;
                    default:
                        break;
                }
            }
        }

        public int BombTimesUsed
        {
            get { return _bombTimesUsed; }
            set
            {
                _bombTimesUsed = value;
                switch (_bombTimesUsed)
                {
                    case 10:
                        FlurryController.Instance.LogEvent("Use_Ability_3Artillery_10");
                        break;
                    case 50:
                        FlurryController.Instance.LogEvent("Use_Ability_3Artillery_50");
                        break;
                    case 100:
                        FlurryController.Instance.LogEvent("Use_Ability_3Artillery_100");
                        break;
                    default:
                        break;
                }
            }
        }

        public int SlowTimesUsed
        {
            get { return _slowTimesUsed; }
            set
            {
                _slowTimesUsed = value;
                switch (_slowTimesUsed)
                {
                    case 10:
                        FlurryController.Instance.LogEvent("Use_Ability_4SlowDown_10");
                        break;
                    case 50:
                        FlurryController.Instance.LogEvent("Use_Ability_4SlowDown_50");
                        break;
                    case 100:
                        FlurryController.Instance.LogEvent("Use_Ability_4SlowDown_100");
                        break;
                    default:
                        break;
                }
            }
        }

        public int ArmageddonTimesUsed
        {
            get { return _armageddonTimesUsed; }
            set
            {
                _armageddonTimesUsed = value;
                switch (_armageddonTimesUsed)
                {
                    case 10:
                        FlurryController.Instance.LogEvent("Use_Ability_5Armageddon_10");
                        break;
                    case 50:
                        FlurryController.Instance.LogEvent("Use_Ability_5Armageddon_50");
                        break;
                    case 100:
                        FlurryController.Instance.LogEvent("Use_Ability_5Armageddon_100");
                        break;
                    default:
                        break;
                }
            }
        }

        public bool GotAllStarsAchievementCompleted = false;
        public bool FinishAllLevelsAchievementCompleted = false;
        public int MainScreenEnemiesKilled = 0;

        /// <summary>
        /// Survival times in seconds, which SetLocalRecord keeps sorted ascending and capped at 10
        /// entries.
        /// </summary>
        public List<float> LocalRecords;

        /// <summary>
        /// These are written only through the properties above, so the milestone checks run on
        /// every change.
        /// </summary>
        private int _mineTimesUsed;
        private int _wireTimesUsed;
        private int _bombTimesUsed;
        private int _slowTimesUsed;
        private int _armageddonTimesUsed;

    }

    public static StatisticsManager Instance;

    public StatisticsManager.Statistics StatisticsData;

    public void Awake()
    {
        Instance = this;
        Load();
    }

    /// <summary>
    /// Called from GameOver, so each finished battle's TimeSurvived becomes a candidate record.
    /// </summary>
    public void SetLocalRecord()
    {
        StatisticsData.LocalRecords.Add(StatisticsData.TimeSurvived);
        // Sorting ascending then cutting from the front keeps the 10 longest times; e.g. with 11
        // entries the shortest is dropped.
        StatisticsData.LocalRecords.Sort();
        if (StatisticsData.LocalRecords.Count > 10)
        {
            StatisticsData.LocalRecords.RemoveRange(0, StatisticsData.LocalRecords.Count - 10);
        }

        Save();
    }

    /// <summary>
    /// Returns a new list in reverse order, longest time first; changing it leaves the stored
    /// records alone.
    /// </summary>
    public List<float> GetLocalRecords()
    {
        List<float> result = new List<float>();
        for (int i = StatisticsData.LocalRecords.Count - 1; i >= 0; i--)
        {
            result.Add(StatisticsData.LocalRecords[i]);
        }
        return result;
    }

    /// <summary>
    /// Clears only the per-battle counters. Kill counts, ability uses, achievement flags and local
    /// records are kept.
    /// </summary>
    public void Reset()
    {
        StatisticsData.OverallDamage = 0;
        StatisticsData.LevelScore = 0;
        StatisticsData.WavesSurvived = 0;
        StatisticsData.StructuresLost = 0;
        StatisticsData.XPEarned = 0;
        StatisticsData.EnemiesExploaded = 0;
        StatisticsData.EnemiesSelfKilled = 0;
        StatisticsData.TimeSurvived = 0;
    }

    void Load()
    {
        var savedStatisticsData=ExtensionMethods.DeserializeFromPersistentDataPath<StatisticsManager.Statistics>("GameStats");
        // When nothing is loaded, the values set in the inspector remain.
        if (savedStatisticsData!=null)
        {
            StatisticsData = savedStatisticsData;
        }
        // Runs the three-day check on every launch, after the saved last-ask date is in place.
        CheckForReviewOffer();
    }

    public void Save()
    {
        ExtensionMethods.SaveToPersistentDataPath(StatisticsData, "GameStats");
    }

    /// <summary>
    /// The launch check needs at least 3 whole days since the last prompt, while the check from
    /// level progress needs only 1. Days counts whole days, so 2 days and 23 hours gives 2 and does
    /// not prompt at launch.
    /// </summary>
    public void CheckForReviewOffer( bool isOnAwake=true)
    {
        if (isOnAwake)
        {
            if (DateTime.Now.Subtract(StatisticsData.LastAskForReviewDate).Days >= 3)
            {
                AskForReview();
            }
        }
        else
        {
            if (DateTime.Now.Subtract(StatisticsData.LastAskForReviewDate).Days >= 1)
            {
                AskForReview();
            }
        }
    }

    private void AskForReview()
    {
        EtceteraAndroid.askForReviewNow("Leave as a review.", "Please rate the game.", false);
        // The new date stays in memory until the next Save.
        StatisticsData.LastAskForReviewDate = DateTime.Now;
    }

    /// <summary>
    /// pauseStatus is ignored, so the record is saved both when the app pauses and when it resumes.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Save();
    }

    void OnApplicationQuit()
    {
        Save();
    }

}
