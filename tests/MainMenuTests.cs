// The main menu's jobs, driven through the game's own code on the example's main scene: the menu itself, start
// (each new run with its own seed), continue, tutorial, upgrades, coins for an ad, the bestiary, stages, settings,
// Google Play and the test components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zentabex;

/// <summary>
/// Each test boots the game from the splash through Menu, presses the menu's buttons, and then
/// checks the menu widgets, PlayerPrefs, the save file, the player database and the exceptions the
/// engine host recorded.
/// </summary>
public class MainMenuTests
{
    /// <summary>
    /// The lookup by tag runs on every read, so after a new Menu call it returns the menu of the
    /// main scene that was just built.
    /// </summary>
    static MainUIManager mum => GameObject.FindGameObjectWithTag("MainUIManager").GetComponent<MainUIManager>();
    static GameManager gm => GameManager.Instance;

    // Splash to the started menu; before() runs once the game data is loaded, before the main scene is built.
    static MainUIManager Menu(Action before = null, string dataPath = null)
    {
        // Each call gets a fresh data path unless one is passed in. Passing the same path again,
        // as the settings test does, boots over the PlayerPrefs and files that the earlier boot
        // wrote.
        Scenes.Start(dataPath ?? Harness.NewDataPath());
        Harness.Until(() => gm.isInit);
        // The splash is still waiting when before() runs, so any PlayerPrefs, saves and histories
        // it writes are in place when the menu reads them.
        before?.Invoke();
        Harness.Until(() => SceneManager.GetActiveScene().name == "main");
        // The extra 0.1 s lets the main scene's start-up code fill its labels and panels before
        // the caller checks them.
        EngineHost.Run(0.1f);
        return mum;
    }

    /// <summary>
    /// The listeners are invoked directly, so the click fires even if the button is inactive or not
    /// interactable. The 0.1 s run after it lets coroutines and animations started by the click
    /// move forward.
    /// </summary>
    static void Click(Button b) { b.onClick.Invoke(); EngineHost.Run(0.1f); }

