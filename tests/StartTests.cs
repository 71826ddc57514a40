/*
 * Checks start-up. The splash frame picks 1x or 2x art from the screen size and draws its
 * background over the whole screen before the game scene loads. The main menu then plays music,
 * shows one interstitial and sends out marching figures from a pool.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// 1280×720 selects the 2x art and 1024×768 the 1x art; either way the splash loader is gone
    /// once the game scene is up.
    /// </summary>
    [Theory]
    [InlineData(1280, 720, "2x", "SplashBackground2X")]
    [InlineData(1024, 768, "1x", "SplashBackground")]
    public void SplashPicksTheArtDrawsItsBackgroundAndLoadsTheGame(int width, int height, string platform, string background)
    {
        // Host.Start runs the splash frame, which draws, and the first frame of scene "2D".
        var output = TestScene.Capture(() => TestScene.Start(width, height));
        Assert.Contains($"[Screen] splash {background} at (x:0, y:0, width:{width}, height:{height}), art {platform}", output);
        Assert.Equal(platform, tk2dSystem.CurrentPlatform);
        Assert.Null(GameObject.Find("SceneLoader"));
        Assert.NotNull(GameManager.Instance);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MainMenuOpensWithMusicAnAdAndMarchingFigures()
    {
        TestScene.Start();
        Assert.Equal(GameManager.GameState.MainMenu, GameManager.Instance.State);
        Assert.True(GameObject.Find("MainMenu").activeSelf);
        Assert.Null(GameObject.Find("Battle"));
        Assert.True(TestScene.Find<GameMusic>().GameMusicSource.isPlaying);
        Assert.Equal(1, Chartboost.Shown);

        // A figure comes out of its pool every 2 to 3 s, draws a weapon after WeaponEnableTime and goes back after 6 s.
        var pool = TestScene.Find<UIInterface>().MarchingGuysPool;
        TestScene.StepUntil(() => pool.Pool.Any(p => p.Obj.activeSelf));
        // The first figure appears between 2 and 3 s, with 0.05 s allowed for frame steps.
        Assert.InRange(Time.time, 2f, 3.05f);
        var guy = pool.Pool.First(p => p.Obj.activeSelf).Obj.GetComponent<MarchingGuyController>();
        // 2.9 s after it appears the figure is unarmed, and 3.1 s after it holds exactly one
        // weapon; by then a second figure is out.
        TestScene.Run("wait 2.9");
        Assert.DoesNotContain(guy.MarchingGuyWeapon, w => w.activeSelf);
        TestScene.Run("wait 0.2");
        Assert.Single(guy.MarchingGuyWeapon, w => w.activeSelf);
        Assert.Equal(2, pool.Pool.Count(p => p.Obj.activeSelf));
        TestScene.Run("wait 2.95");
        // 2.9 + 0.2 + 2.95 = 6.05 s after appearing, the figure is back in its pool.
        Assert.False(guy.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
