// The start: plays the engine's part. Builds the splash scene, steps frames through the game's start-up
// to the main scene, and exits once the main menu has started.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Start(null);
        bool started = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "main", 10f);
        EngineHost.Run(0.5f);
        Console.WriteLine(started ? "main menu started" : "the main scene was not reached");
        foreach (var e in EngineHost.Exceptions) Console.WriteLine("exception: " + e.Message);
        return started && EngineHost.Exceptions.Count == 0 ? 0 : 1;
    }
}
