// The main scene's builder: the main menu's objects, as the scene would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zentabex;

public static partial class Scenes
{
    /// <summary>
    /// Builds the main scene's objects on each load of "main". The UI object stays inactive while
    /// it is wired, so MainUIManager's Awake finds every field set.
    /// </summary>
    public static void MainScene()
    {
        Root("MainManager", "MainManager", typeof(MainManager));
        var ui = new GameObject("MainUIManager");
        ui.SetActive(false);
        ui.tag = "MainUIManager";
        var mum = ui.AddComponent<MainUIManager>();
        // Fills the engine-typed fields, such as buttons, labels and panels. The lines below rely
        // on these being set.
        EngineHost.FillBlanks(mum);
        mum.coinWithAdButton.gameObject.SetActive(false);
        // Each label gets a LanguageComponent that points back at it, so AdjustLanguageType can
        // refresh it.
        foreach (var label in new[] { mum.audioLabel, mum.qualityLabel, mum.controlLabel })
            label.gameObject.AddComponent<LanguageComponent>().target = label;
        // One button per language, named after the enum value and placed under the language panel.
        mum.langButtons = Array.ConvertAll(new[] { LanguageType.english, LanguageType.korean, LanguageType.japanese }, t =>
            Part<LanguageButton>(mum.settingLanguagePanel, t.ToString(), b => b.languageType = t));
        mum.controlButtons = Array.ConvertAll(new[] { ControlType.swipe, ControlType.swipe2, ControlType.dpad }, t =>
            Part<ControlButton>(mum.settingControlPanel, t.ToString(), b => b.controlType = t));

        mum.upgradePanel = Part<UpgradePanelScript>(mum.transform, "upgradePanel", p =>
        {
            p.upgradeSlotPrefab = Prefab("upgradeSlot", typeof(UpgradeSlotScript)).transform;
            p.materialPrefab = Prefab("material", typeof(MaterialRequireScript)).transform;
        });
        mum.enemyPanel = Part<EnemyPanel>(mum.transform, "enemyPanel", p =>
        {
            p.enemyButtonPrefab = Prefab("enemyButton", typeof(EnemyButton)).GetComponent<EnemyButton>();
            p.questionPrefab = Prefab("question");
        });
        mum.stagePanel = Part<StagePanel>(mum.transform, "stagePanel", p =>
        {
            p.stageButtonPrefab = Prefab("stageButton", typeof(StageButton)).GetComponent<StageButton>();
            foreach (var d in new[] { GameDifficulty.normal, GameDifficulty.nightmare, GameDifficulty.hell })
                typeof(StagePanel).GetField(d + "Button").SetValue(p, Part<GameDifficultyButton>(p.transform, d + "Button",
                    b => b.gameDifficulty = d).button);
        });
        // Runs while the UI is still inactive, so the includeInactive search also finds hidden
        // buttons.
        ClickSounds(ui);
        ui.SetActive(true);
    }

    // A part of the scene under parent: an object carrying T (and the Button T.button, if it has one), wired, blanks filled.
    static T Part<T>(Transform parent, string name, Action<T> wire = null) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var c = go.AddComponent<T>();
        // A Button is added only when T has a public field named button.
        typeof(T).GetField("button")?.SetValue(c, go.AddComponent<Button>());
        // The wire callback runs before the blanks are filled, so the fields it sets are in place
        // first.
        wire?.Invoke(c);
        EngineHost.FillBlanks(c);
        return c;
    }
}
