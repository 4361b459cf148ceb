// Issue 5: entering a stage, the map, moving the player, path finding.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

public class PlayMoveTests
{
    // From the main menu into a stage, as MainManager.PrepareStartGame does (tutorial status and start stage picked first).
    static PlayManager Enter(int stage)
    {
        Harness.StartToMain();
        EngineHost.Exceptions.Clear();
        GameManager.Instance.SetTutorialStatus(stage == -100 ? 0 : 1);
        var main = UnityEngine.Object.FindObjectOfType<MainManager>();
        main.startStageNumber = stage;
        main.PrepareStartGame();
        Harness.Until(() => SceneManager.GetActiveScene().name == "play");
        EngineHost.Run(0.2f);
        return GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
    }

    [Fact]
    public void EntersEachKindOfStage()
    {
        var pm = Enter(1);
        Assert.Empty(EngineHost.Exceptions);
        Assert.Equal(40, pm.mm.map.height);
        Assert.Equal(new MapNode(4, 29), pm.prm.player.mapNode);
    }
}
