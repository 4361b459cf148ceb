// Issue 7: items, slots, crafting, things, stage flow, pause, save and continue, quests and coins.
using System.Linq;
using SYNONEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

public class PlayItemsTests
{
    static PlayManager Pm => GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();

    // From the main menu into a stage as the start button does, with a dagger and an axe to start with.
    static PlayManager Enter(int stage, string dataPath = null)
    {
        Harness.StartToMain(dataPath);
        EngineHost.Exceptions.Clear();
        var gm = GameManager.Instance;
        gm.SetTutorialStatus(stage == -100 ? 0 : 1);
        gm.startWeaponId = "dagger_wooden";
        gm.startToolId = "axe_wooden";
        var main = Object.FindObjectOfType<MainManager>();
        main.startStageNumber = stage;
        main.PrepareStartGame();
        return Loaded(null);
    }

    static PlayManager Loaded(PlayManager old)
    {
        Harness.Until(() => SceneManager.GetActiveScene().name == "play" && Pm != old && Pm.isGamePlaying);
        EngineHost.Run(0.5f);
        return Pm;
    }

    // Stage 1 cleared: the town of act 1, where no enemy walks.
    static PlayManager Town()
    {
        var pm = Enter(1);
        pm.ProcessStageEvent("clear");
        return Loaded(pm);
    }

    // A swipe (or tap) as the input manager hands it to the player, and the frames of the move.
    static void Act(PlayManager pm, TouchInput input, float seconds = 0.5f)
    {
        pm.prm.player.Action(input);
        EngineHost.Run(seconds);
    }

    // An object placed as the map or a drop places it (ObjectManager.SpawnObject), its cell marked as the map marks it.
    static T Put<T>(PlayManager pm, int x, int y, string id, string contents = null, MapObjectType type = MapObjectType.item) where T : Component
    {
        var node = new MapNode(x, y);
        if (type != MapObjectType.item) pm.mm.map.SetObjectData(node, type);
        pm.om.SpawnObject(node, type, new ObjectProperty { objectId = id, contents = contents, direction = Direction.Down });
        return pm.om.GetObjectsFromDic(node).Last().GetComponent<T>();
    }

    static FieldItem ItemAt(PlayManager pm, MapNode node) =>
        pm.om.GetObjectsFromDic(node)?.Select(g => g.GetComponent<FieldItem>()).FirstOrDefault(i => i != null);

    static MapNode Ahead(PlayManager pm, int dy = 1) => new MapNode(pm.prm.player.mapNode.x, pm.prm.player.mapNode.y - dy);

    [Fact]
    public void SteppingOnItemsPicksThemUp()
    {
        var pm = Town();
        var prm = pm.prm;
        var p = prm.player;
        Assert.Equal(("dagger_wooden", "axe_wooden"), (prm.weaponSlot.itemId, prm.toolSlot.itemId));
        int x = p.mapNode.x, y = p.mapNode.y;
        Put<FieldItem>(pm, x, y - 1, "armor_leather");
        Put<FieldItem>(pm, x, y - 2, "bow_wooden");
        Put<FieldItem>(pm, x, y - 4, "coin_yellow");
        Put<FieldItem>(pm, x, y - 5, "potion_hp");
        Put<FieldItem>(pm, x, y - 6, "bomb");
        Put<FieldItem>(pm, x, y - 7, "lumber");
        Put<FieldItem>(pm, x, y - 8, "heart");

        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(("armor_leather", 10), (prm.armorSlot.itemId, prm.armorSlot.durability));
        Assert.Null(ItemAt(pm, p.mapNode));
        Assert.True(pm.pum.equipSlots[prm.armorSlotIndex].itemImage.enabled);

        // a new weapon: the dagger worn so far drops on the cell, with its durability
        prm.weaponSlot.durability = 7;
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal("bow_wooden", prm.weaponSlot.itemId);
        var dropped = ItemAt(pm, p.mapNode);
        Assert.Equal(("dagger_wooden", 7), (dropped.itemId, dropped.durability));
        Assert.Equal(3, p.remainProjectile);

        // a locked slot refuses: the shield stays on the ground
        prm.shieldSlot.isLocked = true;
        prm.AddItemToSlot(prm.shieldSlotIndex, ItemType.shield, "shield_wooden", 5, 1);
        Put<FieldItem>(pm, x, y - 3, "shield_wooden");
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(5, prm.shieldSlot.durability);
        Assert.Equal("shield_wooden", ItemAt(pm, p.mapNode).itemId);

        QuestManager.Instance.questId = "coin";
        QuestManager.Instance.questValue = 0;
        int coins = ScoreManager.Instance.GetCoinBalance();
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(coins + 1, ScoreManager.Instance.GetCoinBalance());
        Assert.Equal((coins + 1).ToString(), pm.pum.coinText.text);
        Assert.Equal(1, QuestManager.Instance.questValue);
        Assert.Equal("1/10", pm.pum.questValue.text);

        int potions = prm.potionSlot.quantity, bombs = prm.bombSlot.quantity;
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(potions + 1, prm.potionSlot.quantity);
        Assert.Equal((potions + 1).ToString(), pm.pum.instantSlots[prm.potionSlotIndex].quantityText.text);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(bombs + 1, prm.bombSlot.quantity);

        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(("lumber", 1), (prm.materialSlots[0].itemId, prm.materialSlots[0].quantity));
        Assert.Equal("1", pm.pum.materialSlots[0].quantityText.text);

        int max = p.startingHealth, health = p.health, hearts = pm.pum.hearts.Count;
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal((max + 2, health + 2, hearts + 1), (p.startingHealth, p.health, pm.pum.hearts.Count));
        Assert.Equal(new MapNode(x, y - 8), p.mapNode);
        Assert.Empty(EngineHost.Exceptions);
    }

