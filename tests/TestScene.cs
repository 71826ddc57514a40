using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Starts the game through example/'s host with a save folder of the test's own.</summary>
public static class TestScene
{
    public static string Start(int width = 1280, int height = 720, string saveFolder = null)
    {
        saveFolder ??= Path.Combine(Path.GetTempPath(), "td-tests-" + Guid.NewGuid().ToString("N"));
        Host.Start(width, height, saveFolder);
        return saveFolder;
    }

    public static void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
    }

    /// <summary>Runs frames until the condition holds; fails after the given span of game time.</summary>
    public static void StepUntil(Func<bool> condition, float maxSeconds = 30)
    {
        for (int i = 0; !condition(); i++)
        {
            if (i * Engine.FixedDelta > maxSeconds) throw new TimeoutException("condition not met in " + maxSeconds + " s");
            Engine.Step();
        }
    }

    public static T Find<T>(string name = null) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);

    /// <summary>Plays the running level to its end: mass death on each wave, a tap on each tutorial.</summary>
    public static void WinLevel()
    {
        for (int i = 0; i < 20000 && GameManager.Instance.State != GameManager.GameState.GameOver; i++)
        {
            if (GameManager.Instance.State == GameManager.GameState.Tutorial) Host.Tap(new Vector3(0, -2.3f, 0));
            else if (EnemyManager.Instance.ActiveUnits.Count > 0 && AbilityManager.Instance.MassDeathStartTime == 0) Host.Click("MassDeathAbility");
            Engine.Step();
        }
    }

    public static string Capture(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>Starts level n (one-based) from the menu and runs until its first wave is on the field.</summary>
    public static void StartLevel(int level, bool tutorials = true)
    {
        Run("click Play", "click " + level);
        if (!tutorials) Find<UIInterface>().IsTutor1Shown = GameManager.Instance.IsTutor2Shown = true;
        StepUntil(() => WavesManager.Instance.CurrentWaveIndex >= 0);
    }
}
