/*
 * Starts GameManager's Init coroutine, then switches to the main scene after a fixed delay.
 */
using UnityEngine;
using Zentabex;

[System.Serializable]
public class StartupPool
{
    public int size;
    public GameObject prefab;

    public StartupPool(GameObject _prefab, int _size)
    {
        prefab = _prefab;
        size = _size;
    }
}

public class SplashManager : MonoBehaviour
{
    void Start()
    {
        InitGameManager();
        // Invoke finds LoadMainScene by its name, and the timer does not wait for Init to finish.
        Invoke("LoadMainScene", 2.1f);
    }

    public void InitGameManager()
    {
        StartCoroutine(GameManager.Instance.Init());
    }

    public void LoadMainScene()
    {
        GameManager.Instance.LoadMainScene();
    }
}
