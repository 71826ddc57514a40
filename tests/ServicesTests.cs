/*
 * Checks how the game reaches its outside services and what those services record: scores and
 * achievements in PlayGameServices, the GameCenterController adapter that maps the game's ids onto
 * them, analytics and tracking calls, interstitial ads and the review prompt. It also checks save
 * files and the level-progress bookkeeping. Most tests start the game with TestScene, play or
 * click through it, then read what each service recorded; Capture swaps Console.Out during an
 * action so that printed lines can be matched.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void LeaderboardAndAchievementButtonsSignInFirstAndScoresArriveWithTheServicesIds()
    {
        TestScene.Start();
        Assert.True(PlayGameServices.isSignedIn());
        // Already signed in at start, so the Leaderboards click shows the boards at once, and they
        // print that they have no scores.
        Assert.Contains("[PlayGameServices] leaderboards: no scores", TestScene.Capture(() => TestScene.Run("click Leaderboards")));

        PlayGameServices.signOut();
        // After sign-out the first Achievements click only signs in; the list appears on the next
        // click.
        var output = TestScene.Capture(() => TestScene.Run("click Achievements"));
        Assert.Contains("signed in", output);
        Assert.DoesNotContain("achievements:", output);
        Assert.Contains("achievements: none", TestScene.Capture(() => TestScene.Run("click Achievements")));

        TestScene.StartLevel(1);
        TestScene.WinLevel();
        TestScene.Run("wait 5.5");
        // Winning level 1 posts its score to the first leaderboard; the 5.5 s wait lets the
        // level's end run its course.
        Assert.Equal(LevelManager.Instance.LevelData[0].Score, PlayGameServices.Scores["PLACEHOLDER_LEADERBOARD_ID_1"]);

        // Fetching under the game's own id fills Adapter.Leaderboards under that same id, holding
        // the single score posted.
        GameCenterController.Adapter.GetLeaderboards(new[] { "notewar.leaderboard.1" });
        var board = GameCenterController.Adapter.Leaderboards["notewar.leaderboard.1"];
        Assert.Equal(LevelManager.Instance.LevelData[0].Score, board.LeaderboardScores.Single().Value);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AdapterMapsIdsAndDropsReportsWhileSignedOut()
    {
        TestScene.Start();
        var adapter = GameCenterController.Adapter;
        // The adapter turns the game's achievement id into the service's id before reporting it.
        adapter.ReportAchievement("notewar.achievement.4", 100);
        Assert.Equal(new[] { "PLACEHOLDER_ACHIEVEMENT_ID_4" }, PlayGameServices.Achievements);
        adapter.ReportScore("notewar.leaderboard.2", 7);
        // A second, lower report of 3 leaves 7 on the board.
        adapter.ReportScore("notewar.leaderboard.2", 3);
        Assert.Equal(7, PlayGameServices.Scores["PLACEHOLDER_LEADERBOARD_ID_2"]);

        // While signed out, score and achievement reports and the leaderboard fetch all come to
        // nothing, and a "Not authed!" line is logged; only the achievement reported earlier
        // remains.
        PlayGameServices.signOut();
        adapter.ReportScore("notewar.leaderboard.1", 9);
        adapter.ReportAchievement("notewar.achievement.1", 100);
        adapter.GetLeaderboards(new[] { "notewar.leaderboard.2" });
        Assert.False(PlayGameServices.Scores.ContainsKey("PLACEHOLDER_LEADERBOARD_ID_1"));
        Assert.Single(PlayGameServices.Achievements);
        Assert.Empty(adapter.Leaderboards);
        Assert.Contains("[Log] Not authed!", Debug.Lines);
    }

    [Fact]
    public void FinishedLevelAndStatisticsAreLoadedOnTheNextStart()
    {
        var save = TestScene.Start();
        TestScene.StartLevel(1);
        TestScene.WinLevel();
        // The "quit" command writes the Level file checked below.
        TestScene.Run("wait 5.5", "quit");
        int killed = StatisticsManager.Instance.StatisticsData.EnemiesKilled;
        Assert.True(killed > 0);
        Assert.True(File.Exists(Path.Combine(save, "Level")));

        // Starting again on the same folder loads one level entry and the same kill count.
        TestScene.Start(saveFolder: save);
        Assert.Single(LevelManager.Instance.LevelData);
        Assert.Equal(killed, StatisticsManager.Instance.StatisticsData.EnemiesKilled);
        TestScene.Run("click Play");
        var show = Host.Show();
        // The host's listing shows level 1 finished with one to three stars, and level 2 as next.
        Assert.Matches(@"level 1: [123] stars, finished, done", show);
        Assert.Contains("level 2: 0 stars, next", show);
    }

    [Fact]
    public void ReviewPromptComesWhenTheLastOneIsThreeDaysOld()
    {
        var save = Path.Combine(Path.GetTempPath(), "td-review-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(save);
        // A last prompt 2.9 days ago is under the three-day limit, so no prompt appears.
        var stats = new StatisticsManager.Statistics { LocalRecords = new System.Collections.Generic.List<float>(), LastAskForReviewDate = DateTime.Now.AddDays(-2.9) };
        stats.SerializeToFile(Path.Combine(save, "GameStats"));
        TestScene.Start(saveFolder: save);
        Assert.Empty(EtceteraAndroid.Prompts);

        // At 3.1 days one prompt appears, and the stored date moves to now, within a minute.
        stats.LastAskForReviewDate = DateTime.Now.AddDays(-3.1);
        stats.SerializeToFile(Path.Combine(save, "GameStats"));
        TestScene.Start(saveFolder: save);
        Assert.Single(EtceteraAndroid.Prompts);
        Assert.True(DateTime.Now - StatisticsManager.Instance.StatisticsData.LastAskForReviewDate < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void ReplayingLevelSixteenAsksAfterOneDay()
    {
        TestScene.Start();
        var stats = StatisticsManager.Instance;
        stats.StatisticsData.LastAskForReviewDate = DateTime.Now.AddHours(-23);
        // With false the limit is one day: 23 hours gives no prompt, while 25 hours gives one.
        stats.CheckForReviewOffer(false);
        Assert.Empty(EtceteraAndroid.Prompts);
        stats.StatisticsData.LastAskForReviewDate = DateTime.Now.AddHours(-25);
        stats.CheckForReviewOffer(false);
        Assert.Single(EtceteraAndroid.Prompts);
    }

    [Fact]
    public void AnalyticsSessionEventsAndTrackingCalls()
    {
        TestScene.Start();
        Assert.Equal("YOUR_FLURRY_API_KEY", FlurryAndroid.SessionApiKey);
        // Start sets the analytics session key and makes three tracking calls in this order.
        Assert.Equal(new[] { "Init YOUR_ADVERTISER_ID", "SetDelegate True", "MeasureSession" }, MATBinding.Calls);

        // With 9 earlier uses, placing one more mine logs the count as 10 in the event name.
        StatisticsManager.Instance.StatisticsData.MineTimesUsed = 9;
        TestScene.StartLevel(1);
        TestScene.Run("click MineAbility", "tap 3 1.72");
        Assert.Contains("Use_Ability_1Mine_10", FlurryAndroid.Events);
        TestScene.WinLevel();
        TestScene.Run("wait 5.5");
        Assert.Contains("Enemy_Killed", FlurryAndroid.Events);
        Assert.Contains("Level_Completed_1_1", FlurryAndroid.Events);
        Assert.Contains("[Flurry] ad FlurryAdTypeTopBanner in Menu", TestScene.Capture(() => FlurryController.Instance.DisplayAdForSpace("Menu", FlurryAdPlace.Top)));
    }

    [Fact]
    public void InterstitialsOnTheMenuAndAtEachGameOver()
    {
        TestScene.Start();
        var ads = GameManager.Instance.ChartboostController;
        // One interstitial shows on start. Each game over shows another and sets
        // IsInterstitialLoaded, and going back to the menu shows a third and clears the flag.
        Assert.Equal(1, Chartboost.Shown);
        // The menu takes the loaded flag.
        Assert.False(ads.IsInterstitialLoaded);
        TestScene.StartLevel(1);
        GameManager.Instance.GameOver(false);
        Assert.Equal(2, Chartboost.Shown);
        Assert.True(ads.IsInterstitialLoaded);
        TestScene.Run("wait 5.5", "click Menu");
        Assert.Equal(3, Chartboost.Shown);
        Assert.False(ads.IsInterstitialLoaded);
    }

    /// <summary>
    /// Only First carries a DescriptionAttribute, so ToDescription returns null for Second.
    /// </summary>
    enum Described { [Description("first one")] First, Second }

    [Fact]
    public void SaveFormatRoundTripsAndHelpers()
    {
        var file = Path.GetTempFileName();
        var level = new LevelManager.Level(120, 2);
        new System.Collections.Generic.List<LevelManager.Level> { level }.SerializeToFile(file);
        // A list of levels saved to a temporary file and read back keeps its Score.
        var loaded = ExtensionMethods.DeserializeFromFile<System.Collections.Generic.List<LevelManager.Level>>(file);
        Assert.Equal(120, loaded[0].Score);
        // Encrypted: the serializer's header does not stand at the start of the file.
        Assert.NotEqual(new byte[] { 0, 1, 0, 0, 0, 255, 255, 255, 255 }, File.ReadAllBytes(file).Take(9));

        var bytes = level.SerializeToBytes();
        Assert.Equal(2, ExtensionMethods.DeserializeFromBytes<LevelManager.Level>(bytes).Stars);
        // The non-ASCII "é" must survive the trip through GetBytes and GetString.
        Assert.Equal("héllo", ExtensionMethods.GetString(ExtensionMethods.GetBytes("héllo")));

        // DeepClone gives a new object with the same values.
        var clone = level.DeepClone();
        Assert.NotSame(level, clone);
        Assert.Equal(120, clone.Score);

        Assert.Equal("first one", Described.First.ToDescription());
        Assert.Null(Described.Second.ToDescription());

        Application.persistentDataPath = Path.GetTempPath();
        // A save that does not exist under persistentDataPath reads as null.
        Assert.Null(ExtensionMethods.DeserializeFromPersistentDataPath<LevelManager.Level>("no-such-save-" + Guid.NewGuid()));
    }

    [Fact]
    public void LevelProgressAppendsOverwritesAndReportsTheTotalAndAchievementsOnce()
    {
        TestScene.Start();
        var levels = LevelManager.Instance;
        // An index equal to the count appends, and an existing index is overwritten. The first
        // leaderboard gets the sum of all scores: 100 + 500 = 600, then 250 + 500 = 750 after the
        // overwrite, and 250 points give 2 stars.
        levels.EditLevelProgres(0, 100);
        levels.EditLevelProgres(1, 500);
        Assert.Equal(2, levels.LevelData.Count);
        Assert.Equal(600, PlayGameServices.Scores["PLACEHOLDER_LEADERBOARD_ID_1"]);
        levels.EditLevelProgres(0, 250);
        Assert.Equal(2, levels.LevelData.Count);
        Assert.Equal(2, levels.LevelData[0].Stars);
        Assert.Equal(750, PlayGameServices.Scores["PLACEHOLDER_LEADERBOARD_ID_1"]);
        Assert.Empty(PlayGameServices.Achievements);

        // A third level reports achievement 2. Raising level 1 to 300 and level 3 to 500 then adds
        // achievement 1, with neither achievement reported twice and the chapter event logged
        // once.
        levels.EditLevelProgres(2, 10);
        Assert.Equal(new[] { "PLACEHOLDER_ACHIEVEMENT_ID_2" }, PlayGameServices.Achievements);
        levels.EditLevelProgres(0, 300);
        levels.EditLevelProgres(2, 500);
        Assert.Equal(new[] { "PLACEHOLDER_ACHIEVEMENT_ID_2", "PLACEHOLDER_ACHIEVEMENT_ID_1" }, PlayGameServices.Achievements);
        Assert.Equal(1, FlurryAndroid.Events.Count(e => e == "Finish_All_Levels_Chapter1"));
    }
}
