// The main scene's builder: the main menu's objects, as the scene would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Zentabex;

public static partial class Scenes
{
    public static void MainScene()
    {
        var ui = new GameObject("MainUIManager");
        ui.SetActive(false);
        ui.tag = "MainUIManager";
        var mum = ui.AddComponent<MainUIManager>();
        EngineHost.FillBlanks(mum);
        Child<UpgradePanelScript>(mum, "upgradePanel");
        Child<EnemyPanel>(mum, "enemyPanel");
        Child<StagePanel>(mum, "stagePanel");
        ui.SetActive(true);
        Root("MainManager", "MainManager", typeof(MainManager));
    }
}