    static int FullHearts(PlayManager pm) => pm.pum.hearts.Count(h => h.heartImage.enabled && h.heartImage.sprite == h.fullHeart);

    [Fact]
    public void SlotsShowInfoJunkLockAndUsePotions()
    {
        var pm = Town();
        var prm = pm.prm;
        var pum = pm.pum;
        var p = prm.player;
        prm.GiveItemToPlayer(RepositoryManager.Instance.materialDictionary["gem"], 0, 3);

        pum.equipSlots[prm.toolSlotIndex]._button.onClick.Invoke();
        Assert.True(pum.infoPanel.activeSelf);
        Assert.Equal("Wooden axe", pum.infoTitle.text);
        Assert.Contains("Efficiency <color=#CE3E3E>2</color>", pum.infoDesc.text);
        Assert.Contains("Durability 10/10", pum.infoDesc.text);
        Assert.True(pum.slotLockButton.gameObject.activeSelf);

        pum.slotLockButton.onClick.Invoke();
        Assert.True(prm.toolSlot.isLocked);
        Assert.Same(pum.lockedSprite, pum.slotLockButtonImage.sprite);
        pum.slotLockButton.onClick.Invoke();
        Assert.False(prm.toolSlot.isLocked);
        Assert.Same(pum.unlockedSprite, pum.slotLockButtonImage.sprite);

        pum.junkItemButton.onClick.Invoke();
        Assert.Equal(ItemType.none, prm.toolSlot.itemType);
        Assert.False(pum.infoPanel.activeSelf);
        Assert.False(pum.equipSlots[prm.toolSlotIndex].itemImage.enabled);
        var dropped = ItemAt(pm, p.mapNode);
        Assert.Equal(("axe_wooden", 10), (dropped.itemId, dropped.durability));

        pum.materialSlots[0]._button.onClick.Invoke();
        Assert.True(pum.infoPanel.activeSelf);
        Assert.Equal(("Gem", "Material"), (pum.infoTitle.text, pum.infoType.text));
        Assert.False(pum.slotLockButton.gameObject.activeSelf);
        pum.junkItemButton.onClick.Invoke();
        Assert.Equal(ItemType.none, prm.materialSlots[0].itemType);
        Assert.Equal(2, pm.om.GetObjectsFromDic(p.mapNode).Count);
        Assert.Equal(3, pm.om.GetObjectsFromDic(p.mapNode)[1].GetComponent<FieldItem>().quantity);

        // the potion slot is used by a tap, or by Q: health up by the potion's value, up to the maximum
        p.health = 1;
        int potions = prm.potionSlot.quantity;
        pum.instantSlots[prm.potionSlotIndex]._button.onClick.Invoke();
        Assert.Equal((3, potions - 1), (p.health, prm.potionSlot.quantity));
        Assert.Equal((potions - 1).ToString(), pum.instantSlots[prm.potionSlotIndex].quantityText.text);
        Assert.Equal(1, FullHearts(pm));
        p.health = p.buffedHp - 1;
        Input.SetKey(KeyCode.Q, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Q, false);
        EngineHost.Step();
        Assert.Equal((p.buffedHp, potions - 2), (p.health, prm.potionSlot.quantity));
        Assert.Equal(pum.hearts.Count, FullHearts(pm));
        Assert.Empty(EngineHost.Exceptions);
    }
}
