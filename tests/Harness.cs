// Test helpers: each test starts a fresh world on a fresh persistentDataPath (fresh PlayerPrefs),
// runs the game's start-up through the example's scene builders and steps frames.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    public static string NewDataPath()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Splash to the started main menu, on the given (or a fresh) persistentDataPath.
    public static void StartToMain(string dataPath = null)
    {
        Scenes.Start(dataPath ?? NewDataPath());
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "main"), "main scene not reached");
        EngineHost.Run(0.1f);
    }

    public static void Until(Func<bool> done, float maxSeconds = 10f) => Assert.True(EngineHost.RunUntil(done, maxSeconds));
}
