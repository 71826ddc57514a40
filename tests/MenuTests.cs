/*
 * Drives the main menu, and a little of level 1, through TestScene's text commands, then checks
 * singletons, pools, the save folder and the records kept by PlayGameServices. Each test calls
 * TestScene.Start first, which gives it a save folder of its own. FirstFigure must come after
 * Start, because it steps frames until the marching-figure pool hands out a figure. Each "wait" is
 * in game seconds and ends a little past the event it waits for, so frame rounding does not decide
 * a check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Steps frames until some pooled figure is active, then returns the controller of the first
    /// active one in pool order. StepUntil throws a TimeoutException if no figure appears within 30
    /// s of game time.
    /// </summary>
    static MarchingGuyController FirstFigure()
    {
        var pool = TestScene.Find<UIInterface>().MarchingGuysPool;
        TestScene.StepUntil(() => pool.Pool.Any(p => p.Obj.activeSelf));
        return pool.Pool.First(p => p.Obj.activeSelf).Obj.GetComponent<MarchingGuyController>();
    }

    [Fact]
    public void OnlyAnArmedFigureExplodesCountsSavesAndReportsToLeaderboard2()
    {
        var save = TestScene.Start();
        var guy = FirstFigure();
        // A click just after the figure appears finds it unarmed, so the figure stays and the
        // counter stays at "0".
        TestScene.Run("click MarchingGuy");
        Assert.True(guy.gameObject.activeSelf);
        Assert.Equal("0", UIMainMenu.Instance.EnemyCounterTextMesh.text);

        // After 3.1 s the figure holds a weapon. The same click now deactivates it, raises the
        // counter to 1, activates one explosion from the enemy pool and posts a score of 1.
        TestScene.Run("wait 3.1", "click MarchingGuy");
        Assert.False(guy.gameObject.activeSelf);
        Assert.Equal("1", UIMainMenu.Instance.EnemyCounterTextMesh.text);
        Assert.Single(EnemyManager.Instance.ExplosionPool.Pool, p => p.Obj.activeSelf);
        Assert.Equal(1, PlayGameServices.Scores["PLACEHOLDER_LEADERBOARD_ID_2"]);
        // Reads GameStats back from the save folder, so the kill must already be on disk when the
        // click returns.
        var saved = ExtensionMethods.DeserializeFromFile<StatisticsManager.Statistics>(save + "/GameStats");
        Assert.Equal(1, saved.MainScreenEnemiesKilled);
        // The explosion goes back to its pool after 0.7 s.
        TestScene.Run("wait 0.8");
        Assert.DoesNotContain(EnemyManager.Instance.ExplosionPool.Pool, p => p.Obj.activeSelf);
    }

    [Fact]
    public void SettingsPanelSlidesInAndOutOnToggles()
    {
        TestScene.Start();
        var panel = UIMainMenu.Instance.SettingsPanel;
        // The panel's local x is 0.4 while hidden and 0 while shown. At 0.2 s into the slide it
        // must lie strictly between the two, and by 0.6 s the slide is complete.
        Assert.Equal(0.4f, panel.localPosition.x);
        TestScene.Run("click Settings", "wait 0.2");
        Assert.InRange(panel.localPosition.x, 0.01f, 0.39f);
        TestScene.Run("wait 0.4");
        Assert.Equal(0f, panel.localPosition.x);
        TestScene.Run("click Settings", "wait 0.6");
        // The slide out is compared to three decimal places only, while the slide in is compared
        // exactly.
        Assert.Equal(0.4f, panel.localPosition.x, 3);
    }

    [Fact]
    public void SoundAndMusicTogglesMuteRestoreAndStayInStep()
    {
        TestScene.Start();
        var sources = TestScene.Find<GameSound>().SoundsAudioSources;
        var toggler = TestScene.Find<UISoundAutoToggler>();
        // The first click mutes. The saved sound volume and every sound AudioSource drop to 0,
        // every tk2dUISoundItem is disabled, and the pause screen's sound button turns on.
        TestScene.Run("click SoundToggle", "wait 0.1");
        Assert.Equal(0f, GameSettings.Instance.SettingsData.SoundVolume);
        Assert.All(sources, s => Assert.Equal(0f, s.volume));
        Assert.All(Object.FindObjectsOfType<tk2dUISoundItem>(), s => Assert.False(s.enabled));
        Assert.True(toggler.SoundButtonPause.IsOn);

        // A second click restores 0.5 everywhere and undoes each of the changes above.
        TestScene.Run("click SoundToggle", "wait 0.1");
        Assert.Equal(0.5f, GameSettings.Instance.SettingsData.SoundVolume);
        Assert.All(sources, s => Assert.Equal(0.5f, s.volume));
        Assert.All(Object.FindObjectsOfType<tk2dUISoundItem>(), s => Assert.True(s.enabled));
        Assert.False(toggler.SoundButtonPause.IsOn);

        var music = TestScene.Find<GameMusic>();
        TestScene.Run("click MusicToggle", "wait 0.1");
        Assert.Equal(0f, music.GameMusicSource.volume);
        Assert.True(toggler.MusicButtonPause.IsOn);

        // The pause screen's toggle leads the menu's the other way round.
        TestScene.StartLevel(1);
        // The music was muted from the menu, so this click unmutes it to 0.5, and the menu's music
        // button must then read off.
        TestScene.Run("wait 3", "click Pause", "click PauseMusicToggle", "wait 0.1");
        Assert.Equal(0.5f, music.GameMusicSource.volume);
        Assert.False(toggler.MusicButtonMenu.IsOn);
    }

    [Fact]
    public void LocalRatingsListTheSurvivalTimesOfGameOversLongestFirst()
    {
        TestScene.Start();
        TestScene.StartLevel(1);
        // Past the first tutorial, which a tap dismisses.
        TestScene.Run("wait 5.1", "tap 0 -2", "wait 1");
        // Read before GameOver(false) is called. Start-up plus the 6.1 s of waits puts it between
        // 10 and 14 s.
        float survived = StatisticsManager.Instance.StatisticsData.TimeSurvived;
        GameManager.Instance.GameOver(false);
        // 5.5 s gives the game-over screen time to come up before its Menu button is clicked.
        TestScene.Run("wait 5.5", "click Menu", "click LocalRatings");
        var texts = TestScene.Find<UILocalRatings>().TimerTextMeshes.Select(t => t.text).ToList();
        Assert.InRange(survived, 10f, 14f);
        // Whole seconds are truncated, so 12.7 s shows as "00 : 12". The other rows stay empty
        // because only one game has ended.
        Assert.Equal("00 : " + ((int)survived).ToString("00"), texts[0]);
        Assert.All(texts.Skip(1), t => Assert.Equal("", t));
    }

    [Fact]
    public void RecordsKeepTheTenLongestAndTheScreenFormatsMinutesAndSeconds()
    {
        TestScene.Start();
        var stats = StatisticsManager.Instance;
        // Eleven times in mixed order; only the shortest, 1 s, drops off the ten-slot list.
        foreach (var time in new[] { 50f, 135.7f, 3f, 600f, 9.9f, 61f, 70f, 80f, 90f, 100f, 1f })
        {
            stats.StatisticsData.TimeSurvived = time;
            stats.SetLocalRecord();
        }
        Assert.Equal(10, stats.StatisticsData.LocalRecords.Count);
        Assert.DoesNotContain(1f, stats.StatisticsData.LocalRecords);
        // GetLocalRecords orders longest first, from 600 down to 3.
        Assert.Equal(600f, stats.GetLocalRecords()[0]);
        Assert.Equal(3f, stats.GetLocalRecords()[9]);

        TestScene.Run("click LocalRatings");
        var texts = TestScene.Find<UILocalRatings>().TimerTextMeshes.Select(t => t.text).ToList();
        // Minutes and seconds are truncated to two digits each: 135.7 s gives "02 : 15", 9.9 s
        // gives "00 : 09" and 600 s gives "10 : 00".
        Assert.Equal(new[] { "10 : 00", "02 : 15", "01 : 40", "01 : 30", "01 : 20", "01 : 10", "01 : 01", "00 : 50", "00 : 09", "00 : 03" }, texts);
    }

    [Fact]
    public void TweensRunFromZeroToOneAndApplyClampsTime()
    {
        // Every public static float method on Tween with one parameter is turned into a
        // Tween.Function, and each must map 0 to 0 and 1 to 1 within 1e-3.
        foreach (var m in typeof(Tween).GetMethods(BindingFlags.Public | BindingFlags.Static)
                     .Where(m => m.ReturnType == typeof(float) && m.GetParameters().Length == 1))
        {
            var f = (Tween.Function)m.CreateDelegate(typeof(Tween.Function));
            Assert.True(System.Math.Abs(f(0)) < 1e-3, m.Name + "(0)");
            Assert.True(System.Math.Abs(f(1) - 1) < 1e-3, m.Name + "(1)");
        }
        Assert.Equal(0.5f, Tween.QuadEaseInOut(0.5f), 3);
        // Linear with time 7 and duration 2 is clamped to time 2, giving 10 + 5 = 15. Time -1 is
        // clamped to 0, giving the start value, 10.
        Assert.Equal(15f, Tween.Apply(Tween.Linear, 7f, 10f, 5f, 2f));
        Assert.Equal(10f, Tween.Apply(Tween.Linear, -1f, 10f, 5f, 2f));
        // QuadEaseIn at half the duration gives (1/2)² × 10 = 2.5.
        Assert.Equal(2.5f, Tween.Apply(Tween.QuadEaseIn, 1f, 0f, 10f, 2f));
    }
}
