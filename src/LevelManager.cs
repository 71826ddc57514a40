/*
 * Keeps per-level score and star results in LevelData, a list indexed by zero-based level and
 * stored under the Level key in the persistent data path. Start loads the list and OnDestroy saves
 * it. EditLevelProgres updates an entry, reports totals and achievements, logs analytics, raises
 * OnLevelFinishedEvent and saves. StarAmount grades a score against the Star3 value of the level's
 * first wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    [Serializable]
    public class Level
    {
        public int Score;
        public int Stars;

        public Level(int score, int stars)
        {
            Score = score;
            Stars = stars;
        }
    }

    public static LevelManager Instance;
    public List<Level> LevelData;

    public event System.Action OnLevelFinishedEvent;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Load();
    }

    private void OnDestroy()
    {
        Save();
    }

    private void Update()
    {
    }

    public void StartLevel()
    {

    }

    /// <summary>
    /// An index at or past the end appends a new entry rather than placing it at that index. List
    /// positions therefore match level indexes only when levels are recorded in order.
    /// </summary>
    public void EditLevelProgres(int levelIndex, int score)
    {
        if (levelIndex >= LevelData.Count)
        {
            LevelData.Add(new Level(score, StarAmount(levelIndex, score)));
        }
        else
        {
            LevelData[levelIndex].Score = score;
            LevelData[levelIndex].Stars = StarAmount(levelIndex, score);
            // Updating the entry at index 15 runs the shorter one-day review check.
            if (levelIndex == 15)
            {
                StatisticsManager.Instance.CheckForReviewOffer(false);
            }
        }

        int totalScore = 0;

        for (int i = 0; i < LevelData.Count; i++)
        {
            totalScore += LevelData[i].Score;
        }

        // The leaderboard receives the sum of every stored level score, not just this level's
        // score.
        GameCenterController.Adapter.ReportScore("notewar.leaderboard.1", totalScore);

        bool isGotAll3Stars = true;
        // Achievements are checked only once LevelData has at least as many entries as
        // WavesManager has levels. The finish-all achievement then fires on the first such call,
        // with no star condition.
        if (LevelData.Count < WavesManager.Instance.Waves.Count)
        {
            isGotAll3Stars = false;
        }
        else
        {
            for (int i = 0; i < LevelData.Count; i++)
            {
                if (LevelData[i].Stars < 3)
                {
                    isGotAll3Stars = false;
                    break;
                }
            }

            if ((isGotAll3Stars) && (!StatisticsManager.Instance.StatisticsData.GotAllStarsAchievementCompleted))
            {
                GameCenterController.Adapter.ReportAchievement("notewar.achievement.1", 100);
                FlurryController.Instance.LogEvent("GotAllStars_Chapter1");
                StatisticsManager.Instance.StatisticsData.GotAllStarsAchievementCompleted = true;
                StatisticsManager.Instance.Save();
            }

            if (!StatisticsManager.Instance.StatisticsData.FinishAllLevelsAchievementCompleted)
            {
                GameCenterController.Adapter.ReportAchievement("notewar.achievement.2", 100);
                FlurryController.Instance.LogEvent("Finish_All_Levels_Chapter1");
                StatisticsManager.Instance.StatisticsData.FinishAllLevelsAchievementCompleted = true;
                StatisticsManager.Instance.Save();
            }

        }

        FlurryController.Instance.LogEvent("Level_Completed_1_" + (levelIndex + 1));

        if (OnLevelFinishedEvent != null) OnLevelFinishedEvent();

        Save();
    }

    /// <summary>
    /// Thresholds come from Star3 of the level's first wave: below 66% of it gives 1 star, from 66%
    /// up to Star3 gives 2, and Star3 or more gives 3. For example, with Star3 300, scores under
    /// 198 get 1 star, 198 to 299 get 2 and 300 gets 3.
    /// </summary>
    public int StarAmount(int lvl, int score)
    {
        if (score < WavesManager.Instance.Waves[lvl][0].Star3 * 0.66f)
        {
            return 1;
        }
        else if (score >= WavesManager.Instance.Waves[lvl][0].Star3 * 0.66f && score < WavesManager.Instance.Waves[lvl][0].Star3)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    private void Load()
    {
        var savedLevelData = ExtensionMethods.DeserializeFromPersistentDataPath<List<Level>>("Level");
        // When the load returns null, the list assigned in the inspector is kept.
        if (savedLevelData != null) LevelData = savedLevelData;
    }

    private void Save()
    {
        ExtensionMethods.SaveToPersistentDataPath(LevelData, "Level");
    }
}
