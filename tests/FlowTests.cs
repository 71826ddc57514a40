/*
 * Follows the game state across a battle. It covers pause and continue, tutorials that stop time,
 * the win and lose sequences with their score count-up and stars, records on replays, the restart,
 * next and menu buttons, and the star bands. Each test starts the scene and checks
 * GameManager.State together with Time.timeScale and the screens it finds by name. Results throws
 * unless exactly one UIGameOver is found, so read it only after the results screen is up.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FlowTests
{
    static GameManager Game => GameManager.Instance;
    static UIGameOver Results => UnityEngine.Object.FindObjectsOfType<UIGameOver>().Single();

    [Fact]
    public void PauseFreezesTheBattleAndContinueResumesIt()
    {
        TestScene.Start();
        TestScene.StartLevel(1, false);
        var unit = EnemyManager.Instance.ActiveUnits[0];
        TestScene.Run("click Pause");
        // Snapshot taken after pausing. Three seconds later neither the unit's position nor the
        // coins have moved.
        var position = unit.transform.position;
        int coins = Player.Instance.Storage.CurrentCoins;
        Assert.Equal((GameManager.GameState.Pause, 0f), (Game.State, Time.timeScale));
        Assert.NotNull(GameObject.Find("Pause"));
        Assert.Null(GameObject.Find("AbilitiesList"));
        TestScene.Run("wait 3");
        Assert.Equal(position, unit.transform.position);
        Assert.Equal(coins, Player.Instance.Storage.CurrentCoins);

        TestScene.Run("click Continue", "wait 0.5");
        Assert.Equal((GameManager.GameState.Battle, 1f), (Game.State, Time.timeScale));
        Assert.NotNull(GameObject.Find("Battle"));
        Assert.NotEqual(position, unit.transform.position);
    }

    [Fact]
    public void TutorialsFreezeTimeUntilATap()
    {
        TestScene.Start();
        TestScene.StartLevel(1);
        // The first tutorial comes between 4.9 s and 5.1 s, sets timeScale to 0, and a tap at (0,
        // -2.3) dismisses it.
        TestScene.Run("wait 4.9");
        Assert.Equal(GameManager.GameState.Battle, Game.State);
        TestScene.Run("wait 0.2");
        Assert.Equal((GameManager.GameState.Tutorial, 0f), (Game.State, Time.timeScale));
        Assert.NotNull(GameObject.Find("Tutorial1"));
        TestScene.Run("tap 0 -2.3");
        Assert.Equal((GameManager.GameState.Battle, 1f), (Game.State, Time.timeScale));
        Assert.Null(GameObject.Find("Tutorial1"));

        // The second tutorial is tied to the second wave, so the first wave is cleared to bring
        // that wave on.
        TestScene.Run("click MassDeathAbility");
        TestScene.StepUntil(() => WavesManager.Instance.CurrentWaveIndex == 1);
        // The second comes a second after the first damage in that wave.
        TestScene.StepUntil(() => WavesManager.Instance.Waves[0][1].Damage > 0);
        float damagedAt = Time.time;
        TestScene.StepUntil(() => Game.State == GameManager.GameState.Tutorial);
        // The window allows for the step length.
        Assert.InRange(Time.time - damagedAt, 0.99f, 1.05f);
        Assert.NotNull(GameObject.Find("Tutorial2"));
        Assert.Equal(0f, Time.timeScale);
        TestScene.Run("tap 0 -2.3");
        Assert.Equal(GameManager.GameState.Battle, Game.State);
        Assert.Null(GameObject.Find("Tutorial2"));
    }

    [Fact]
    public void WinningPlaysTheOutroThenCountsTheScoreShowsTheStarsAndSavesTheLevel()
    {
        TestScene.Start();
        Player.Instance.Mine.BaseGoldProduction = 0;
        TestScene.StartLevel(1, false);
        Player.Instance.Storage.CurrentCoins = 400;
        // A quarter of the mine's HP is lost: the bonus is 75 coins.
        Player.Instance.Mine.DamageStructure(100);
        int before = 0;
        // Mass death is used whenever units are present and the ability is not cooling down.
        // Stepping stops at game over, with a cap of 5000 steps. The coins are recorded before
        // each step, so the last difference is the bonus paid at the end.
        for (int i = 0; i < 5000 && Game.State != GameManager.GameState.GameOver; i++)
        {
            if (EnemyManager.Instance.ActiveUnits.Count > 0 && AbilityManager.Instance.MassDeathStartTime == 0) TestScene.Run("click MassDeathAbility");
            before = Player.Instance.Storage.CurrentCoins;
            Engine.Step();
        }
        // 400 + 75 = 475; mass death kills pay nothing.
        Assert.Equal(475, Player.Instance.Storage.CurrentCoins);
        Assert.Equal(75, Player.Instance.Storage.CurrentCoins - before);
        Assert.True(Game.TrooperOutro.activeSelf);
        Assert.Single(StatisticsManager.Instance.StatisticsData.LocalRecords);

        // The results screen replaces the outro between 4.9 s and 5.1 s.
        TestScene.Run("wait 4.9");
        Assert.Null(GameObject.Find("GameOver"));
        TestScene.Run("wait 0.2");
        Assert.False(Game.TrooperOutro.activeSelf);
        Assert.True(Results.Win.activeSelf);
        // The score of 475 is saved with 3 stars, since it is at least level one's 300.
        Assert.Equal(475, LevelManager.Instance.LevelData.Single().Score);
        Assert.Equal(3, LevelManager.Instance.LevelData[0].Stars);
        Assert.Equal(475, PlayGameServices.Scores["PLACEHOLDER_LEADERBOARD_ID_1"]);
        Assert.Contains("Level_Completed_1_1", FlurryAndroid.Events);

        // The score then counts up and one star appears every 0.5 s. The final 475 and the
        // new-record mark show last.
        TestScene.Run("wait 0.55");
        Assert.Equal(1, Results.Stars.Count(s => s.activeSelf));
        Assert.InRange(int.Parse(Results.WinScore.text), 1, 474);
        TestScene.Run("wait 0.5");
        Assert.Equal(2, Results.Stars.Count(s => s.activeSelf));
        TestScene.Run("wait 0.5");
        Assert.Equal(3, Results.Stars.Count(s => s.activeSelf));
        Assert.False(Results.NewRecord.activeSelf);
        TestScene.Run("wait 0.6");
        Assert.Equal("475", Results.WinScore.text);
        Assert.True(Results.NewRecord.activeSelf);
        Assert.True(Results.NextButton.activeSelf);
    }

    /// <summary>
    /// Level 1 already has 300 and level 2 has 100, so this is a replay of level one. Winning with
    /// the given coins and waiting 7.2 s lets the count-up finish.
    /// </summary>
    static void ReplayLevelOneWith(int coins)
    {
        TestScene.Start();
        LevelManager.Instance.EditLevelProgres(0, 300);
        LevelManager.Instance.EditLevelProgres(1, 100);
        TestScene.StartLevel(1, false);
        Player.Instance.Storage.CurrentCoins = coins;
        Game.GameOver(true);
        TestScene.Run("wait 7.2");
    }

    [Fact]
    public void ABetterScoreOnAReplayedLevelIsANewRecordAndAWorseOneIsNot()
    {
        // 250 coins plus the full-HP mine bonus of 100 make 350, above the stored 300, so the
        // record and the saved score rise.
        ReplayLevelOneWith(250);
        Assert.Equal("350", Results.WinScore.text);
        Assert.True(Results.NewRecord.activeSelf);
        Assert.Equal(350, LevelManager.Instance.LevelData[0].Score);

        // 50 + 100 = 150 gives 1 star. It is below 300, so the stored score stays at 300.
        ReplayLevelOneWith(50);
        Assert.Equal("150", Results.WinScore.text);
        Assert.Equal(1, Results.Stars.Count(s => s.activeSelf));
        Assert.False(Results.NewRecord.activeSelf);
        Assert.Equal(300, LevelManager.Instance.LevelData[0].Score);
    }

    [Fact]
    public void LosingShowsTheLoseScreenAfterFiveSecondsAndTheLastLevelHasNoNext()
    {
        TestScene.Start();
        LevelManager.Instance.EditLevelProgres(0, 300);
        LevelManager.Instance.EditLevelProgres(1, 300);
        // Level index 2 is the last one. Destroying the mine ends the game at once.
        TestScene.StartLevel(3);
        Player.Instance.Mine.DamageStructure(Player.Instance.Mine.HP);
        Assert.Equal(GameManager.GameState.GameOver, Game.State);
        TestScene.Run("wait 4.9");
        Assert.Null(GameObject.Find("GameOver"));
        TestScene.Run("wait 0.2");
        Assert.True(Results.Loose.activeSelf);
        Assert.False(Results.Win.activeSelf);
        Assert.False(Results.NextButton.activeSelf);
        Assert.Single(StatisticsManager.Instance.StatisticsData.LocalRecords);
    }

    [Fact]
    public void RestartReplaysTheLevelNextPlaysTheFollowingOneAndMenuGoesBack()
    {
        TestScene.Start();
        TestScene.StartLevel(1, false);
        TestScene.Run("click MineAbility", "tap 2.8 1.8");
        Game.GameOver(true);
        // Restart gives level index 0 again: no wave has started, cooldowns are reset, no units
        // are active and every built structure is back at full HP.
        TestScene.Run("wait 5.1", "click Restart");
        // Restart brings the tutorials back; this test keeps them away.
        TestScene.Find<UIInterface>().IsTutor1Shown = Game.IsTutor2Shown = true;
        Assert.Equal((GameManager.GameState.Battle, 0), (Game.State, Game.CurrentLVL));
        Assert.Equal(-1, WavesManager.Instance.CurrentWaveIndex);
        Assert.Equal(0f, AbilityManager.Instance.MiningStartTime);
        Assert.Empty(EnemyManager.Instance.ActiveUnits);
        Assert.All(Game.AllStructures.Where(s => s.IsStructureBuilt), s => Assert.Equal(s.FullHP, s.HP));
        Assert.False(Game.TrooperOutro.activeSelf);
        TestScene.Run("wait 6");
        Assert.Equal(0, WavesManager.Instance.CurrentWaveIndex);
        Assert.Equal(GameManager.GameState.Battle, Game.State);

        // A restart from the pause menu also resets the coins to BaseCoins.
        TestScene.Run("click Pause", "click Restart");
        TestScene.Find<UIInterface>().IsTutor1Shown = Game.IsTutor2Shown = true;
        Assert.Equal(-1, WavesManager.Instance.CurrentWaveIndex);
        Assert.Equal(Player.Instance.BaseCoins, Player.Instance.Storage.CurrentCoins);

        Game.GameOver(true);
        // Next moves on to level index 1, whose intro reads "FIGHT 2".
        TestScene.Run("wait 5.1", "click Next");
        Assert.Equal(1, Game.CurrentLVL);
        TestScene.Run("wait 1.6");
        Assert.Equal("FIGHT 2", Game.TrooperIntro1TextMesh.text);

        // The pause button comes back at the intro's end.
        TestScene.Run("wait 3", "click Pause", "click Menu", "wait 3.1");
        // The menu brings back the main menu music and the marching guys.
        Assert.Equal(GameManager.GameState.MainMenu, Game.State);
        Assert.True(TestScene.Find<GameMusic>().GameMusicSource.isPlaying);
        Assert.NotEmpty(Object.FindObjectsOfType<MarchingGuyController>());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StarsComeInThreeBandsOfTheLevelsThreeStarScore()
    {
        TestScene.Start();
        var levels = LevelManager.Instance;
        // For level index 0 the second star comes between 197 and 199 and the third at 300. For
        // index 1 the second star comes at 264 and the third by 400.
        Assert.Equal(new[] { 1, 2, 2, 3 }, new[] { 197, 199, 299, 300 }.Select(score => levels.StarAmount(0, score)));
        Assert.Equal(new[] { 1, 2, 3 }, new[] { 263, 264, 400 }.Select(score => levels.StarAmount(1, score)));
    }
}
