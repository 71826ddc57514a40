/*
 * Covers level selection, the level-one intro and its waves, how units are spawned from the
 * sheet's rows, targeting, kill rewards with their statistics and achievements, and unit groups
 * with their tap buttons. Most tests start the scene, step it and read state from the singleton
 * managers. LevelLine reads the host's text rendering of the screen and picks out one level's
 * line.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static Structure Structure(string name) => GameManager.Instance.AllStructures.First(s => s.name == name);

    /// <summary>
    /// The match includes the colon, so asking for level 1 does not match a line for level 10.
    /// </summary>
    static string LevelLine(int level) => Host.Show().Split('\n').First(l => l.StartsWith("level " + level + ":"));

    [Fact]
    public void SelectLevelShowsStarsAndColoursRefreshesAndRefusesALevelPastTheNextOpenOne()
    {
        TestScene.Start();
        TestScene.Run("click Play");
        Assert.Equal("level 1: 0 stars, next", LevelLine(1));
        Assert.Equal("level 2: 0 stars, not yet", LevelLine(2));

        // Only level 1 is next, so clicking 3 logs a warning and the state stays at level
        // selection.
        TestScene.Run("click 3");
        Assert.Contains("[Warning] Complete previous level first.", Debug.Lines);
        Assert.Equal(GameManager.GameState.SelectLevel, GameManager.Instance.State);

        // Records 250 for level index 0, which falls in the two-star band checked in FlowTests
        // (199 to 299).
        LevelManager.Instance.EditLevelProgres(0, 250);
        // Leaving and reopening the screen is what refreshes its lines.
        TestScene.Run("click Back", "click Play");
        Assert.Equal("level 1: 2 stars, finished, done", LevelLine(1));
        Assert.Equal("level 2: 0 stars, next", LevelLine(2));
        // Button 2 opens level index 1: CurrentLVL counts from zero.
        TestScene.Run("click 2");
        Assert.Equal(GameManager.GameState.Battle, GameManager.Instance.State);
        Assert.Equal(1, GameManager.Instance.CurrentLVL);
    }

    [Fact]
    public void LevelOneIntroBuildsTheFieldThenSpawnsItsWavesWhoTauntAndShoot()
    {
        TestScene.Start();
        // The 999 coins are replaced by the level's starting 100.
        Player.Instance.Storage.CurrentCoins = 999;
        TestScene.Run("click Play", "click 1");
        Assert.Equal(GameManager.GameState.Battle, GameManager.Instance.State);
        Assert.Equal(100, Player.Instance.Storage.CurrentCoins);
        Assert.Equal(400, Player.Instance.Mine.HP);
        Assert.Equal(200, Player.Instance.TopRightTower.HP);
        TestScene.Run("wait 1.6");
        Assert.Equal("FIGHT 1", GameManager.Instance.TrooperIntro1TextMesh.text);

        // The camera's out animation ends at 5.5 s; the field has been clear for longer than the delay.
        TestScene.Run("wait 3.8");
        // At 5.4 s no wave has started (index -1). By 5.6 s the first wave, index 0, has spawned.
        Assert.Equal(-1, WavesManager.Instance.CurrentWaveIndex);
        TestScene.Run("wait 0.2");
        Assert.Equal(0, WavesManager.Instance.CurrentWaveIndex);
        var units = EnemyManager.Instance.ActiveUnits;
        // The first wave puts marines on tracks 1 and 6.
        Assert.Equal(new[] { 1, 6 }, units.Select(u => u.Track.TapID));
        Assert.All(units, u => Assert.Equal(EnemyUnit.EnemyType.Marine, u.UnitData.EType));
        TestScene.Run("wait 0.1");
        Assert.Equal("WAVE 1", TestScene.Find<UIWaveSign>().WaveText.text);
        Assert.Equal(GameManager.Instance.LevelFreeColor, TestScene.Find<tk2dTextMesh>("WaveMarker1").color);
        // Level one has two waves, so marker 2 exists and marker 3 does not.
        Assert.NotNull(GameObject.Find("WaveMarker2"));
        Assert.Null(GameObject.Find("WaveMarker3"));
        Assert.Equal(Player.Instance.Storage.CurrentCoins.ToString(), TestScene.Find<UIGameHUD>().CoinsText.text);
        // The progress bar is coins over 300, level one's three-star score in the sheet.
        Assert.Equal(Player.Instance.Storage.CurrentCoins / 300f, TestScene.Find<UIGameHUD>().ScoreProgress.Value, 3);

        var taunting = units[0];
        var taunt = TestScene.Find<AudioSource>("Enemy_FunAnim1");
        // At the middle point the unit stops within 0.04 of it, dances and plays the taunt sound.
        TestScene.StepUntil(() => taunting.MiddlePointReached);
        Assert.True(Vector3.Distance(taunting.Track.MiddlePoint.position, taunting.transform.position) < 0.04f);
        TestScene.Run("wait 0.1");
        Assert.True(taunting.Animators[0].GetCurrentAnimatorStateInfo(0).IsName("Enemy_T_Fun_Dance"));
        Assert.True(taunt.timesPlayed > 0);
        TestScene.StepUntil(() => taunting.EndPointReached);
        // The bullet flies one unit a second.
        TestScene.Run("wait 2");
        // At the end point the unit shoots the top-right tower, whose HP drops below its 200.
        Assert.Same(Player.Instance.TopRightTower.transform, taunting.ShootingTarget);
        Assert.True(Player.Instance.TopRightTower.HP < 200);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AMarkedGroupIsShotByItsTowerAndEachKillPays()
    {
        TestScene.Start();
        TestScene.StartLevel(1);
        var group = EnemyManager.Instance.Towers[0].UnitGroups[0];
        var unit = EnemyManager.Instance.ActiveUnits.First(u => u.Track.TapID == 1);
        // Tapping the group's button marks it for destruction. The tower does not target it yet.
        TestScene.Run("click Group0/TapButton");
        Assert.Contains(group, EnemyManager.Instance.UnitGroupsToDestroy);
        Assert.Null(group.Tower.TargetGroup);

        // The tower takes the group as its target once the unit has reached the middle point.
        TestScene.StepUntil(() => unit.MiddlePointReached);
        TestScene.Run("wait 0.1");
        Assert.Same(group, group.Tower.TargetGroup);
        TestScene.StepUntil(() => unit.UnitData.HP <= 0);
        int coins = Player.Instance.Storage.CurrentCoins;
        // The dead unit leaves ActiveUnits one step after its HP reaches zero.
        Engine.Step();
        Assert.DoesNotContain(unit, EnemyManager.Instance.ActiveUnits);
        // XP 10 x the wave's multiplier 1; the mine pays its gold besides.
        Assert.Equal(10, StatisticsManager.Instance.StatisticsData.XPEarned);
        Assert.Equal(1, StatisticsManager.Instance.StatisticsData.EnemiesKilled);
        Assert.Contains(Player.Instance.Storage.CurrentCoins - coins, new[] { 10, 20 });
        Assert.Contains("Enemy_Killed", FlurryAndroid.Events);
        Assert.True(StatisticsManager.Instance.StatisticsData.KilledMarines > 0);
    }

    [Fact]
    public void SlowedKillsPayMoreAndTheHundredthMarineHitReportsItsAchievement()
    {
        TestScene.Start();
        TestScene.StartLevel(1);
        // With no mine income, the coin difference below comes only from the kill.
        Player.Instance.Mine.BaseGoldProduction = 0;
        Player.Instance.Mine.BuildStructure();
        var unit = EnemyManager.Instance.ActiveUnits[0];
        // A slowed unit's regular death pays 15 coins, while XPEarned stays at the unit's 10.
        unit.GetComponent<EnemyObstacleCollisions>()._isSlowed = true;
        int coins = Player.Instance.Storage.CurrentCoins;
        unit.Death(EnemyUnit.DeathType.Regular);
        Assert.Equal(15, Player.Instance.Storage.CurrentCoins - coins);
        Assert.Equal(10, StatisticsManager.Instance.StatisticsData.XPEarned);

        // Starting from 99, the next marine kill makes 100.
        StatisticsManager.Instance.StatisticsData.KilledMarines = 99;
        var other = EnemyManager.Instance.ActiveUnits[0];
        // Takes a tower bullet from the pool at the unit's hit point, aims it at the unit with the
        // given damage and steps once so that it lands.
        Bullet Hit(int damage)
        {
            var bullet = EnemyManager.Instance.BulletPools[(int)EnemyUnit.EnemyType.Tower].GetRandomPoolItem(other.HitPoint.position, Quaternion.identity).Obj.GetComponent<Bullet>();
            bullet.Target = other.transform;
            bullet.Type = EnemyUnit.EnemyType.Tower;
            bullet.Damage = damage;
            Engine.Step();
            return bullet;
        }
        // Only the hit that kills counts.
        Hit(5);
        Assert.Equal(99, StatisticsManager.Instance.StatisticsData.KilledMarines);
        // 5 + 25 = 30 damage kills it, and KilledMarines reaches 100 on this hit alone.
        Hit(25);
        Assert.Equal(100, StatisticsManager.Instance.StatisticsData.KilledMarines);
        Assert.Contains("PLACEHOLDER_ACHIEVEMENT_ID_3", PlayGameServices.Achievements);
        Assert.Contains("Killed_100_Marines", FlurryAndroid.Events);
        // A bullet that reaches a unit already dead goes back without hitting it.
        Assert.False(Hit(5).gameObject.activeSelf);
        Assert.Equal(100, StatisticsManager.Instance.StatisticsData.KilledMarines);
    }

    [Fact]
    public void WavesAreReadFromTheSheetsGroupedByLevel()
    {
        // A device whose decimals are written with a comma still reads the sheet's dots.
        var culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
        culture.NumberFormat.NumberDecimalSeparator = ",";
        culture.NumberFormat.NumberGroupSeparator = ".";
        var previous = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = culture;
        try { TestScene.Start(); }
        finally { System.Globalization.CultureInfo.CurrentCulture = previous; }
        var waves = WavesManager.Instance.Waves;
        // Waves are keyed by level index 0 to 2, with 2, 3 and 2 waves.
        Assert.Equal(new[] { 0, 1, 2 }, waves.Keys.OrderBy(k => k));
        Assert.Equal(new[] { 2, 3, 2 }, new[] { waves[0].Count, waves[1].Count, waves[2].Count });
        var first = waves[0][0];
        Assert.Equal(8, first.EnemiesInWave.Count);
        Assert.Equal(EnemyUnit.EnemyType.Marine, first.EnemiesInWave[5].EnemyType);
        // An empty slot in a row reads as EnemyType.None.
        Assert.Equal(EnemyUnit.EnemyType.None, first.EnemiesInWave[1].EnemyType);
        Assert.Equal(2, first.EnemiesInWave[5].FunType);
        Assert.Equal((200f, 1f, 2f, 0, 200, 300, 2f), (first.TowerHP, first.XPMultiplier, first.Delay, first.Level, first.Star2, first.Star3, first.Repair));
        Assert.Equal(1.5f, waves[0][1].XPMultiplier);
        Assert.Equal(EnemyUnit.EnemyType.BazukaMan, waves[1][1].EnemiesInWave[2].EnemyType);
        Assert.Equal(0.8f, waves[2][1].ReloadTimeMultiplier);
    }

    [Fact]
    public void SpawnedUnitsAreScaledFromTheirRowEachWithItsOwnData()
    {
        TestScene.Start();
        var manager = EnemyManager.Instance;
        var track = WavesManager.Instance.UnitTracks[2];
        // The first spawn uses non-unit multipliers with wave 1 and fun type 2. The second uses
        // all ones.
        manager.SpawnUnit(track, EnemyUnit.EnemyType.BazukaMan, 1.5f, 2f, 0.5f, 3f, 1, 2);
        manager.SpawnUnit(WavesManager.Instance.UnitTracks[3], EnemyUnit.EnemyType.BazukaMan, 1f, 1f, 1f, 1f, 0, 0);
        var unit = manager.ActiveUnits[0];
        // HP 90 = the row's 60 × 1.5.
        Assert.Equal((90, 90, 75, 30, 1.5f, 1, 2), (unit.UnitData.HP, unit.UnitData.FullHP, unit.UnitData.XP, unit.UnitData.Damage, unit.UnitData.ReloadSpeed, unit.UnitData.WaveIndex, unit.UnitData.FunType));
        Assert.InRange(unit.UnitData.TravelSpeed, 0.105f, 0.15f);
        Assert.Equal(track.StartPoint.position, unit.transform.position);
        Assert.Same(unit, track.Unit);
        Assert.Equal(60, manager.ActiveUnits[1].UnitData.HP);
        // Each spawned unit has its own UnitData, and the template row Units[4] keeps its 60 HP.
        Assert.NotSame(unit.UnitData, manager.ActiveUnits[1].UnitData);
        Assert.NotSame(manager.Units[4], unit.UnitData);
        Assert.Equal(60, manager.Units[4].HP);
    }

    [Fact]
    public void AUnitTargetsTheNearestStandingStructureIgnoringDepthAndNoneWithoutTheMine()
    {
        TestScene.Start();
        TestScene.StartLevel(1);
        var unit = EnemyManager.Instance.ActiveUnits[0];
        unit.transform.position = new Vector3(-1.1f, -0.8f, 0);
        // The tower is far away in z but nearest in x and y, so depth is ignored when choosing a
        // target.
        Player.Instance.BotLeftTower.transform.position = new Vector3(-1.2f, -0.9f, 50);
        unit.FindNewTarget();
        Assert.Same(Player.Instance.BotLeftTower.transform, unit.ShootingTarget);

        // With the tower down, the unit targets the mine.
        Player.Instance.BotLeftTower.HP = 0;
        unit.FindNewTarget();
        Assert.Same(Player.Instance.Mine.transform, unit.ShootingTarget);

        // With the mine down, the unit has no target and plays its losing animation.
        Player.Instance.Mine.HP = 0;
        unit.FindNewTarget();
        Assert.Null(unit.ShootingTarget);
        Assert.True(unit.Animators[unit.LeftOrRightFlag].GetCurrentAnimatorStateInfo(0).IsName("Enemy_T_Fun_FistUpLoose"));
    }

    [Fact]
    public void AGroupIsDestroyedWithoutLivingUnitsAndItsButtonStandsAtTheirCentroid()
    {
        TestScene.Start();
        TestScene.StartLevel(1);
        var group = EnemyManager.Instance.Towers[0].UnitGroups[0];
        var unit = group.UnitsTracks[0].Unit;
        Assert.False(group.IsDestroyed);
        Assert.False(group.IsSomebodyReachedMiddlePoint);
        // After one step the button is shown and sits about 0.07 above the unit's position.
        Engine.Step();
        Assert.True(group.TapButton.gameObject.activeSelf);
        // The button follows the unit a frame behind.
        Assert.InRange(unit.transform.position.x - group.TapButton.position.x, -0.05f, 0.05f);
        Assert.InRange(unit.transform.position.y + 0.07f - group.TapButton.position.y, -0.05f, 0.05f);
        // The centroid is the mean point: (1,2) and (3,4) give (2,3).
        Assert.Equal(new Vector3(2, 3, 0), group.getCentroid(new[] { new Vector3(1, 2, 0), new Vector3(3, 4, 0) }));

        TestScene.StepUntil(() => unit.MiddlePointReached);
        Assert.True(group.IsSomebodyReachedMiddlePoint);
        // Once its only unit's HP is 0, the group counts as destroyed and no longer reports a unit
        // at the middle point.
        unit.UnitData.HP = 0;
        Assert.True(group.IsDestroyed);
        Assert.False(group.IsSomebodyReachedMiddlePoint);
        TestScene.Run("wait 0.1");
        // The group's button is hidden within 0.1 s.
        Assert.False(group.TapButton.gameObject.activeSelf);
    }
}
