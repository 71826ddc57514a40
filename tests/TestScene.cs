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

    public static T Find<T>(string name = null) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);

    /// <summary>Starts level n (one-based) from the menu and runs until its first wave is on the field.</summary>
    public static void StartLevel(int level)
    {
        Run("click Play", "click " + level);
        for (int i = 0; i < 1000 && WavesManager.Instance.CurrentWaveIndex < 0; i++) Engine.Step();
    }
}
