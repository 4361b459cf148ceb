// Issue 5: entering a stage, the map, moving the player, path finding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

public class PlayMoveTests
{
    static PlayManager Pm => GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();

    // From the main menu into a stage, as the start button does (MainManager.PrepareStartGame, tutorial status and start stage set first).
    static PlayManager Enter(int stage, string control = "swipe")
    {
        Harness.StartToMain();
        EngineHost.Exceptions.Clear();
        PlayerPrefs.SetString("control", control);
        GameManager.Instance.SetTutorialStatus(stage == -100 ? 0 : 1);
        var main = UnityEngine.Object.FindObjectOfType<MainManager>();
        main.startStageNumber = stage;
        main.PrepareStartGame();
        Harness.Until(() => SceneManager.GetActiveScene().name == "play");
        EngineHost.Run(0.5f);
        return Pm;
    }

    static void CheckStage(PlayManager pm, int contentRows, bool battle)
    {
        var map = pm.mm.map;
        Assert.Equal(10 + contentRows + 10, map.height);
        var p = pm.prm.player;
        Assert.Equal(new MapNode(4, map.height - 11), p.mapNode);
        Assert.Equal(Direction.Up, p.direction);
        Assert.Equal((int)MapObjectType.player, map.objects[4, map.height - 11]);
        Assert.True(p.transform.position == pm.mm.GetPositionFromMapNode(p.mapNode));
        Assert.Equal(new[] { 1f, 14f, map.width - 2f, map.height - 13f }, new[] { pm.cc.minBoundary.x, pm.cc.minBoundary.y, pm.cc.maxBoundary.x, pm.cc.maxBoundary.y });
        var boss = pm.em.spawnedEnemyList.Where(e => e.isBoss).ToList();
        Assert.Equal(battle ? 1 : 0, boss.Count);
        if (battle) Assert.Equal((new MapNode(4, 9), pm.currentStageData.boss), (boss[0].mapNode, boss[0].data.enemyId));
        Assert.Equal(battle, UnityEngine.Object.FindObjectsOfType<Shrine>().Length > 0);
        // every object cell holds what stands on it: enemies in the enemy list, the rest spawned by ObjectManager
        for (int y = 0; y < map.height; y++)
            for (int x = 0; x < map.width; x++)
            {
                int o = map.objects[x, y];
                if (o == (int)MapObjectType.enemy) Assert.Contains(pm.em.spawnedEnemyList, e => e.mapNode.x == x && e.mapNode.y == y);
                else if (o >= (int)MapObjectType.nonstandable) Assert.NotEmpty(pm.om.GetObjectsFromDic(new MapNode(x, y)));
            }
        CheckSectors(pm);
    }

    // Sectors within two of the player's are rendered (blocks from the pool under the sector), the others hidden.
    static void CheckSectors(PlayManager pm)
    {
        var mm = pm.mm;
        int sector = pm.prm.player.mapNode.y / Map.sectorHeight;
        for (int i = 0; i < mm.terrainSectorList.Count; i++)
        {
            bool shown = Math.Abs(i - sector) <= 2;
            Assert.Equal(shown ? 10 * (mm.map.width + 2 * Map.padding) : 0, mm.terrainSectorList[i].childCount);
            Assert.Equal(mm.terrainSpawnedDictionary[i], mm.terrainSectorList[i].Cast<Transform>().Select(t => t.gameObject));
            Assert.Equal(shown, mm.objectsSectorList[i].gameObject.activeSelf);
            Assert.Equal(shown, mm.enemySectorList[i].gameObject.activeSelf);
        }
    }

    [Fact]
    public void EntersEachKindOfStage()
    {
        CheckStage(Enter(-100), 10, false);
        CheckStage(Enter(2), 10, true);
        var pm = Enter(1);
        CheckStage(pm, 20, true);
        Assert.Contains(pm.om.spawnedObjectDic.Values.SelectMany(d => d.Values).SelectMany(l => l), g => g.GetComponent<FieldItem>()?.itemId == "mushroom");
        pm.ProcessStageEvent("clear");
        Harness.Until(() => Pm != pm && Pm.isGamePlaying);
        EngineHost.Run(0.5f);
        Assert.Equal(StageType.town, Pm.currentStageData.stageType);
        CheckStage(Pm, 10, false);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NewRunGivesStartItemsQuestAndHearts()
    {
        var pm = Enter(1);
        var gm = GameManager.Instance;
        var prm = pm.prm;
        Assert.Equal((gm.startWeaponId, gm.startToolId), (prm.weaponSlot.itemId, prm.toolSlot.itemId));
        Assert.Equal(RepositoryManager.Instance.GetItemStats(gm.startWeaponId).durability, prm.weaponSlot.durability);
        Assert.Equal((gm.startPotionQuantity, gm.startBombQuantity), (prm.potionSlot.quantity, prm.bombSlot.quantity));
        Assert.True(pm.pum.equipSlots[prm.weaponSlotIndex].itemImage.enabled && pm.pum.equipSlots[prm.toolSlotIndex].itemImage.enabled);
        Assert.Equal(gm.startPotionQuantity.ToString(), pm.pum.instantSlots[prm.potionSlotIndex].quantityText.text);
        Assert.Equal(gm.startBombQuantity.ToString(), pm.pum.instantSlots[prm.bombSlotIndex].quantityText.text);
        var qm = QuestManager.Instance;
        Assert.Contains(qm.questId, qm.questList);
        Assert.Equal(string.Format(LanguageManager.Instance.GetTranslate("quest_" + qm.questId), qm.questGoal[qm.questId]), pm.pum.questDesc.text);
        var p = prm.player;
        Assert.Equal(p.startingHealth, p.health);
        Assert.Equal(p.buffedHp / 2, pm.pum.hearts.Count);
        Assert.All(pm.pum.hearts, h => Assert.True(h.heartImage.enabled && h.heartImage.sprite == h.fullHeart));
        Assert.Empty(EngineHost.Exceptions);
    }
}
