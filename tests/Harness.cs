// Test helpers: each test starts a fresh world on a fresh persistentDataPath (fresh PlayerPrefs),
// runs the game's start-up through the example's scene builders and steps frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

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

    public static PlayManager Pm => GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();

    // From the main menu into a stage as the start button does (MainManager.PrepareStartGame, tutorial status and
    // start stage set first), on the map of a fixed seed; before() sets the rest of what the menu would have set.
    public static PlayManager EnterPlay(int stage, string dataPath = null, Action before = null)
    {
        StartToMain(dataPath);
        EngineHost.Exceptions.Clear();
        GameManager.Instance.SetTutorialStatus(stage == -100 ? 0 : 1);
        GameManager.Instance.isRandomSeed = false;
        GameManager.Instance.currentSeed = "";
        before?.Invoke();
        var main = UnityEngine.Object.FindObjectOfType<MainManager>();
        main.startStageNumber = stage;
        main.PrepareStartGame();
        Until(() => SceneManager.GetActiveScene().name == "play" && Pm.isGamePlaying);
        EngineHost.Run(0.5f);
        return Pm;
    }

    // A second part of its own material under a placeholder prefab's body, before the prefab is spawned.
    public static void SecondPart(string prefab)
    {
        var body = ((GameObject)Resources.Load(prefab)).GetComponentInChildren<Renderer>();
        body.sharedMaterial = new Material { name = "first" };
        var part = EngineHost.MakePrefab(new GameObject("part", typeof(Renderer)));
        part.GetComponent<Renderer>().sharedMaterial = new Material { name = "second" };
        part.transform.SetParent(body.transform);
    }

    public static string Looks(Transform body) => string.Join(" ", body.GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial.name));

    // A swipe of 30 px from (100,100), then the frames that follow.
    public static void Swipe(Direction d, float seconds)
    {
        Input.mousePosition = new Vector3(100, 100, 0);
        Input.SetMouseButton(0, true);
        EngineHost.Step();
        Input.mousePosition = new Vector3(d == Direction.Right ? 130 : d == Direction.Left ? 70 : 100, d == Direction.Up ? 130 : d == Direction.Down ? 70 : 100, 0);
        EngineHost.Step();
        Input.SetMouseButton(0, false);
        EngineHost.Run(seconds);
    }
}
