// The scene builders: each scene's root objects with their scripts and tags, the game-typed fields wired,
// engine-typed fields filled with blank placeholders (engine scenes are not written; there is no art).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zentabex;

public static partial class Scenes
{
    // A fresh world on persistentDataPath, with the splash scene built and each later scene built as it loads.
    public static void Start(string persistentDataPath)
    {
        EngineHost.Reset(persistentDataPath);
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        Splash();
    }

    public static void Build(string scene)
    {
        if (scene == "main") MainScene();
        else if (scene == "play") PlayScene();
    }

    // A scene object: made inactive, its components added and blanks filled, then activated (Awake runs then).
    public static GameObject Root(string name, string tag, params Type[] types)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (tag != null) go.tag = tag;
        foreach (var t in types) EngineHost.FillBlanks(go.AddComponent(t));
        go.SetActive(true);
        return go;
    }

    // A game-typed field: a child object carrying that component, blanks filled, assigned to the field.
    public static T Child<T>(Component owner, string field) where T : Component
    {
        var go = new GameObject(field);
        go.transform.SetParent(owner.transform);
        var c = go.AddComponent<T>();
        EngineHost.FillBlanks(c);
        owner.GetType().GetField(field).SetValue(owner, c);
        return c;
    }

    // A placeholder prefab made by the host, carrying these components.
    public static GameObject Prefab(string name, params Type[] types)
    {
        var go = EngineHost.MakePrefab(new GameObject(name));
        foreach (var t in types) EngineHost.FillBlanks(go.AddComponent(t));
        return go;
    }

    public static void Splash()
    {
        foreach (var t in new[] { typeof(GameManager), typeof(PatchManager), typeof(RepositoryManager), typeof(SpriteManager),
            typeof(CraftManager), typeof(MusicManager), typeof(SoundManager), typeof(LanguageManager), typeof(AdsManager),
            typeof(GPGSManager), typeof(QuestManager), typeof(ScoreManager), typeof(SaveManager) })
            Root(t.Name, null, t);
        GameManager.Instance.isRandomSeed = true;
        Root("SplashManager", null, typeof(SplashManager));
    }

    // The scene's buttons play their click, as the scenes put ZentabexButton on them.
    static void ClickSounds(GameObject root)
    {
        foreach (var b in root.GetComponentsInChildren<Button>(true)) b.gameObject.AddComponent<ZentabexButton>();
    }
}
