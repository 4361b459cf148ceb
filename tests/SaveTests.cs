// Saves: SaveManager.Save writes the run with BinaryFormatter, Load reads it back through SaveDataBinder.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;
using Zentabex;

/// <summary>
/// Builds a run's SaveData after booting the splash: one weapon slot with its repository data, a
/// material, a potion, a score, an enemy, an object and a 10 by 40 object grid. The first test
/// saves it and loads it back, checking the values and the concrete item types. The second swaps in
/// an item type from the test assembly, which Save accepts but Load rejects with a
/// SerializationException that names the type.
/// </summary>
public class SaveTests
{
    /// <summary>
    /// A serializable ItemModel subclass from outside the game, used as the foreign type.
    /// </summary>
    [Serializable] public class ForeignItem : ItemModel { }

    // After the start-up, a run's data as PlayManager.SaveGame gathers it (slots from the repository, the score, map objects).
    static SaveData Run()
    {
        Scenes.Start(Harness.NewDataPath());
        Harness.Until(() => GameManager.Instance.isInit);
        var repo = RepositoryManager.Instance;
        // The seventh constructor argument is durability and the eighth is quantity, as the load
        // test checks with 7 and 3.
        var weapon = new Slot(0, true, ItemType.weapon, "bow_wooden", "", "", 7, 1) { itemData = repo.weaponDictionary["bow_wooden"] };
        // Stats are filled from the repository so that the capacity of 3 is saved with the bow.
        weapon.itemData.stats = repo.GetItemStats("bow_wooden");
        var potion = new Slot(0, true, ItemType.potion, "potion_hp", "", "", 0, 2) { itemData = repo.potionDictionary["potion_hp"] };
        // The score is reset first, so 30 for kills plus 5 for coins gives the 35 checked after
        // the load.
        ScoreManager.Instance.ResetScore();
        ScoreManager.Instance.AddScore(30, ScoreType.kill);
        ScoreManager.Instance.AddScore(5, ScoreType.coin);
        // A grid of 10 by 40 matches stage 1's size. One cell is set so the grid's contents can be
        // compared after the load.
        var objects = new int[10, 40];
        objects[4, 12] = (int)MapObjectType.nonstandable;
        return new SaveData
        {
            seed = "seed", gameDifficulty = GameDifficulty.nightmare, stageNumber = 1, nextStageNumber = 2, characterId = "zentabex",
            playerMapNode = new MapNode(4, 29), health = 5, equipmentSlots = new List<Slot> { weapon },
            materialSlots = new List<Slot> { new Slot(0, true, ItemType.material, "lumber", "", "", 0, 3) }, instantSlots = new List<Slot> { potion },
            enemyData = new List<SaveEnemyData> { new SaveEnemyData(new MapNode(3, 15), Direction.Down, "slime", 2, false) },
            objectData = new List<SaveObjectData> { new SaveObjectData(MapObjectType.nonstandable, new MapNode(4, 12), Direction.Up, "chest_wooden", false, 0, 0, 0f, "gem", "") },
            objects = objects, scoreData = ScoreManager.Instance.scoreData, questId = "tree", questValue = 2,
        };
    }

    [Fact]
    public void SaveThenLoadGivesTheRunBack()
    {
        var run = Run();
        SaveManager.Instance.Save(run);
        var d = SaveManager.Instance.Load();

        Assert.Equal(GameDifficulty.nightmare, d.gameDifficulty);
        Assert.Equal(29, d.playerMapNode.y);
        // IsType needs the exact WeaponModel type, so the binder must restore the concrete item
        // class.
        var bow = Assert.IsType<WeaponModel>(d.equipmentSlots[0].itemData);
        Assert.Equal(new object[] { "bow_wooden", 7, WeaponType.bow, 3 }, new object[] { bow.itemId, d.equipmentSlots[0].durability, bow.weaponType, bow.stats.capacity });
        Assert.Equal(3, d.materialSlots[0].quantity);
        Assert.IsType<PotionModel>(d.instantSlots[0].itemData);
        Assert.Equal(new[] { 35, 30, 5 }, new[] { d.scoreData.score, d.scoreData.killScore, d.scoreData.coinScore });
        Assert.Equal(("chest_wooden", "gem", 12), (d.objectData[0].objectId, d.objectData[0].stringValue1, d.objectData[0].mapNode.y));
        Assert.Equal((int)MapObjectType.nonstandable, d.objects[4, 12]);
        Assert.Equal(("slime", 2, "tree"), (d.enemyData[0].enemyId, d.enemyData[0].health, d.questId));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SaveHoldingAForeignTypeIsRefused()
    {
        var data = Run();
        data.equipmentSlots[0].itemData = new ForeignItem();
        SaveManager.Instance.Save(data);
        var e = Assert.Throws<SerializationException>(() => SaveManager.Instance.Load());
        Assert.Contains("ForeignItem", e.Message);
    }
}
