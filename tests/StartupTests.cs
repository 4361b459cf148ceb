// The start-up: the splash scene's GameManager.Init copies and patches the databases, loads the game data and
// starts the persistent managers; what they keep outlives a restart.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

/// <summary>
/// Tests of the start-up and of data that outlives a restart. Boot starts the scenes on a data path
/// and waits until GameManager reports it is initialised. Passing an earlier path again starts over
/// the files already there, which is how the tests restart. Sql runs a statement on a database
/// under Application.persistentDataPath and reads one column of the first row. The tests check the
/// loaded repository, the patch bookkeeping, the coin balance and best score, and the sound-effects
/// setting.
/// </summary>
public class StartupTests
{
    // A (re)start on dataPath through the splash until GameManager.Init has run.
    static string Boot(string dataPath = null)
    {
        // A null path means a fresh data directory for each boot.
        dataPath = dataPath ?? Harness.NewDataPath();
        Scenes.Start(dataPath);
        Harness.Until(() => GameManager.Instance.isInit);
        return dataPath;
    }

    static string Sql(string file, string sql, string column = null)
    {
        var db = new SQLiteDB();
        db.Open(Path.Combine(Application.persistentDataPath, file));
        var q = new SQLiteQuery(db, sql);
        // Step runs the statement, so updates and inserts also go through here. The result is null
        // when no row comes back or no column is asked for.
        string v = q.Step() && column != null ? q.GetString(column) : null;
        q.Release();
        db.Close();
        return v;
    }

    [Fact]
    public void SplashLoadsTheDataAndReachesMain()
    {
        var path = Boot();
        Assert.Empty(EngineHost.Exceptions);
        Assert.True(File.Exists(Path.Combine(path, "doonadb.db")) && File.Exists(Path.Combine(path, "playerdb.db")));
        var repo = RepositoryManager.Instance;
        Assert.Equal(new[] { -100, -1, 1, 2 }, repo.stageDictionary.Keys.OrderBy(k => k));
        Assert.Equal(StageType.boss, repo.stageDictionary[2].stageType);
        Assert.Equal(WeaponType.bow, repo.weaponDictionary["bow_wooden"].weaponType);
        Assert.True(repo.toolDictionary.ContainsKey("axe_wooden") && repo.potionDictionary.ContainsKey("potion_hp") && repo.materialDictionary.ContainsKey("lumber"));
        Assert.Equal(new[] { "archer", "golem", "slime" }, repo.enemyDictionary.Keys.OrderBy(k => k));
        Assert.Equal("field", repo.themeDictionary[StageTheme.field].themeName);
        Harness.Until(() => SceneManager.GetActiveScene().name == "main");
    }

    [Fact]
    public void PatchIsAppliedOnceAndPlayerDataIsKept()
    {
        var path = Boot();
        Assert.Equal("1", Sql("playerdb.db", "select patched from dbpatch where patchId = 1", "patched"));
        // The same patch flag is read through PatchManager as well, so both readers must agree.
        Assert.Equal("1", PatchManager.ExecuteDataSet("playerdb.db", "select patched from dbpatch where patchId = 1").Tables[0].Rows[0][0].ToString());
        Assert.True(RepositoryManager.Instance.playerItemFoundDictionary["axe_wooden"]);

        // The player database's edit must survive the restart, while the row added to the game
        // database must not show up. GetTranslate then gives back the key rather than "Stale".
        Sql("playerdb.db", "update upgrade set found = 0 where itemId = 'axe_wooden'");
        Sql("doonadb.db", "insert into translate (key, english) values ('stale', 'Stale')");
        Boot(path);
        Assert.False(RepositoryManager.Instance.playerItemFoundDictionary["axe_wooden"]);
        // A single dbpatch row after the second boot shows that the patch did not run again.
        Assert.Equal("1", Sql("playerdb.db", "select count(*) as n from dbpatch", "n"));
        Assert.Equal("stale", LanguageManager.Instance.GetTranslate("stale"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CoinsAndBestScoreSurviveARestart()
    {
        var path = Boot();
        ScoreManager.Instance.AddCoinToBalance(120);
        ScoreManager.Instance.RemoveCoinFromBalance(20);
        ScoreManager.Instance.SetBestScore(300);
        Harness.StartToMain(path);
        // 120 added minus 20 removed leaves a balance of 100.
        Assert.Equal((100, 300), (ScoreManager.Instance.GetCoinBalance(), ScoreManager.Instance.GetBestScore()));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SfxOffPlaysNothing()
    {
        var path = Boot();
        var sound = SoundManager.Instance;
        sound.Play("pop");
        // With sound effects on, one play gives exactly one one-shot. After SetSFXState(false) the
        // count stays at one.
        Assert.Single(sound.audioSource.oneShots);
        sound.SetSFXState(false);
        sound.Play("pop");
        Assert.Single(sound.audioSource.oneShots);
        Boot(path);
        SoundManager.Instance.Play("pop");
        // The off setting is still in force after a reboot on the same path, so nothing plays.
        Assert.Empty(SoundManager.Instance.audioSource.oneShots);
        Assert.Empty(EngineHost.Exceptions);
    }
}
