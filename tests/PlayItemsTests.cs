// The play scene's item and flow jobs: pick-up, slots, things, stage flow and the tutorial, pause and give up,
// continue, the town's craft spots, the craft panel, quests and the run's coins.
using System.Linq;
using SYNONEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

/// <summary>
/// Each test enters the play scene through Harness.EnterPlay with fixed start items and feeds the
/// player the same touch inputs the input manager passes on. It then checks slots, map objects,
/// labels and manager state.
/// </summary>
public class PlayItemsTests
{
    /// <summary>
    /// Read on every use, so after a scene reload it returns the new scene's PlayManager.
    /// </summary>
    static PlayManager Pm => Harness.Pm;

    // From the main menu into a stage as the start button does, with a dagger, an axe, 2 potions and 2 bombs to start with.
    static PlayManager Enter(int stage, string dataPath = null)
    {
        // The action overrides the random start items, so tests can count on a dagger and an axe.
        return Harness.EnterPlay(stage, dataPath, () =>
        {
            var gm = GameManager.Instance;
            gm.startWeaponId = "dagger_wooden";
            gm.startToolId = "axe_wooden";
            gm.startPotionQuantity = gm.startBombQuantity = 2;
        });
    }

    static PlayManager Loaded(PlayManager old)
    {
        // Waits for a PlayManager other than old, so the old scene is not mistaken for the new
        // one. Passing null accepts any PlayManager that is playing.
        Harness.Until(() => SceneManager.GetActiveScene().name == "play" && Pm != old && Pm.isGamePlaying);
        // The extra 0.5 s lets the stage's objects settle before the checks.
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
        // The input goes straight to Player.Action. The run that follows gives the move its
        // frames, 0.5 s by default.
        pm.prm.player.Action(input);
        EngineHost.Run(seconds);
    }

    // An object placed as the map or a drop places it (ObjectManager.SpawnObject), its cell marked as the map marks it.
    static T Put<T>(PlayManager pm, int x, int y, string id, string contents = null, MapObjectType type = MapObjectType.item) where T : Component
    {
        var node = new MapNode(x, y);
        // Things marked non-standable or standable get their map cell marked first. Items leave
        // the cell's type alone.
        if (type != MapObjectType.item) pm.mm.map.SetObjectData(node, type);
        pm.om.SpawnObject(node, type, new ObjectProperty { objectId = id, contents = contents, direction = Direction.Down });
        // The newest object is last in the cell's list, so this still works when the cell already
        // holds something.
        return pm.om.GetObjectsFromDic(node).Last().GetComponent<T>();
    }

    static FieldItem ItemAt(PlayManager pm, MapNode node) =>
        pm.om.GetObjectsFromDic(node)?.Select(g => g.GetComponent<FieldItem>()).FirstOrDefault(i => i != null);