    /// <summary>
    /// Captures whatever is written to Console.Out while a runs. The previous writer is restored in
    /// finally, so a failing assertion inside a cannot leave later output captured.
    /// </summary>
    static string Logged(Action a)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { a(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    /// <summary>
    /// Only stage, difficulty and seed are set in the save. The menu shows stage -1 as the town and
    /// stage -100 as the tutorial.
    /// </summary>
    static void Save(int stage, GameDifficulty d, string seed = "s") =>
        SaveManager.Instance.Save(new SaveData { stageNumber = stage, gameDifficulty = d, seed = seed });

    /// <summary>
    /// Reads an upgrade's level straight from playerdb.db under the persistent data path, so the
    /// stored value is checked rather than the panel's label. It steps once and reads the first
    /// matching row.
    /// </summary>
    static int StoredLevel(string itemId)
    {
        var db = new SQLiteDB();
        db.Open(Application.persistentDataPath + "/playerdb.db");
        var q = new SQLiteQuery(db, "select level from upgrade where itemId=?");
        q.Bind(itemId);
        q.Step();
        int level = q.GetInteger("level");
        q.Release();
        db.Close();
        return level;
    }

    // A run starts: the play scene is loaded 1.05 s after the click, not before.
    static void PlayLoads()
    {
        // Click has already run 0.1 s, so at this point, 0.9 s after the click, the main scene
        // must still be active and nothing may have thrown.
        EngineHost.Run(0.8f);
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineHost.Exceptions);
        // The 0.3 s limit means play must be active by 1.2 s after the click.
        Harness.Until(() => SceneManager.GetActiveScene().name == "play", 0.3f);
    }

    [Fact]
    public void MenuAppearsWithCoinsScoreStartItemsContinueAndLogo()
    {
        var ui = Menu(() =>
        {
            PlayerPrefs.SetInt("coin", 250);
            PlayerPrefs.SetInt("bestscore", 1234);
            PlayerPrefs.SetString("language", "korean");
            // With stage -1 on nightmare, the continue panel should show the town's name in Korean
            // next to the nightmare sprite.
            Save(-1, GameDifficulty.nightmare);
        });
        Assert.Empty(EngineHost.Exceptions);
        Assert.Equal("250", ui.coinText.text);
        Assert.Equal("1234", ui.scoreLabel.text);
        // The start weapon and tool are drawn from these pairs, so the test checks only that each
        // is a member. The sprites must then be named after the ids that were drawn.
        Assert.Contains(gm.startWeaponId, new[] { "dagger_wooden", "bow_wooden" });
        Assert.Contains(gm.startToolId, new[] { "axe_wooden", "pickaxe_stone" });
        Assert.Equal(gm.startWeaponId, ui.startWeapon.sprite.name);
        Assert.Equal(gm.startToolId, ui.startTool.sprite.name);
        Assert.Equal("1", ui.startWeaponLevel.text);
        // Only the range of the potion count, 1 to 3, is checked.
        Assert.InRange(int.Parse(ui.startPotionQuantity.text), 1, 3);
        Assert.Equal(gm.startBombQuantity.ToString(), ui.startBombQuantity.text);
        Assert.Same(ui.koreanLogo, ui.logoImage.sprite);
        Assert.True(ui.continuePanel.activeSelf);
        // Translated labels begin with their language tag, here [ko], which shows which language's
        // text was used.
        Assert.Equal("[ko] Town", ui.saveStageNumberText.text);
        Assert.Same(ui.nightmareSprite, ui.saveDifficultyImage.sprite);

        Save(-100, GameDifficulty.hell);
        // The panel does not follow the save on its own, so every change to the save is followed
        // by SetContinuePanel to read it again.
        ui.SetContinuePanel();
        Assert.Equal("[ko] Tutorial", ui.saveStageNumberText.text);
        Assert.Same(ui.hellSprite, ui.saveDifficultyImage.sprite);
        Save(2, GameDifficulty.normal);
        ui.SetContinuePanel();
        // A battle stage is shown as its plain number, without translation.
        Assert.Equal("2", ui.saveStageNumberText.text);
        SaveManager.Instance.RemoveSave();
        ui.SetContinuePanel();
        // Once the save is removed, the panel hides.
        Assert.False(ui.continuePanel.activeSelf);
    }

    [Fact]
    public void StartRemovesSaveAndStartsTutorialFirstThenChosenStage()
    {
        var dp = Harness.NewDataPath();
        // Start must delete the save written before boot, so save.data under this data path must
        // be gone.
        var ui = Menu(() => Save(2, GameDifficulty.normal), dp);
        Click(ui.startButton);
        Assert.False(File.Exists(Path.Combine(dp, "save.data")));
        Assert.False(gm.isContinueGame);
        // The tutorial was never finished, so start goes to the tutorial stage -100 and records
        // stage 1 as the battle that comes after it.
        Assert.Equal(-100, gm.currentStageNumber);
        Assert.Equal(1, gm.nextBattleStageNumber);
        Assert.Contains("fadeout", ui.faderAnimator.triggers);
        PlayLoads();

        // With the tutorial finished and 2 stored under startstage1, start goes straight to stage
        // 2.
        ui = Menu(() => { gm.SetTutorialStatus(1); PlayerPrefs.SetInt("startstage1", 2); });
        Click(ui.startButton);
        Assert.Equal(2, gm.currentStageNumber);
        PlayLoads();

        // each new run draws its own seed (the clock's time, to the second), and with it its own map of stage 1
        var runs = new List<(string seed, int[,] objects)>();
        // Before each of the two runs, the loop sleeps in 50 ms steps until the clock's second
        // differs from every seed drawn so far. Without this wait, both runs could start in the
        // same second and draw the same seed.
        for (int i = 0; i < 2; i++)
        {
            while (runs.Any(r => r.seed == DateTime.Now.ToString())) Thread.Sleep(50);
            ui = Menu(() => gm.SetTutorialStatus(1));
            Click(ui.startButton);
            PlayLoads();
            // The map's objects are read only after isGamePlaying turns true, when the stage has
            // been built.
            Harness.Until(() => Harness.Pm.isGamePlaying);
            runs.Add((gm.currentSeed, Harness.Pm.mm.map.objects));
        }
        Assert.NotEqual(runs[0].seed, runs[1].seed);
        Assert.NotEqual(runs[0].objects, runs[1].objects);
        Assert.Empty(EngineHost.Exceptions);
    }

    // A continue keeps the saved seed, though new runs draw their own.
    [Fact]
    public void ContinueLoadsTheSavedRunAtItsDifficulty()
    {
        // "saved seed" cannot come from the clock, so finding it in currentSeed shows that
        // continue took the seed from the save.
        var ui = Menu(() => { gm.SetTutorialStatus(1); Save(2, GameDifficulty.hell, "saved seed"); });
        Click(ui.continueButton);
        Assert.True(gm.isContinueGame);
        Assert.Equal(GameDifficulty.hell, gm.GetGameDifficulty());
        Assert.Equal("saved seed", gm.currentSeed);
        PlayLoads();
    }

    [Fact]
    public void TutorialButtonResetsTutorialAndStartsIt()
    {
        var ui = Menu(() => gm.SetTutorialStatus(1));
        Click(ui.tutorialButton);
        // The tutorial flag is written back from 1 to 0. The default of -1 would only show up if
        // the key were missing.
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial", -1));
        Assert.Equal(-100, gm.currentStageNumber);
        PlayLoads();
    }

    [Fact]
    public void UpgradePanelListsSelectsAndUpgrades()
    {
        // 25 coins cover one upgrade at 10 and a second at 10, but not the dagger's next cost of
        // 20.
        var ui = Menu(() => PlayerPrefs.SetInt("coin", 25));
        var up = ui.upgradePanel;
        Click(ui.upgradePanelButton);
        Assert.Contains("fadein", ui.upgradePanelAnimator.triggers);
        UpgradeSlotScript[] Slots(Transform t) => t.Cast<Transform>().Select(s => s.GetComponent<UpgradeSlotScript>()).ToArray();
        // Slots are listed in the containers' child order. The armor, shield and helmet rows hold
        // one item each.
        Assert.Equal(new[] { "dagger_wooden", "bow_wooden", "crossbow_wooden", "shotgun_iron" }, Slots(up.weaponItemContainer).Select(s => s.itemData.itemId));
        Assert.Equal(new[] { "axe_wooden", "pickaxe_stone" }, Slots(up.toolItemContainer).Select(s => s.itemData.itemId));
        Assert.Single(Slots(up.armorItemContainer));
        Assert.Single(Slots(up.shieldItemContainer));
        Assert.Single(Slots(up.helmetItemContainer));
        var bow = Slots(up.weaponItemContainer)[1];
        // The bow has not been found yet, so its slot shows the lock and its image is tinted
        // black.
        Assert.True(bow.lockedImage.gameObject.activeSelf);
        Assert.Equal(Color.black, bow.itemImage.color);

        // The panel opens with the dagger selected: level 1 of 5, attack going from 2 to 3, a cost
        // of 10 and 2 lumber as the material.
        Assert.Equal("Wooden dagger", up.infoTitle.text);
        Assert.Equal("等级 1/5", up.infoLevelText.text);
        Assert.Contains("Attack <color=#fff>2</color> -> <color=#B200FF>3</color>", up.infoDesc.text);
        Assert.Equal("10", up.upgradeButtonText2.text);
        var material = up.materialContainer.Cast<Transform>().Single().GetComponent<MaterialRequireScript>();
        Assert.Equal("Lumber", material.materialName.text);
        Assert.Equal("2", material.quantity.text);
        Assert.True(up.upgradeButton.interactable);

        Click(up.upgradeButton);
        // 25 - 10 leaves 15. The new level is read from the database. The next cost, 20, is more
        // than 15, so the button turns off.
        Assert.Equal("15", ui.coinText.text);
        Assert.Equal(2, StoredLevel("dagger_wooden"));
        Assert.Equal("等级 2/5", up.infoLevelText.text);
        Assert.Equal("20", up.upgradeButtonText2.text);
        Assert.False(up.upgradeButton.interactable);

        // Clicking the locked bow leaves the dagger's info in place.
        Click(Slots(up.weaponItemContainer)[1].button);
        Assert.Equal("Wooden dagger", up.infoTitle.text);
        Click(Slots(up.toolItemContainer)[1].button);
        Assert.Equal("Stone pickaxe", up.infoTitle.text);
        // The pickaxe also costs 10, so 15 - 10 leaves 5. After this one upgrade it shows Highest
        // level, and its button stays off.
        Click(up.upgradeButton);
        Assert.Equal(5, ScoreManager.Instance.GetCoinBalance());
        Assert.Equal(2, StoredLevel("pickaxe_stone"));
        Assert.False(up.upgradeButton.interactable);
        Assert.Equal("Highest level", up.upgradeButtonText3.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CoinForAdAddsHundredCoinsAndHidesButton()
    {
        var ui = Menu(() => PlayerPrefs.SetInt("coin", 7));
        // The button is shown by hand first, so the click does not depend on the menu choosing to
        // show it.
        ui.coinWithAdButton.gameObject.SetActive(true);
        Click(ui.coinWithAdButton);
        // 7 + 100 gives 107, in both the label and the coin key.
        Assert.Equal("107", ui.coinText.text);
        Assert.Equal(107, PlayerPrefs.GetInt("coin"));
        Assert.False(ui.coinWithAdButton.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BestiaryShowsSeenEnemiesAndTheirStats()
    {
        // Before boot, only the slime is given a history, with the value 2.
        var ui = Menu(() => RepositoryManager.Instance.SetEnemyHistory("slime", 2));
        Click(ui.enemyButton);
        var buttons = ui.enemyPanel.enemyButtonWrapper.Cast<Transform>().Select(t => t.GetComponent<EnemyButton>()).ToArray();
        // Enemies not yet seen are listed as ??? with a black image and a disabled button.
        Assert.Equal(new[] { "Slime", "???", "???" }, buttons.Select(b => b.enemyNameText.text));
        Assert.Equal(Color.yellow, buttons[0].stars[0].color);
        Assert.False(buttons[1].button.interactable);
        Assert.Equal(Color.black, buttons[1].enemyImage.color);
        // Counts are shown as whole percents: 1 of 3 found gives 33%, and 2 of 9 stars gives 22%.
        Assert.Equal("发现怪物 1/3 (33%)", ui.enemyPanel.enemyFoundStatus.text);
        Assert.Equal("怪物星级 2/9 (22%)", ui.enemyPanel.enemyStarStatus.text);

        Click(buttons[0].button);
        Assert.Contains("Hp - 2", ui.enemyPanel.enemyInfoText.text);
        Assert.True(ui.enemyPanel.enemyInfoText.gameObject.activeSelf);
        // The wrapper holds a single display model whose Enemy component is disabled.
        var model = ui.enemyPanel.enemyWrapper.Cast<Transform>().Single().GetComponent<Enemy>();
        Assert.False(model.enabled);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void StagePanelLocksDifficultiesListsStagesAndStoresTheChoice()
    {
        // A history value of 2 for 1 unlocks nightmare but not hell, and this is checked before
        // the panel is opened.
        var ui = Menu(() => { gm.SetTutorialStatus(1); RepositoryManager.Instance.SetStageHistory(1, 2); });
        var sp = ui.stagePanel;
        Assert.True(sp.nightmareButton.interactable);
        Assert.False(sp.hellButton.interactable);
        Click(ui.StageButton);
        // The panel opens showing the normal difficulty message.
        Assert.Equal("Normal difficulty", sp.difficultyMessage.text);
        Click(sp.nightmareButton);
        Assert.Equal("Nightmare difficulty", sp.difficultyMessage.text);
        Assert.Same(ui.nightmareSprite, ui.gameDifficultyImage.sprite);
        var stages = sp.stageButtonWrapper.Cast<Transform>().Select(t => t.GetComponent<StageButton>()).ToArray();
        // Two stages are listed. Only stage 2 carries the boss mark, and only stage 1 carries the
        // complete mark.
        Assert.Equal(new[] { 1, 2 }, stages.Select(s => s.stageNumber));
        Assert.Equal(new[] { false, true }, stages.Select(s => s.bossImage.enabled));
        Assert.Equal(new[] { true, false }, stages.Select(s => s.completeImage.enabled));

        // Choosing stage 2 on nightmare stores 2 under startstage2 and fades the panel out. Start
        // then begins at stage 2.
        Click(stages[1].button);
        Assert.Equal(2, PlayerPrefs.GetInt("startstage2"));
        Assert.Contains("fadeout", sp.animator.triggers);
        Click(ui.startButton);
        Assert.Equal(2, gm.currentStageNumber);
        PlayLoads();
    }

    [Fact]
    public void SettingsSwitchLanguageControlQualityAudioAndOpenLinks()
    {
        var dp = Harness.NewDataPath();
        // The data path is kept so that the second boot at the end reads what these clicks stored.
        var ui = Menu(null, dp);
        Click(ui.settingButton);
        Assert.Contains("fadein", ui.settingPanelAnimator.triggers);
        // Opening settings is the first sound since boot: exactly one pop.
        Assert.Equal(new[] { "pop" }, SoundManager.Instance.audioSource.oneShots.Select(c => c.name));
        Click(ui.languageButton);
        Assert.False(ui.settingMainPanel.gameObject.activeSelf);
        // Only the first language, the current one, has its border shown.
        Assert.Equal(new[] { true, false, false }, ui.langButtons.Select(b => b.borderImage.enabled));
        // The third language switches the menu to Japanese at once: labels gain [ja], the logo
        // changes, and the main settings panel comes back.
        Click(ui.langButtons[2].button);
        Assert.Equal("[ja] On", ui.audioLabel.text);
        Assert.Same(ui.japaneseLogo, ui.logoImage.sprite);
        Assert.True(ui.settingMainPanel.gameObject.activeSelf);

        Click(ui.controlButton);
        Assert.True(ui.settingControlPanel.gameObject.activeSelf);
        // The third control button stores dpad and updates both the label and the icon.
        Click(ui.controlButtons[2].button);
        Assert.Equal("dpad", PlayerPrefs.GetString("control"));
        Assert.Equal("[ja] D-pad", ui.controlLabel.text);
        Assert.Same(ui.controlDpadImage, ui.controlIcon.sprite);

        // Quality alternates between two values. The first click stores 1 and shows Low, the
        // second shows High, and the third brings back Low, which the reboot later reads.
        Click(ui.qualityButton);
        Assert.Equal(1, PlayerPrefs.GetInt("quality"));
        Assert.Equal("[ja] Low", ui.qualityLabel.text);
        Click(ui.qualityButton);
        Assert.Equal("[ja] High", ui.qualityLabel.text);
        Click(ui.qualityButton);
        // The sfx button turns both sound effects and music off and the shared audio label reads
        // Off. The music button then turns music alone back on.
        Click(ui.sfxButton);
        Assert.False(SoundManager.Instance.GetSFXState());
        Assert.False(MusicManager.Instance.GetMusicState());
        Assert.Equal("[ja] Off", ui.audioLabel.text);
        Click(ui.musicButton);
        Assert.True(MusicManager.Instance.GetMusicState());
        Assert.Same(ui.musicOnImage, ui.musicIcon.sprite);

        Click(ui.creditButton);
        Assert.True(ui.settingCreditPanel.gameObject.activeSelf);
        // The first back closes the credit panel. The second closes settings entirely and leaves
        // SettingMenuType.None.
        Click(ui.settingBackButton);
        Assert.False(ui.settingCreditPanel.gameObject.activeSelf);
        Click(ui.settingBackButton);
        Assert.Equal(SettingMenuType.None, ui.settingMenuType);
        Assert.Contains("fadeout", ui.settingPanelAnimator.triggers);
        // Each link is checked through the OpenURL line written to the captured console output.
        var log = Logged(() => { Click(ui.telsatroTwitterButton); Click(ui.telsatroMailButton); Click(ui.zentabexGameButton); });
        Assert.Contains("OpenURL: twitter://user?user_id=examplestudio", log);
        Assert.Contains("OpenURL: mailto:contact@studio.example", log);
        Assert.Contains("OpenURL: http://studio.example/zentabex", log);
        Assert.Empty(EngineHost.Exceptions);

        // Booting again on the same data path restores language, quality, audio and control as
        // they were left.
        ui = Menu(null, dp);
        Assert.Same(ui.japaneseLogo, ui.logoImage.sprite);
        Assert.Equal("[ja] Low", ui.qualityLabel.text);
        Assert.Equal("[ja] Off", ui.audioLabel.text);
        Assert.Equal("[ja] D-pad", ui.controlLabel.text);
    }

    // Never signed in here: the sign-in's own callback stores the failure, and the boards answer without one.
    [Fact]
    public void GooglePlaySignInFailsAndBoardsStillOpen()
    {
        // bLogin is forced to true before the main scene starts, so the false that follows can
        // only come from the sign-in callback.
        var ui = Menu(() => GPGSManager.Instance.bLogin = true);
        Assert.False(GPGSManager.Instance.bLogin);
        // Both boards must still open without throwing while nobody is signed in.
        Click(ui.leaderBoardButton);
        Click(ui.achievementButton);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TestHarnessComponentsReachTheirTargets()
    {
        var ui = Menu();
        string log = Logged(() =>
        {
            Scenes.Root("Test", null, typeof(TestManager), typeof(SaveTest), typeof(Developer));
            EngineHost.Step();
        });
        Assert.Contains("\n1\n2\n6\n", log.Replace("\r", ""));
        // One of these components leaves the dagger at level 2 in the database.
        Assert.Equal(2, StoredLevel("dagger_wooden"));

        var tm = UnityEngine.Object.FindObjectOfType<TestManager>();
        // TestManager and the main UI each have the same five buttons, and each set must log
        // GPGSManager's achievement call after C and its logout after D.
        foreach (var set in new[] { new[] { tm.test0, tm.testA, tm.testB, tm.testC, tm.testD }, new[] { ui.test0, ui.testA, ui.testB, ui.testC, ui.testD } })
        {
            // bLogin is set to true before each set, so the false afterwards comes from that set's
            // logout.
            GPGSManager.Instance.bLogin = true;
            // Removing \r lets the line checks hold with either line ending.
            log = Logged(() => { foreach (var b in set) Click(b); }).Replace("\r", "");
            Assert.False(GPGSManager.Instance.bLogin);
            Assert.Contains("C\nGPGSManager.Achievement()\n", log);
            Assert.Contains("D\nGPGSManager.LogoutGPGS()\n", log);
        }

        var st = UnityEngine.Object.FindObjectOfType<SaveTest>();
        // Two numbers are added, saved and one is removed. Load must then restore exactly the two
        // numbers that were saved.
        Click(st.addNumberButton);
        Click(st.addNumberButton);
        var numbers = st.integerList.ToArray();
        Click(st.saveButton);
        Click(st.removeNumberButton);
        Assert.Single(st.integerList);
        Click(st.loadButton);
        Assert.Equal(numbers, st.integerList);
        // The save data button reads the SaveManager save, here stage 7.
        Save(7, GameDifficulty.normal);
        Click(st.loadSaveDataButton);
        Assert.Equal(7, st.saveData.stageNumber);
        Assert.Empty(EngineHost.Exceptions);
    }
}