    [Fact]
    public void SteppingOnItemsPicksThemUp()
    {
        var pm = Town();
        var prm = pm.prm;
        var p = prm.player;
        Assert.Equal(("dagger_wooden", "axe_wooden"), (prm.weaponSlot.itemId, prm.toolSlot.itemId));
        // Items are laid in a line above the player. Each swipe up moves the player one cell, onto
        // the next item.
        int x = p.mapNode.x, y = p.mapNode.y;
        // y-3 is left empty for now. The shield goes there later, after its slot has been locked.
        Put<FieldItem>(pm, x, y - 1, "armor_leather");
        Put<FieldItem>(pm, x, y - 2, "bow_wooden");
        Put<FieldItem>(pm, x, y - 4, "coin_yellow");
        Put<FieldItem>(pm, x, y - 5, "potion_hp");
        Put<FieldItem>(pm, x, y - 6, "bomb");
        Put<FieldItem>(pm, x, y - 7, "lumber");
        Put<FieldItem>(pm, x, y - 8, "heart");

        Act(pm, TouchInput.SwipeUp);
        // The first armor fills the empty armor slot at durability 10 and leaves the cell.
        Assert.Equal(("armor_leather", 10), (prm.armorSlot.itemId, prm.armorSlot.durability));
        Assert.Null(ItemAt(pm, p.mapNode));
        Assert.True(pm.pum.equipSlots[prm.armorSlotIndex].itemImage.enabled);
        Assert.True(RepositoryManager.Instance.GetPlayerItemFound("armor_leather")); // found the first time: unlocked
        Assert.Equal("Leather armor unlocked", pm.pum.unlockMessage.text);

        // a new weapon: the dagger worn so far drops on the cell, with its durability
        prm.weaponSlot.durability = 7;
        // The dagger's durability is set to 7 so the dropped dagger can be told apart from a fresh
        // one.
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal("bow_wooden", prm.weaponSlot.itemId);
        var dropped = ItemAt(pm, p.mapNode);
        Assert.Equal(("dagger_wooden", 7), (dropped.itemId, dropped.durability));
        // The bow comes with 3 projectiles.
        Assert.Equal(3, p.remainProjectile);

        // a locked slot refuses: the shield stays on the ground
        prm.shieldSlot.isLocked = true;
        // The shield slot already holds a shield at durability 5 and is locked, so the shield on
        // the ground must not replace it.
        prm.AddItemToSlot(prm.shieldSlotIndex, ItemType.shield, "shield_wooden", 5, 1);
        Put<FieldItem>(pm, x, y - 3, "shield_wooden");
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(5, prm.shieldSlot.durability);
        Assert.Equal("shield_wooden", ItemAt(pm, p.mapNode).itemId);

        // A coin quest starting at 0, so one coin shows 1 of its 10.
        QuestManager.Instance.questId = "coin";
        QuestManager.Instance.questValue = 0;
        int coins = ScoreManager.Instance.GetCoinBalance();
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(coins + 1, ScoreManager.Instance.GetCoinBalance());
        Assert.Equal((coins + 1).ToString(), pm.pum.coinText.text);
        Assert.Equal(1, QuestManager.Instance.questValue);
        Assert.Equal("1/10", pm.pum.questValue.text);

        // Picking up a potion or a bomb raises that instant slot by 1.
        int potions = prm.potionSlot.quantity, bombs = prm.bombSlot.quantity;
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(potions + 1, prm.potionSlot.quantity);
        Assert.Equal((potions + 1).ToString(), pm.pum.instantSlots[prm.potionSlotIndex].quantityText.text);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(bombs + 1, prm.bombSlot.quantity);

        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(("lumber", 1), (prm.materialSlots[0].itemId, prm.materialSlots[0].quantity));
        Assert.Equal("1", pm.pum.materialSlots[0].quantityText.text);
        // all material slots full: another material is refused, so the player leaves it on the ground
        for (int i = 1; i < prm.materialSlots.Count; i++) prm.AddItemToSlot(i, ItemType.material, "gem", 0, 1);
        // Every other material slot now holds gem. With no free slot, GiveItemToPlayer returns
        // false for ore_stone.
        Assert.False(prm.GiveItemToPlayer(RepositoryManager.Instance.materialDictionary["ore_stone"], 0, 1));
        Assert.DoesNotContain(prm.materialSlots, m => m.itemId == "ore_stone");

        // A heart raises both maximum and current health by 2 and adds one heart image.
        int max = p.startingHealth, health = p.health, hearts = pm.pum.hearts.Count;
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal((max + 2, health + 2, hearts + 1), (p.startingHealth, p.health, pm.pum.hearts.Count));
        // The player ended 8 cells up, so every swipe moved exactly one cell, including the swipes
        // onto refused items.
        Assert.Equal(new MapNode(x, y - 8), p.mapNode);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Counts hearts that are enabled and show the full sprite.
    /// </summary>
    static int FullHearts(PlayManager pm) => pm.pum.hearts.Count(h => h.heartImage.enabled && h.heartImage.sprite == h.fullHeart);

    [Fact]
    public void SlotsShowInfoJunkLockAndUsePotions()
    {
        var pm = Town();
        var prm = pm.prm;
        var pum = pm.pum;
        var p = prm.player;
        // Three gems go into material slot 0 for the junk check below.
        prm.GiveItemToPlayer(RepositoryManager.Instance.materialDictionary["gem"], 0, 3);

        // The tool slot's button opens the axe's info: efficiency 2, durability 10 of 10, and a
        // lock button.
        pum.equipSlots[prm.toolSlotIndex]._button.onClick.Invoke();
        Assert.True(pum.infoPanel.activeSelf);
        Assert.Equal("Wooden axe", pum.infoTitle.text);
        Assert.Contains("Efficiency <color=#CE3E3E>2</color>", pum.infoDesc.text);
        Assert.Contains("Durability 10/10", pum.infoDesc.text);
        Assert.True(pum.slotLockButton.gameObject.activeSelf);

        // The lock button toggles the slot's lock and its sprite, so two presses leave the slot
        // unlocked.
        pum.slotLockButton.onClick.Invoke();
        Assert.True(prm.toolSlot.isLocked);
        Assert.Same(pum.lockedSprite, pum.slotLockButtonImage.sprite);
        pum.slotLockButton.onClick.Invoke();
        Assert.False(prm.toolSlot.isLocked);
        Assert.Same(pum.unlockedSprite, pum.slotLockButtonImage.sprite);

        // Junk empties the slot, closes the panel, hides the slot image and drops the axe on the
        // player's cell at durability 10.
        pum.junkItemButton.onClick.Invoke();
        Assert.Equal(ItemType.none, prm.toolSlot.itemType);
        Assert.False(pum.infoPanel.activeSelf);
        Assert.False(pum.equipSlots[prm.toolSlotIndex].itemImage.enabled);
        var dropped = ItemAt(pm, p.mapNode);
        Assert.Equal(("axe_wooden", 10), (dropped.itemId, dropped.durability));

        // Materials show no lock button.
        pum.materialSlots[0]._button.onClick.Invoke();
        Assert.True(pum.infoPanel.activeSelf);
        Assert.Equal(("Gem", "Material"), (pum.infoTitle.text, pum.infoType.text));
        Assert.False(pum.slotLockButton.gameObject.activeSelf);
        pum.junkItemButton.onClick.Invoke();
        Assert.Equal(ItemType.none, prm.materialSlots[0].itemType);
        // The gem stack lands on the same cell, second after the axe, with its quantity of 3.
        Assert.Equal(2, pm.om.GetObjectsFromDic(p.mapNode).Count);
        Assert.Equal(3, pm.om.GetObjectsFromDic(p.mapNode)[1].GetComponent<FieldItem>().quantity);

        // the potion slot is used by a tap, or by Q: health up by the potion's value, up to the maximum
        p.health = 1;
        // A potion taken at health 1 brings it to 3, which shows one full heart.
        int potions = prm.potionSlot.quantity;
        pum.instantSlots[prm.potionSlotIndex]._button.onClick.Invoke();
        Assert.Equal((3, potions - 1), (p.health, prm.potionSlot.quantity));
        Assert.Equal((potions - 1).ToString(), pum.instantSlots[prm.potionSlotIndex].quantityText.text);
        Assert.Equal(1, FullHearts(pm));
        // Starting one below buffedHp, the potion is capped at buffedHp, which fills every heart.
        p.health = p.buffedHp - 1;
        // Q is held for one step and released on the next, so this press uses exactly one potion.
        Input.SetKey(KeyCode.Q, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Q, false);
        EngineHost.Step();
        Assert.Equal((p.buffedHp, potions - 2), (p.health, prm.potionSlot.quantity));
        Assert.Equal(pum.hearts.Count, FullHearts(pm));
        Assert.Empty(EngineHost.Exceptions);
    }

    // A swing at what stands ahead: the swipe starts the attack, the clip's event calls Player.Attack.
    static void Swing(PlayManager pm)
    {
        // 0.2 s starts the attack.
        Act(pm, TouchInput.SwipeUp, 0.2f);
        pm.prm.player.Attack();
        // 0.5 s lets the hit's flash and any destroy or drop finish.
        EngineHost.Run(0.5f);
    }

    // The player set down on a cell as a knock-back sets it (map cells marked, Player.MovePlayer).
    static void Place(PlayManager pm, int x, int y)
    {
        var p = pm.prm.player;
        var to = new MapNode(x, y);
        // The old cell is marked empty and the new one player, so the map matches where MovePlayer
        // puts the player.
        pm.mm.map.SetObjectData(p.mapNode, MapObjectType.empty);
        pm.mm.map.SetObjectData(to, MapObjectType.player);
        p.MovePlayer(p.mapNode, to, true, true);
        EngineHost.Run(0.5f);
    }

    /// <summary>
    /// Joins title and message, as in "Elder: Good luck".
    /// </summary>
    static string Said(MessageHUD hud) => hud.titleText.text + ": " + hud.messageText.text;

    [Fact]
    public void ThingsAnswerTheirTools()
    {
        var pm = Town();
        var prm = pm.prm;
        var p = prm.player;
        var repo = RepositoryManager.Instance;
        // A shrine quest starting at 0, so one shrine shows 1 of 2.
        QuestManager.Instance.questId = "shrine";
        QuestManager.Instance.questValue = 0;
        foreach (var id in new[] { "tree_field", "rock_stone", "door_wooden" }) Harness.SecondPart("prefab/fieldthing/" + id);

        // a trap hits the player standing in its range once its delay has passed (its clip calls Trap.Attack)
        var trap = Put<Trap>(pm, 4, 18, "trap_basic", type: MapObjectType.standable);
        Act(pm, TouchInput.SwipeUp);
        // The trap's animator is still off right after the move and switches on once its delay has
        // passed within 0.2 s more.
        Assert.False(trap.animator.enabled);
        EngineHost.Run(0.2f);
        Assert.True(trap.animator.enabled);
        int health = p.health;
        // Attack is what the trap's clip calls, and one hit takes 1 health.
        trap.Attack();
        Assert.Equal(health - 1, p.health);

        // the pickaxe takes 2 from a tree, the axe doubles its efficiency of 2 and fells it; it drops its lumber
        var tree = Put<Zentabex.Tree>(pm, 4, 17, "tree_field", "lumber", MapObjectType.nonstandable);
        // The pickaxe goes into the tool slot at durability 10, and one swing leaves the tree at 1
        // health.
        prm.GiveItemToPlayer(repo.toolDictionary["pickaxe_stone"], 10, 1);
        Swing(pm);
        Assert.Equal(1, tree.health);
        Assert.Equal("first second", Harness.Looks(tree.body)); // after the hit's flash each part has its own look back
        // The axe, at durability 10, fells the tree, and that swing wears it down to 9.
        prm.GiveItemToPlayer(repo.toolDictionary["axe_wooden"], 10, 1);
        Swing(pm);
        Assert.True(tree.dead);
        // DestroyTree is what the tree's clip ends with. One step later, the lumber lies on the
        // tree's cell.
        tree.DestroyTree();
        EngineHost.Step();
        Assert.Equal("lumber", ItemAt(pm, new MapNode(4, 17)).itemId);
        Assert.Equal(9, prm.toolSlot.durability);

        // a pickaxe mines a rock to its contents; another tool gets only ore_stone
        var rock = Put<Rock>(pm, 4, 16, "rock_stone", type: MapObjectType.nonstandable);
        // This step takes the lumber from 4,17 before the swing at the rock above.
        Act(pm, TouchInput.SwipeUp);
        prm.GiveItemToPlayer(repo.toolDictionary["pickaxe_stone"], 10, 1);
        Swing(pm);
        // The destroyed component compares equal to null under Unity's ==, so one pickaxe swing
        // removed the rock, and a gem is left in its place.
        Assert.True(rock == null);
        Assert.Equal("gem", ItemAt(pm, new MapNode(4, 16)).itemId);
        Act(pm, TouchInput.SwipeUp);
        prm.GiveItemToPlayer(repo.toolDictionary["axe_wooden"], 10, 1);
        // With the axe, a fresh rock keeps 2 health after one swing and leaves ore_stone after the
        // second.
        rock = Put<Rock>(pm, 4, 15, "rock_stone", type: MapObjectType.nonstandable);
        Swing(pm);
        Assert.Equal(2, rock.health);
        Assert.Equal("first second", Harness.Looks(rock.body));
        Swing(pm);
        Assert.Equal("ore_stone", ItemAt(pm, new MapNode(4, 15)).itemId);
        Act(pm, TouchInput.SwipeUp);
        // The three drops were picked up in order into the first three material slots.
        Assert.Equal(new[] { "lumber", "gem", "ore_stone" }, prm.materialSlots.Take(3).Select(m => m.itemId));

        // a box too strong for the weapon says so; broken, it drops its contents
        var box = Put<Box>(pm, 4, 14, "box_type1", "potion_hp", MapObjectType.nonstandable);
        // At health 5 the box is too strong for the weapon: the player is told so and the box
        // stays. At health 1, one swing breaks it.
        box.health = 5;
        Swing(pm);
        Assert.Equal("Too hard to break", p.messageHUD.messageText.text);
        Assert.False(box.dead);
        box.health = 1;
        Swing(pm);
        Assert.True(box == null);
        Assert.Equal("potion_hp", ItemAt(pm, new MapNode(4, 14)).itemId);
        Act(pm, TouchInput.SwipeUp);

        // a chest opens, and its clip's end drops its contents
        var chest = Put<Chest>(pm, 4, 13, "chest_wooden", "bow_wooden", MapObjectType.nonstandable);
        // A bump sets the chest's open trigger. DestroyChest is what its clip ends with; it drops
        // the bow, and the next step equips it.
        Act(pm, TouchInput.SwipeUp);
        Assert.Contains("open", chest.animator.triggers);
        chest.DestroyChest();
        EngineHost.Step();
        Assert.Equal("bow_wooden", ItemAt(pm, new MapNode(4, 13)).itemId);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal("bow_wooden", prm.weaponSlot.itemId);

        // a door takes a hit, then opens and lets the player through
        var door = Put<Door>(pm, 4, 12, "door_wooden", type: MapObjectType.nonstandable);
        // After a hit, each of the door's parts takes back its own look within 0.1 s. One bump
        // opens the door, and the next moves the player onto its cell.
        door.TakeDamage(1, Direction.Up, false, "Player");
        EngineHost.Run(0.1f);
        Assert.Equal("first second", Harness.Looks(door.body));
        Act(pm, TouchInput.SwipeUp);
        Assert.True(door.isOpen);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(new MapNode(4, 12), p.mapNode);

        // a shrine: 30 x difficulty score and the quest, once
        Put<Shrine>(pm, 4, 11, "shrine", type: MapObjectType.nonstandable);
        int score = ScoreManager.Instance.GetScore();
        // Two bumps at the shrine add 30 only once and move the quest to 1 of 2.
        Act(pm, TouchInput.SwipeUp);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(score + 30, ScoreManager.Instance.GetScore());
        Assert.Equal((score + 30).ToString(), pm.pum.scoreText.text);
        Assert.Equal((1, "1/2"), (QuestManager.Instance.questValue, pm.pum.questValue.text));

        // the town's sign, its NPCs
        Place(pm, 6, 13);
        // The sign and each NPC are reached by setting the player just below them and bumping up.
        Act(pm, TouchInput.SwipeUp);
        var sign = UnityEngine.Object.FindObjectOfType<Sign>();
        Assert.Equal("Sign: Swipe to move, bump to act", Said(sign.messageHUD));

        var npcs = UnityEngine.Object.FindObjectsOfType<NPC>().ToDictionary(n => n.npcType);
        Place(pm, 8, 16);
        int potions = prm.potionSlot.quantity;
        // Two bumps at the elder give one potion.
        Act(pm, TouchInput.SwipeUp);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(potions + 1, prm.potionSlot.quantity);
        Assert.Equal("Elder: Good luck", Said(npcs[NPCType.Elderman].messageHUD));
        Place(pm, 1, 13);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal("Villager: The boss waits beyond the gate", Said(npcs[NPCType.Talker].messageHUD));

        // the blacksmith repairs for coins (1 a tenth of durability missing)
        Place(pm, 1, 16);
        // Everything is repaired first, so only the halved weapon needs the blacksmith.
        prm.RepairEquipment();
        int full = prm.weaponSlot.itemData.stats.durability;
        prm.weaponSlot.durability = full / 2;
        // With 0 coins the blacksmith refuses, and the ad-for-coins button appears.
        ScoreManager.Instance.ResetCoin();
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal("Alec: You need more coins", Said(npcs[NPCType.BlackSmith].messageHUD));
        Assert.True(pm.pum.adAndCoinButton.gameObject.activeSelf);
        // With half the durability missing, 5 tenths, the repair costs 5 coins: 8 - 5 leaves 3,
        // and the weapon is back to full.
        ScoreManager.Instance.AddCoinToBalance(8);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal("Alec: Repaired for 5 coins", Said(npcs[NPCType.BlackSmith].messageHUD));
        Assert.Equal((full, "3"), (prm.weaponSlot.durability, pm.pum.coinText.text));
        Assert.Empty(EngineHost.Exceptions);
    }

    // Onto the stage's "clear" event, from the cell below it.
    static void StepOnClear(PlayManager pm)
    {
        Place(pm, 4, 3);
        Act(pm, TouchInput.SwipeUp);
    }

    [Fact]
    public void StagesLeadThroughTheTownToTheEnd()
    {
        var pm = Enter(1);
        var prm = pm.prm;
        // Two gems and 3 health are set so their carry-over into the town and the boss stage can
        // be checked.
        prm.GiveItemToPlayer(RepositoryManager.Instance.materialDictionary["gem"], 0, 2);
        prm.player.health = 3;
        StepOnClear(pm);
        Assert.True(pm.clearEvent);
        var town = Loaded(pm);
        // The town is stage -1, and the next battle stage is 2.
        Assert.Equal((-1, 2), (GameManager.Instance.currentStageNumber, GameManager.Instance.nextBattleStageNumber));
        Assert.Equal(StageType.town, town.currentStageData.stageType);
        // Health 3 carries over, and the maximum is 6.
        Assert.Equal((3, 6), (town.prm.player.health, town.prm.player.startingHealth));
        Assert.Equal(("dagger_wooden", "axe_wooden", "gem", 2), (town.prm.weaponSlot.itemId, town.prm.toolSlot.itemId, town.prm.materialSlots[0].itemId, town.prm.materialSlots[0].quantity));
        Assert.Equal("2", town.pum.materialSlots[0].quantityText.text);

        StepOnClear(town);
        var boss = Loaded(town);
        Assert.Equal(2, boss.currentStageData.stageNumber);
        Assert.Equal((3, "gem"), (boss.prm.player.health, boss.prm.materialSlots[0].itemId));

        BeatBoss(boss);

        // the last stage (next 0) ends the game, and the main menu then offers nightmare
        Assert.Equal(2, RepositoryManager.Instance.GetStageHistory(1));
        // The dead panel's cleargame trigger and the result text close the run. The main button
        // returns to the menu, where nightmare is open and hell is not.
        Assert.Contains("cleargame", boss.pum.deadPanelAnimator.triggers);
        Assert.EndsWith("Stage 2\n<color=red>Game clear</color>", boss.pum.resultLabel.text);
        boss.pum.mainButton.onClick.Invoke();
        Harness.Until(() => SceneManager.GetActiveScene().name == "main");
        EngineHost.Run(0.5f);
        var stages = Object.FindObjectOfType<StagePanel>();
        Assert.Equal((true, false), (stages.nightmareButton.interactable, stages.hellButton.interactable));

        // cleared on nightmare, it offers hell
        GameManager.Instance.SetGameDifficulty(GameDifficulty.nightmare);
        // Nightmare is set on the GameManager and stage 2 is started through MainManager, as the
        // stage panel and start button would do. Loaded(null) accepts whichever play scene comes
        // up.
        var main = Object.FindObjectOfType<MainManager>();
        main.startStageNumber = 2;
        main.PrepareStartGame();
        BeatBoss(Loaded(null));
        // Beating the boss on nightmare raises the history value for 1 from 2 to 3.
        Assert.Equal(3, RepositoryManager.Instance.GetStageHistory(1));
        Assert.Empty(EngineHost.Exceptions);
    }

    // The boss stage's gate answers until the boss is dead; beyond it, the "clear" event.
    static void BeatBoss(PlayManager pm)
    {
        // From 4,5 the swipe bumps the closed gate, which shows its message while the player stays
        // in place.
        Place(pm, 4, 5);
        Act(pm, TouchInput.SwipeUp);
        var gate = pm.om.gateList.Single();
        Assert.Equal("defeat boss enemy to open the door", gate.messageHUD.messageText.text);
        Assert.Equal(new MapNode(4, 5), pm.prm.player.mapNode);
        // The boss is the one spawned enemy with isBoss set.
        var golem = pm.em.spawnedEnemyList.Single(e => e.isBoss);
        while (!golem.dead) golem.TakeDamage(golem.health, Direction.Up, false, "Player"); // its defense blocks 2 in 100
        // The boss's death opens the gate. Three swipes then reach 4,2 through 4,4 and 4,3.
        Assert.True(gate.isOpen);
        for (int i = 0; i < 3; i++) Act(pm, TouchInput.SwipeUp);
        Assert.Equal(new MapNode(4, 2), pm.prm.player.mapNode);
        Assert.True(pm.isStageCleared);
    }

    [Fact]
    public void TutorialEventsAndSkip()
    {
        // Stage -100 is the tutorial, and its skip panel shows from the start.
        var pm = Enter(-100);
        var pum = pm.pum;
        Assert.True(pum.skipTutorialPanel.gameObject.activeSelf);
        // The first five moves raise the tap, swiperight and swipeleft hints, in that order.
        foreach (var input in new[] { TouchInput.SwipeUp, TouchInput.SwipeUp, TouchInput.SwipeUp, TouchInput.SwipeRight, TouchInput.SwipeRight })
            Act(pm, input);
        Assert.Equal(new[] { "tap", "swiperight", "swipeleft" }, pum.helpAnimator.triggers);
        foreach (var input in new[] { TouchInput.SwipeLeft, TouchInput.SwipeLeft, TouchInput.SwipeUp, TouchInput.SwipeUp })
            Act(pm, input);
        // Four more moves reach the craft event, but the tutorial status stays 0 until the two
        // moves after it set it to 1.
        Assert.True(pum.isCraftEventOccur);
        Assert.Equal(0, GameManager.Instance.GetTutorialStatus());
        Act(pm, TouchInput.SwipeUp);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(1, GameManager.Instance.GetTutorialStatus());

        // Skipping the tutorial loads stage 1.
        pum.skipTutorialButton.onClick.Invoke();
        var stage = Loaded(pm);
        Assert.Equal(1, stage.currentStageData.stageNumber);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PauseResumeAndGiveUp()
    {
        var pm = Enter(1);
        var pum = pm.pum;
        var sounds = SoundManager.Instance.audioSource.oneShots;
        // The pops are counted before and after, so the pause must add exactly one.
        int pops = sounds.Count(c => c.name == "pop");
        pum.pauseButton.onClick.Invoke();
        Assert.True(pm.isPaused && !pm.isGamePlaying);
        Assert.Contains("fadein", pum.pauseAnimator.triggers);
        Assert.Equal(pops + 1, sounds.Count(c => c.name == "pop"));
        // While paused, 1 s of host time leaves Time.time unchanged.
        float t = Time.time;
        EngineHost.Run(1f);
        Assert.Equal(t, Time.time);

        pum.resumeButton.onClick.Invoke();
        Assert.Contains("fadeout", pum.pauseAnimator.triggers);
        // OnPausePanelFadeOut is what the fade-out clip ends with, and only after it does play
        // resume and time move again.
        Object.FindObjectOfType<PausePanel>().OnPausePanelFadeOut();
        Assert.True(!pm.isPaused && pm.isGamePlaying);
        EngineHost.Run(1f);
        Assert.True(Time.time > t);

        pum.pauseButton.onClick.Invoke();
        // Giving up from pause sets timeScale back to 1, returns to the menu and leaves a save at
        // stage 1, so the menu offers continue.
        pum.giveUpOnPauseButton.onClick.Invoke();
        Assert.Equal(1f, Time.timeScale);
        Harness.Until(() => SceneManager.GetActiveScene().name == "main");
        EngineHost.Run(0.5f);
        Assert.Equal(1, SaveManager.Instance.Load().stageNumber);
        Assert.True(Object.FindObjectOfType<MainUIManager>().continuePanel.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    // What the run holds, as text: things and items on the map, enemies, slots.
    static string[] Snapshot(PlayManager pm)
    {
        var prm = pm.prm;
        // Each spawned object at each cell is written as id, cell, a number and quantity. The
        // number is a tree's or rock's health, otherwise an item's durability, otherwise 0.
        var objects = pm.om.spawnedObjectDic.Values.SelectMany(c => c.Values).SelectMany(l => l).Select(g =>
        {
            var e = g.GetComponent<Entity>();
            var i = g.GetComponent<FieldItem>();
            int n = g.GetComponent<Zentabex.Tree>()?.health ?? g.GetComponent<Rock>()?.health ?? i?.durability ?? 0;
            return $"{g.GetComponent<FieldThing>()?.thingId ?? i.itemId} {e.mapNode.x},{e.mapNode.y} {n} {i?.quantity}";
        });
        // Enemies are written as id, cell, health and boss flag.
        var enemies = pm.em.spawnedEnemyList.Select(e => $"{e.data.enemyId} {e.mapNode.x},{e.mapNode.y} {e.health} {e.isBoss}");
        var slots = prm.equipmentSlots.Concat(prm.materialSlots).Concat(prm.instantSlots).Select(sl => $"{sl.itemId} {sl.durability} {sl.quantity} {sl.isLocked}");
        var p = prm.player;
        // The stage, cell, health over maximum and heart count, then the quest, score and their
        // labels.
        var run = new[] { $"{GameManager.Instance.currentStageNumber} {p.mapNode.x},{p.mapNode.y} {p.health}/{p.startingHealth} {pm.pum.hearts.Count}",
            $"{QuestManager.Instance.questId} {QuestManager.Instance.questValue} {ScoreManager.Instance.GetScore()} {pm.pum.scoreText.text} {pm.pum.questValue.text}" };
        // Objects and enemies are sorted as text so spawn order does not matter. Slots and the run
        // lines keep their order.
        return objects.Concat(enemies).OrderBy(t => t).Concat(slots).Concat(run).ToArray();
    }

    [Fact]
    public void ContinueRestoresTheRun()
    {
        var pm = Enter(1);
        var prm = pm.prm;
        var repo = RepositoryManager.Instance;
        QuestManager.Instance.questId = "tree";
        QuestManager.Instance.questValue = 0;
        // One tree is felled and one loses 1 health, a rock and a non-boss enemy lose 1, the
        // shrine is used, and items, a lock and health 5 are set. This gives the save destroyed,
        // damaged and changed things to carry.
        var trees = Object.FindObjectsOfType<Zentabex.Tree>();
        trees[0].TakeDamage(99, Direction.Up, false, "Player");
        trees[1].TakeDamage(1, Direction.Up, false, "Player");
        // One step lets the damage apply before DestroyTree, the felled tree's clip end.
        EngineHost.Step();
        trees[0].DestroyTree();
        Object.FindObjectsOfType<Rock>()[0].TakeDamage(1, Direction.Up, false, "Player");
        var enemy = pm.em.spawnedEnemyList.First(e => !e.isBoss);
        enemy.TakeDamage(1, Direction.Up, false, "Player");
        Object.FindObjectOfType<Shrine>().Interaction(true);
        prm.GiveItemToPlayer(repo.materialDictionary["gem"], 0, 2);
        prm.GiveItemToPlayer(repo.itemDictionary["heart"], 0, 1);
        prm.GiveItemToPlayer(repo.toolDictionary["pickaxe_stone"], 7, 1);
        prm.weaponSlot.isLocked = true;
        prm.player.health = 5;
        Act(pm, TouchInput.SwipeUp);
        // The terrain is copied before the pause, and the objects are copied during it, at the
        // same moment as the snapshot.
        var terrain = (int[,])pm.mm.map.terrain.Clone();

        pm.pum.pauseButton.onClick.Invoke();
        var objects = (int[,])pm.mm.map.objects.Clone();
        var before = Snapshot(pm);
        // Giving up writes the save, and continue on the menu loads it.
        pm.pum.giveUpOnPauseButton.onClick.Invoke();
        Harness.Until(() => SceneManager.GetActiveScene().name == "main");
        EngineHost.Run(0.5f);
        Object.FindObjectOfType<MainUIManager>().continueButton.onClick.Invoke();
        Harness.Until(() => SceneManager.GetActiveScene().name == "play" && Pm.isGamePlaying);
        pm = Pm;
        pm.pum.pauseButton.onClick.Invoke(); // held still while the scene starts
        EngineHost.Step();
        Assert.Equal(terrain, pm.mm.map.terrain);
        Assert.Equal(objects, pm.mm.map.objects);
        Assert.Equal(before, Snapshot(pm));
        // what was destroyed stays gone, what was hurt keeps its health
        MapNode felled = trees[0].mapNode, hurt = trees[1].mapNode;
        // The felled tree has left lumber at durability 0 and quantity 1, and no tree line remains
        // at its cell.
        Assert.Contains($"lumber {felled.x},{felled.y} 0 1", before);
        Assert.DoesNotContain(before, t => t.StartsWith($"tree_field {felled.x},{felled.y}"));
        // The hurt tree still has health 2. The trailing space is a thing's empty quantity.
        Assert.Contains($"tree_field {hurt.x},{hurt.y} 2 ", before);
        // The enemy still has its 1 health and is not the boss.
        Assert.Contains($"{enemy.data.enemyId} {enemy.mapNode.x},{enemy.mapNode.y} 1 False", before);
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>
    /// Green when the balance covers the price, red when it does not.
    /// </summary>
    static string Price(int price, bool enough) => $"<color={(enough ? "#0f0" : "#f00")}><size=30>{price} Coin</size></color>";

    [Fact]
    public void TownCraftSpotsSellForCoins()
    {
        var pm = Town();
        var prm = pm.prm;
        var pum = pm.pum;
        // One craft spot per item type, keyed by that type.
        var spots = Object.FindObjectsOfType<FieldItem>().Where(i => i.isCraftItem).ToDictionary(i => i.itemType);
        var armor = spots[ItemType.armor];
        Assert.Equal(("armor_leather", 3, 17), (armor.itemId, armor.mapNode.x, armor.mapNode.y));
        // The armor spot at 3,17 costs 15 and is shown in red while the player cannot afford it.
        Assert.Equal(Price(15, false), armor.messageHUD.titleText.text);

        // too few coins: pushed back, told so, offered coins for an ad (for 5 seconds)
        Place(pm, 3, 18);
        // Bumping the spot from 3,18 without enough coins leaves the player at 3,18 with the slot
        // empty, shows the message and offers the ad, which hides again after 5 s.
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(new MapNode(3, 18), prm.player.mapNode);
        Assert.Equal("Not enough coins", prm.player.messageHUD.messageText.text);
        Assert.Equal(ItemType.none, prm.armorSlot.itemType);
        Assert.True(pum.adAndCoinWrapper.activeSelf);
        EngineHost.Run(5f);
        Assert.False(pum.adAndCoinWrapper.activeSelf);

        // With 20 more coins the bump buys the armor: the player moves onto 3,17 wearing it at
        // durability 10. 20 - 15 leaves 5, so the run had no coins before.
        prm.AddCoin(20);
        Act(pm, TouchInput.SwipeUp);
        Assert.Equal(new MapNode(3, 17), prm.player.mapNode);
        Assert.Equal(("armor_leather", 10), (prm.armorSlot.itemId, prm.armorSlot.durability));
        Assert.Equal((5, "5"), (ScoreManager.Instance.GetCoinBalance(), pum.coinText.text));
        // The spot that was bought is destroyed.
        Assert.True(armor == null);
        // The other prices are redrawn against the new balance: the shield at 15 is red, while the
        // potion at 5 is green because 5 covers it.
        Assert.Equal(Price(15, false), spots[ItemType.shield].messageHUD.titleText.text);
        Assert.Equal(Price(5, true), spots[ItemType.potion].messageHUD.titleText.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CraftPanelCraftsFromMaterials()
    {
        var pm = Town();
        var prm = pm.prm;
        var pum = pm.pum;
        var panel = pum.craftPanel;
        var repo = RepositoryManager.Instance;
        // Three lumber and one ore_stone fill material slots 0 and 1, which is enough for the
        // pickaxe.
        prm.GiveItemToPlayer(repo.materialDictionary["lumber"], 0, 3);
        prm.GiveItemToPlayer(repo.materialDictionary["ore_stone"], 0, 1);

        // One step after opening lets the panel fill its lists.
        pum.craftPanelOpenButton.onClick.Invoke();
        EngineHost.Step();
        Assert.True(pum.isCraftPanelOpend);
        Assert.Contains("fadein", panel.animator.triggers);
        CraftSlotScript[] Slots(Transform c) => c.Cast<Transform>().Select(t => t.GetComponent<CraftSlotScript>()).ToArray();
        Assert.Equal(new[] { "dagger_wooden", "bow_wooden" }, Slots(panel.weaponItemContainer).Select(c => c.itemData.itemId));
        Assert.Equal(new[] { "potion_hp", "bomb" }, Slots(panel.potionItemContainer).Select(c => c.itemData.itemId));
        // The first weapon, the dagger, is selected on opening and can be crafted.
        Assert.Equal("Wooden dagger", panel.infoTitle.text);
        Assert.True(panel.craftButton.interactable);
        // reopened with the first weapon locked: nothing is selected to craft
        panel.craftPanelCloseButton.onClick.Invoke();
        // The dagger is marked as not found before reopening, so nothing is selected and the
        // button is off.
        repo.SetPlayerItemFound("dagger_wooden", false);
        pum.craftPanelOpenButton.onClick.Invoke();
        EngineHost.Step();
        Assert.False(panel.craftButton.interactable);

        var pickaxe = Slots(panel.toolItemContainer).Single(c => c.itemData.itemId == "pickaxe_stone");
        pickaxe.button.onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("Stone pickaxe", panel.infoTitle.text);
        // Requirements read as held over needed, green when enough: lumber 3 of 1 and ore 1 of 1.
        Assert.Equal(new[] { "<color=#92CE3E>3</color>/1", "<color=#92CE3E>1</color>/1" },
            panel.materialContainer.Cast<Transform>().Select(t => t.GetComponent<MaterialRequireScript>().quantity.text));
        panel.craftButton.onClick.Invoke();
        EngineHost.Step();
        // The pickaxe fills the tool slot at durability 10 and uses one lumber and the ore,
        // leaving slot 1 empty. The axe drops on the player's cell at 10, and 10 craft score is
        // added.
        Assert.Equal(("pickaxe_stone", 10), (prm.toolSlot.itemId, prm.toolSlot.durability));
        Assert.Equal((2, ItemType.none), (prm.GetMaterialQuantity("lumber"), prm.materialSlots[1].itemType));
        Assert.Equal(("axe_wooden", 10), (ItemAt(pm, prm.player.mapNode).itemId, ItemAt(pm, prm.player.mapNode).durability));
        Assert.Equal(10, ScoreManager.Instance.scoreData.craftScore);
        // With the ore gone, the pickaxe cannot be crafted again, so the button turns off.
        Assert.False(panel.craftButton.interactable);

        panel.craftPanelCloseButton.onClick.Invoke();
        Assert.False(pum.isCraftPanelOpend);
        Assert.Contains("fadeout", panel.animator.triggers);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void QuestsCountCompleteAndFollow()
    {
        var pm = Town();
        var qm = QuestManager.Instance;
        var pum = pm.pum;
        // A box quest starting at 0, with a goal of 3.
        qm.questId = "box";
        qm.questValue = 0;
        int score = ScoreManager.Instance.GetScore();
        // The tree does not count toward the box quest. The first box gives 1/3, and the slider
        // holds the count itself, 1.
        qm.AddQuestValue("tree");
        qm.AddQuestValue("box");
        Assert.Equal(("1/3", 1f), (pum.questValue.text, pum.questSlider.value));
        // The third box completes the quest: 100 score, also recorded as quest score, and the
        // count goes back to 0.
        qm.AddQuestValue("box");
        qm.AddQuestValue("box");
        Assert.Equal("3/3", pum.questValue.text);
        Assert.Equal(score + 100, ScoreManager.Instance.GetScore());
        Assert.Equal((100, (score + 100).ToString()), (ScoreManager.Instance.scoreData.questScore, pum.scoreText.text));
        Assert.Equal(0, qm.questValue);
        // After 3.1 s the next quest appears: its translated description with its goal filled in,
        // and 0 toward that goal.
        EngineHost.Run(3.1f);
        Assert.Equal(string.Format(LanguageManager.Instance.GetTranslate("quest_" + qm.questId), qm.questGoal[qm.questId]), pum.questDesc.text);
        Assert.Equal("0/" + qm.questGoal[qm.questId], pum.questValue.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RunCoinsDoubleOnceAndAdGivesHundred()
    {
        var pm = Enter(1);
        var pum = pm.pum;
        var sm = ScoreManager.Instance;
        // Three coins are picked up during the run.
        for (int i = 0; i < 3; i++) pm.prm.GiveItemToPlayer(RepositoryManager.Instance.itemDictionary["coin_yellow"], 0, 1);
        // 99 damage kills the player. The game over button then shows the 3 run coins with
        // doubling on offer.
        pm.prm.player.TakeDamage(99, Direction.Up, false, "slime");
        Assert.Contains("fall", pum.deadPanelAnimator.triggers);
        pum.gameOverButton.onClick.Invoke();
        Assert.Contains("gameover", pum.deadPanelAnimator.triggers);
        Assert.Equal(("3", true), (pum.coinScore.text, pum.doubleCoinButton.interactable));

        // Doubling adds the run's 3 again, giving 6, shown as 3+3 in red, and it can be used only
        // once.
        pum.doubleCoinButton.onClick.Invoke();
        Assert.Equal((6, "6"), (sm.GetCoinBalance(), pum.coinText.text));
        Assert.Equal("<color=red>3+3</color>", pum.coinScore.text);
        Assert.False(pum.doubleCoinButton.interactable);

        // The ad adds 100, giving 106, and its button hides.
        pum.adAndCoinButton.onClick.Invoke();
        Assert.Equal((106, "106"), (sm.GetCoinBalance(), pum.coinText.text));
        Assert.False(pum.adAndCoinButton.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
