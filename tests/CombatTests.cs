// The play scene's combat jobs: melee, bow, crossbow and shotgun, bombs, enemy AI and movement, damage to enemies
// and to the player, death, revive and game over.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SYNONEX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;

/// <summary>
/// Tests combat in a running play scene. Each test enters stage 1 through Harness, spawns enemies
/// and map objects at cells around the player, then drives the game with swipes, key presses,
/// button clicks and direct calls such as Attack or TakeDamage. Between steps it runs engine frames
/// and checks health, durability, map occupancy, HUD texts and animator triggers. Random is
/// reseeded to 1 just before each roll, so crits and dodges repeat, and where a crit can still
/// happen the expected damage is read back from the on-screen message. Singletons and the player
/// database carry state within a run, and every test ends by asserting that no engine exception was
/// logged.
/// </summary>
public class CombatTests
{
    static PlayManager Pm => Harness.Pm;

    // A new run on stage 1 (difficulty 1, the map of the fixed seed: the player at (4,29) facing up, free cells around).
    static PlayManager Enter(int stage = 1, string dataPath = null)
    {
        // Seeding before entering makes start-up's random draws repeat; reseeding afterwards gives
        // the test's first rolls a known state, whatever entering consumed.
        UnityEngine.Random.InitState(1);
        var pm = Harness.EnterPlay(stage, dataPath);
        UnityEngine.Random.InitState(1);
        return pm;
    }

    /// <summary>
    /// Takes the last entry of spawnedEnemyList as the new enemy, so it relies on SpawnEnemy
    /// appending; boss goes in as generalParam1.
    /// </summary>
    static Enemy Spawn(PlayManager pm, int x, int y, string id = "slime", string boss = null)
    {
        pm.em.SpawnEnemy(new MapNode(x, y), new ObjectProperty { objectId = id, generalParam1 = boss }, GameManager.Instance.GetGameDifficulty());
        return pm.em.spawnedEnemyList.Last();
    }

    /// <summary>
    /// Spawns the object as nonstandable, then returns the last object at that cell with a T
    /// component; Last throws if none has one.
    /// </summary>
    static T Put<T>(PlayManager pm, int x, int y, string id) where T : Component
    {
        pm.om.SpawnObject(new MapNode(x, y), MapObjectType.nonstandable, new ObjectProperty { objectId = id });
        return pm.om.GetObjectsFromDic(new MapNode(x, y)).Select(g => g.GetComponent<T>()).Last(c => c != null);
    }

    /// <summary>
    /// The swipe is followed by 0.2 s of frames.
    /// </summary>
    static void Swipe(Direction d) => Harness.Swipe(d, 0.2f);

    /// <summary>
    /// Holds the key for one frame, releases it, then runs 0.4 s so the action it started can
    /// finish.
    /// </summary>
    static void Press(KeyCode k)
    {
        Input.SetKey(k, true);
        EngineHost.Step();
        Input.SetKey(k, false);
        EngineHost.Run(0.4f);
    }

    /// <summary>
    /// True if any message HUD shows exactly this text.
    /// </summary>
    static bool Said(string text) => UnityEngine.Object.FindObjectsOfType<CanvasMessageHudScript>().Any(h => h.messageText.text == text);
    static string T(string key) => LanguageManager.Instance.GetTranslate(key);
    /// <summary>
    /// Counts half hearts: a hidden image gives 0, the full sprite 2, any other sprite 1; full,
    /// full, half, hidden gives 5.
    /// </summary>
    static int Halves(System.Collections.Generic.IEnumerable<HeartImageScript> hearts) =>
        hearts.Sum(h => !h.heartImage.enabled ? 0 : h.heartImage.sprite == h.fullHeart ? 2 : 1);

    // The contact of an arrow's tip with a body, as the engine would report it.
    static void Hit(Projectile arrow, Component body) =>
        typeof(ProjectileTip).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(arrow.GetComponentInChildren<ProjectileTip>(), new object[] { body.GetComponent<Collider>() });

    /// <summary>
    /// Reads the integer column named v from the first row only, so the query must alias its result
    /// as v.
    /// </summary>
    static int Db(string sql)
    {
        var db = new SQLiteDB();
        db.Open(Application.persistentDataPath + "/playerdb.db");
        var q = new SQLiteQuery(db, sql);
        q.Step();
        int v = q.GetInteger("v");
        q.Release();
        db.Close();
        return v;
    }

    [Fact]
    public void MeleeSwipeHitsEnemyAndWearsWeaponUntilItBreaks()
    {
        var pm = Enter();
        var p = pm.prm.player;
        // Must come before the spawn, so that the golem is built with two renderers, checked after
        // the hit flash.
        Harness.SecondPart("prefab/enemy/golem");
        // One cell right of the player at (4,29).
        var golem = Spawn(pm, 5, 29, "golem");
        Swipe(Direction.Right);
        Assert.Equal(Direction.Right, p.direction);
        Assert.True(p.isPlayerAttacking);
        Assert.Contains("attack_sword", p.animator.triggers);
        // The swipe only starts the attack; the test lands the hit by calling Attack itself.
        Assert.Equal(10, pm.prm.weaponSlot.durability);
        UnityEngine.Random.InitState(1); // the critical and dodge rolls come next
        p.Attack();
        // A crit deals 4 and a plain hit 3, so the golem's 6 drops to 2 or 3.
        int damage = Said(T("ui_critical")) ? 4 : 3;
        Assert.Equal(6 - damage, golem.health);
        Assert.Equal(golem.health, Halves(golem.healthHUD.hearts));
        // Each hit costs one durability, and the equip slot's slider follows it.
        Assert.Equal(9, pm.prm.weaponSlot.durability);
        Assert.Equal(9f, pm.pum.equipSlots[0].durabilitySlider.value);
        Harness.Until(() => !p.isPlayerAttacking);
        Assert.Equal("first second", Harness.Looks(golem.body)); // after the hit's flash each part has its own look back

        // a knock-back weapon (the data has none: the dagger made one) pushes the enemy it hits a cell away
        ((WeaponModel)pm.prm.weaponSlot.itemData).isKnockBack = true;
        var boss = Spawn(pm, 4, 28, "slime", "boss");
        Swipe(Direction.Up);
        // Reseeding repeats the first hit's roll, so damage is the same value as before.
        UnityEngine.Random.InitState(1);
        p.Attack();
        Assert.Equal(6 - damage, boss.health);
        // Knocked from (4,28) one cell further along the swipe, and the map grid moves the enemy
        // mark with it.
        Assert.Equal(new MapNode(4, 27), boss.mapNode);
        Assert.Equal(((int)MapObjectType.enemy, (int)MapObjectType.empty), (pm.mm.map.objects[4, 27], pm.mm.map.objects[4, 28]));
        Assert.Equal(8, pm.prm.weaponSlot.durability);
        Harness.Until(() => !p.isPlayerAttacking);

        // With one point left, this hit breaks the weapon: the slot empties, its icon hides and
        // the player falls back to fists.
        pm.prm.weaponSlot.durability = 1;
        Swipe(Direction.Right);
        p.Attack();
        Assert.Equal(ItemType.none, pm.prm.weaponSlot.itemType);
        Assert.False(pm.pum.equipSlots[0].itemImage.enabled);
        Assert.Equal(WeaponType.fist, p.weapon.weaponType);
        Assert.True(Said(T("ui_weapon") + "  损坏"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BowShotsUseCapacityReloadAndArrowsHit()
    {
        var pm = Enter();
        var p = pm.prm.player;
        var icon = ((GameObject)Resources.Load("prefab/hud/projectileslot")).GetComponent<ProjectileSlot>();
        (icon.activeColor, icon.disableColor) = (Color.white, Color.black);
        var bow = RepositoryManager.Instance.weaponDictionary["bow_wooden"];
        pm.prm.GiveItemToPlayer(bow, RepositoryManager.Instance.GetItemStats("bow_wooden").durability, 1);
        var hud = p.capacityHUD;
        Assert.True(hud.container.gameObject.activeSelf);
        Assert.Equal(3, hud.projectileSlots.Count);
        // Three cells above the player, in the arrow's path.
        var golem = Spawn(pm, 4, 26, "golem");
        for (int shot = 1; shot <= 3; shot++)
        {
            // Each shot waits for the previous attack to finish.
            Harness.Until(() => !p.isPlayerAttacking);
            Swipe(Direction.Up);
            Assert.Contains("attack_bow", p.animator.triggers);
            UnityEngine.Random.InitState(1);
            p.Attack();
            Assert.Equal(3 - shot, p.remainProjectile);
            Assert.Equal(3 - shot, hud.projectileSlots.Count(s => s.projectileImage.color.Equals(s.activeColor)));
            var arrow = UnityEngine.Object.FindObjectsOfType<Projectile>().Single();
            // The arrow appears one cell ahead of the player, flying the swiped way and tagged as
            // the player's.
            Assert.Equal((new MapNode(4, 28), Direction.Up, "Player"), (arrow.mapNode, arrow.direction, arrow.from));
            // The first arrow is delivered by direct contact, 3 or 4 damage leaving 2 or 3; it is
            // destroyed on the next frame, and a destroyed object tests false.
            if (shot == 1)
            {
                Hit(arrow, golem);
                Assert.InRange(golem.health, 2, 3);
                EngineHost.Step();
                Assert.False(arrow);
            }
            else
            {
                // The other arrows are left to fly, and each must be gone within these frames.
                EngineHost.Run(4 * 0.134f);
                Assert.False(arrow);
            }
        }
        Assert.True(p.isProjectileReloading);
        Assert.Contains("reloading", hud.animator.triggers);
        // While reloading, a swipe starts no bow attack, so the trigger count stays the same.
        int shots = p.animator.triggers.Count(t => t == "attack_bow");
        Swipe(Direction.Up);
        Assert.Equal(shots, p.animator.triggers.Count(t => t == "attack_bow"));
        // The reload ends between 2 and 2.5 s, refilling all three shots.
        EngineHost.Run(2f);
        Assert.True(p.isProjectileReloading);
        EngineHost.Run(0.5f);
        Assert.False(p.isProjectileReloading);
        Assert.Equal(3, p.remainProjectile);
        Assert.Equal(3, hud.projectileSlots.Count(s => s.projectileImage.color.Equals(s.activeColor)));
        Assert.Equal(5, pm.prm.weaponSlot.durability);

        // the crossbow shoots its own projectile (the bolt) from its own capacity
        pm.prm.GiveItemToPlayer(RepositoryManager.Instance.weaponDictionary["crossbow_wooden"], 8, 1);
        Assert.Equal(2, hud.projectileSlots.Count);
        Swipe(Direction.Up);
        p.Attack();
        var bolt = UnityEngine.Object.FindObjectsOfType<Projectile>().Single();
        Assert.Equal(("bolt(Clone)", 5), (bolt.name, bolt.range));
        Assert.Equal((1, 1), (p.remainProjectile, hud.projectileSlots.Count(s => s.projectileImage.color.Equals(s.activeColor))));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ShotgunShotDamagesItsGridAndReloads()
    {
        var pm = Enter();
        var p = pm.prm.player;
        pm.prm.GiveItemToPlayer(RepositoryManager.Instance.weaponDictionary["shotgun_iron"], 8, 1);
        Assert.Equal(2, p.capacityHUD.projectileSlots.Count);
        // in the grid (a cell, then 3 and 5 wide rows ahead): (4,27), (2,26); beside or beyond it: (6,27), (4,25)
        var golems = new[] { (4, 27), (2, 26), (6, 27), (4, 25) }.Select(c => Spawn(pm, c.Item1, c.Item2, "golem")).ToArray();
        // Hold keeps them in their cells, and zero defense keeps the damage equal to the rolled
        // hit.
        foreach (var g in golems) (g.data.movementType, g.data.defense) = (EnemyMovementType.hold, 0);
        Swipe(Direction.Up);
        Assert.Contains("attack_bow", p.animator.triggers);
        UnityEngine.Random.InitState(1);
        p.Attack();
        int damage = Said(T("ui_critical")) ? 4 : 3;
        // The two in the grid lose the same rolled damage; the cell beside and the one beyond are
        // untouched.
        Assert.Equal(new[] { 6 - damage, 6 - damage, 6, 6 }, golems.Select(g => g.health));
        // The spread deals its damage at once and leaves no projectile object.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Projectile>());
        // One of two shells is left, and durability drops 8 to 7.
        Assert.Equal((1, 7), (p.remainProjectile, pm.prm.weaponSlot.durability));
        Harness.Until(() => !p.isPlayerAttacking);
        Swipe(Direction.Up);
        // The second shot empties the gun, so the reload starts and plays its sound.
        p.Attack();
        Assert.True(p.isProjectileReloading);
        Assert.Contains(SoundManager.Instance.audioSource.oneShots, c => c.name == "reload_shotgun");
        // After 3.1 s both shells are back.
        EngineHost.Run(3.1f);
        Assert.Equal((2, false), (p.remainProjectile, p.isProjectileReloading));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void BombFromTheSlotBlastsTheCrossUntilWalls()
    {
        var pm = Enter();
        var p = pm.prm.player;
        pm.prm.bombSlot.quantity = 1;
        // The click selects the bomb slot; W then places a bomb, which needs a real bomb item, not
        // just a quantity.
        pm.pum.instantSlots[pm.prm.bombSlotIndex]._button.onClick.Invoke();
        Press(KeyCode.W); // none left: nothing placed
        pm.prm.GiveItemToPlayer(RepositoryManager.Instance.bombDictionary["bomb"], 0, 1);
        Press(KeyCode.W);
        Assert.Equal(0, pm.prm.bombSlot.quantity);
        Assert.Equal("0", pm.pum.instantSlots[pm.prm.bombSlotIndex].quantityText.text);
        var placed = UnityEngine.Object.FindObjectsOfType<Bomb>();
        // Two Bomb objects are found at the player's cell; the test blasts the first.
        Assert.Equal(2, placed.Length);
        Assert.All(placed, b => Assert.Equal(new MapNode(4, 29), b.mapNode));
        var bomb = placed[0];
        // Moving left to (3,29) still leaves the player in the left arm of the blast.
        Press(KeyCode.LeftArrow);
        Assert.Equal(new MapNode(3, 29), p.mapNode);
        var near = Spawn(pm, 4, 27);
        var right = Spawn(pm, 6, 29);
        var far = Spawn(pm, 4, 26);
        var box = Put<Box>(pm, 2, 29, "box_type1");
        var tree = Put<Zentabex.Tree>(pm, 4, 28, "tree_field");
        var rock = Put<Rock>(pm, 5, 29, "rock_stone");
        // Reach: the slimes two cells up and two right die, the one three up survives. The tree at
        // (4,28) and the rock at (5,29) are destroyed without shielding the slimes behind them.
        bomb.Attack();
        Assert.True(near.dead && right.dead);
        Assert.False(far.dead);
        Assert.True(box.dead && tree.dead && rock.dead);
        // Ten damage from 6 health leaves -4 and kills the player.
        Assert.Equal(6 - 10, p.health);
        Assert.True(pm.prm.isPlayerDead);
        // Only the two slimes add kills.
        Assert.Equal(2, ScoreManager.Instance.scoreData.killScore);
        Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "bombEffectWithGroundBurnt(Clone)"));
        EngineHost.Step();
        Assert.False(bomb);
        // a wall stops an arm: a bomb (placed as InstallBomb does) below the top wall spares the cell behind it
        bomb = UnityEngine.Object.Instantiate(p.bombPrefab, pm.mm.GetPositionFromMapNode(new MapNode(2, 5)), Quaternion.identity);
        bomb.Init(new MapNode(2, 5));
        // (2,6) is below the bomb at (2,5) and dies; (2,3), past the wall, survives.
        var before = Spawn(pm, 2, 6);
        var behind = Spawn(pm, 2, 3);
        bomb.Attack();
        Assert.True(before.dead);
        Assert.False(behind.dead);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EnemyNoticesTracesAndAttacksThePlayer()
    {
        var pm = Enter();
        var p = pm.prm.player;
        var map = pm.mm.map;
        var slime = Spawn(pm, 4, 25);
        // The exclamation mark shows that the slime has noticed the player, within 2 s.
        Harness.Until(() => slime.transform.Cast<Transform>().Any(t => t.name == "exclamationPrefab(Clone)"), 2f);
        // The slime walks down to (4,28), next to the player, and the map grid moves its mark from
        // (4,25).
        Harness.Until(() => slime.mapNode.y == 28);
        Assert.Equal((int)MapObjectType.enemy, map.objects[4, 28]);
        Assert.Equal((int)MapObjectType.empty, map.objects[4, 25]);
        Harness.Until(() => slime.animator.triggers.Contains("attack"));
        Assert.Equal(Direction.Down, slime.direction);
        // Called directly to land the hit: 6 health drops to 5, a "1" pops up and the hearts show
        // five halves.
        slime.Attack();
        Assert.Equal(5, p.health);
        Assert.True(Said("1"));
        Assert.Equal(5, Halves(pm.pum.hearts));

        EngineHost.Run(1.1f);
        // Three cells left of the player, in line to shoot right.
        var archer = Spawn(pm, 1, 29, "archer");
        Harness.Until(() => archer.direction == Direction.Right && archer.animator.triggers.Contains("bow"));
        archer.Attack();
        var arrow = UnityEngine.Object.FindObjectsOfType<Projectile>().Single();
        // The archer's arrow starts one cell ahead of it and is tagged as the archer's.
        Assert.Equal((new MapNode(2, 29), "Archer"), (arrow.mapNode, arrow.from));
        Hit(arrow, p);
        Assert.Equal(4, p.health);
        EngineHost.Step();
        Assert.False(arrow);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void HoldEscapeAndRandomMoversAndHiddenSectors()
    {
        var pm = Enter();
        // Directly left of the player: it turns to face right but keeps its cell.
        var hold = Spawn(pm, 3, 29);
        hold.data.movementType = EnemyMovementType.hold;
        var holdFar = Spawn(pm, 4, 27);
        holdFar.data.movementType = EnemyMovementType.hold;
        var escape = Spawn(pm, 6, 27);
        escape.data.movementType = EnemyMovementType.escape;
        var wander = Spawn(pm, 2, 26);
        wander.data.movementType = EnemyMovementType.random;
        EngineHost.Run(3f);
        Assert.Equal((new MapNode(3, 29), Direction.Right), (hold.mapNode, hold.direction));
        Assert.Equal(new MapNode(4, 27), holdFar.mapNode);
        // Starting at (6,27), it moves away from the player at (4,29), to the right or up.
        Assert.True(escape.mapNode.x >= 6 && escape.mapNode.y < 27, "the escaper flees away from the player at (4,29)");
        Assert.NotEqual(new MapNode(2, 26), wander.mapNode);

        // an enemy of sector 0 (seeing far) stops while the map hides its sector and wakes when it is shown again
        var top = Spawn(pm, 2, 6);
        // Sight 99 lets it notice the player from the far top of the map.
        top.data.sight = 99;
        Harness.Until(() => !top.mapNode.Equals(new MapNode(2, 6)) && !top.isCharacterMoving);
        var stage = pm.currentStageData;
        // Rendering with 39 hides sector 0, so its enemies stop; rendering with 29 shows it again,
        // and they move.
        pm.mm.RenderTerrains(39, stage);
        Assert.False(pm.mm.enemySectorList[0].gameObject.activeSelf);
        var at = top.mapNode;
        EngineHost.Run(3f);
        Assert.Equal(at, top.mapNode);
        pm.mm.RenderTerrains(29, stage);
        Harness.Until(() => !top.mapNode.Equals(at), 3f);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EnemyShieldDodgeDeathRewardAndCombo()
    {
        var pm = Enter();
        var map = pm.mm.map;
        // With this quest id, each kill counts toward the quest, shown as 2/10 after two kills.
        QuestManager.Instance.questId = "enemy";
        var e = Spawn(pm, 1, 20);
        // Dropped as a field item at its cell when it dies.
        e.contents = "coin_yellow";
        e.data.hasShield = true;
        // A hit from the front is blocked by the shield; the side hit next breaks the shield and
        // lands too, leaving 2 health.
        e.TakeDamage(1, Direction.Up, false, "Player");
        Assert.True(e.data.hasShield && Said(T("ui_block")));
        e.TakeDamage(1, Direction.Right, false, "Player");
        Assert.False(e.data.hasShield);
        Assert.Contains("offshield", e.animator.triggers);
        Assert.Equal(2, e.health);
        // High defense cancels a 1-damage hit completely.
        e.data.defense = 48;
        e.TakeDamage(1, Direction.Up, false, "Player");
        Assert.Equal(2, e.health);
        e.data.defense = 0;

        var second = Spawn(pm, 2, 21);
        // Two damage kills e at 2 health and five kills the fresh slime; the killed count for
        // slime reads 1 in memory and in the database alike.
        e.TakeDamage(2, Direction.Up, false, "Player");
        second.TakeDamage(5, Direction.Up, false, "Player");
        Assert.True(e.dead && second.dead);
        Assert.Equal((1, 1), (RepositoryManager.Instance.GetEnemyHistory("slime"), Db("select killed as v from enemyHistory where enemyId='slime'")));
        Assert.Equal(2, ScoreManager.Instance.scoreData.killScore);
        Assert.Equal("2/10", pm.pum.questValue.text);
        // The combo message shows a frame after the two kills; by 3.1 s later the combo score is
        // 4.
        EngineHost.Step();
        Assert.True(Said(T("ui_combo_2")));
        // A dead enemy is deactivated, dropped from the spawn list, and its cell is marked empty.
        Assert.False(e.gameObject.activeSelf);
        Assert.DoesNotContain(e, pm.em.spawnedEnemyList);
        Assert.Contains(pm.om.GetObjectsFromDic(new MapNode(1, 20)), g => g.GetComponent<FieldItem>()?.itemId == "coin_yellow");
        Assert.Equal((int)MapObjectType.empty, map.objects[2, 21]);
        EngineHost.Run(3.1f);
        Assert.Equal(4, ScoreManager.Instance.scoreData.comboScore);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PlayerGearWearsBlocksKnockbackAndDeathDropsRevivePanel()
    {
        var pm = Enter();
        var p = pm.prm.player;
        var repo = RepositoryManager.Instance;
        foreach (var id in new[] { "armor_leather", "shield_wooden", "helmet_leather" })
            pm.prm.GiveItemToPlayer(repo.itemDictionary[id], 10, 1);
        var golem = Spawn(pm, 3, 29, "golem");
        // The golem is one cell left; the test attacks only once it has turned right to face the
        // player.
        Harness.Until(() => golem.direction == Direction.Right && !golem.isCharacterRotating);
        golem.Attack();
        // Each piece of gear loses one durability per enemy hit, blocked or not.
        Assert.Equal(new[] { 9, 9, 9 }, new[] { pm.prm.armorSlot.durability, pm.prm.shieldSlot.durability, pm.prm.helmetSlot.durability });
        // A shield block leaves health and cell unchanged; otherwise 2 damage takes 6 to 4 and
        // knocks the player one cell right, away from the golem.
        if (Said(T("ui_block"))) Assert.Equal((6, new MapNode(4, 29)), (p.health, p.mapNode));
        else
        {
            Assert.True(Said("2"));
            Assert.Equal(4, p.health);
            EngineHost.Run(0.3f);
            Assert.Equal(new MapNode(5, 29), p.mapNode);
        }
        Assert.Equal(p.health, Halves(pm.pum.hearts));
        // Up to 20 hits of 2, a little over a second apart, until the player is dead.
        for (int i = 0; i < 20 && !p.dead; i++)
        {
            EngineHost.Run(1.1f);
            p.TakeDamage(2, Direction.Up, false, "Golem");
        }
        Assert.True(p.dead && pm.prm.isPlayerDead && !pm.isGamePlaying);
        Assert.Equal(0, Halves(pm.pum.hearts));
        Assert.Contains("fall", pm.pum.deadPanelAnimator.triggers);
        Assert.Equal("100", pm.pum.reviveCostText.text);
        // With no coins the coin revive is off; the revive test, given 150 coins, finds it on.
        Assert.False(pm.pum.continueWithCoinButton.interactable);
        EngineHost.Step();
        // The three revive hearts appear one frame after death.
        Assert.Equal(3, pm.pum.reviveHeartContainer.childCount);
        Assert.Empty(EngineHost.Exceptions);
    }

    static void Die(PlayManager pm)
    {
        pm.prm.player.TakeDamage(99, Direction.Up, false, "Slime");
        EngineHost.Step();
    }

    [Fact]
    public void ReviveWithCoinsOrAdThenSecondDeathEndsTheRun()
    {
        var pm = Enter();
        var p = pm.prm.player;
        var prm = pm.prm;
        // Coins for the 100 revive cost, plus a broken weapon and a worn tool, to show what
        // reviving restores.
        ScoreManager.Instance.AddCoinToBalance(150);
        prm.BreakItemInSlot(prm.weaponSlotIndex);
        prm.toolSlot.durability = 3;
        Die(pm);
        var slime = Spawn(pm, 4, 25);
        Assert.True(pm.pum.continueWithCoinButton.interactable);
        EngineHost.Run(2f);
        // While the player lies dead, play is paused and the slime stays in its cell.
        Assert.Equal(new MapNode(4, 25), slime.mapNode);
        pm.pum.continueWithCoinButton.onClick.Invoke();
        // 150 minus the cost of 100 leaves 50.
        Assert.Equal(50, ScoreManager.Instance.GetCoinBalance());
        Assert.Equal("50", pm.pum.coinText.text);
        Assert.Equal(p.buffedHp, p.health);
        Assert.False(p.dead || prm.isPlayerDead);
        Assert.True(GameManager.Instance.isPlayerRevived && p.deathRing.gameObject.activeSelf);
        Assert.Equal(ItemType.weapon, prm.weaponSlot.itemType);
        // The revive restores the broken weapon and brings the tool back to 10.
        Assert.Equal(10, prm.toolSlot.durability);
        Assert.Contains("continue", pm.pum.deadPanelAnimator.triggers);
        // Play resumes within 4.5 s and the slime starts moving again.
        EngineHost.Run(4.5f);
        Assert.True(pm.isGamePlaying);
        Harness.Until(() => slime.mapNode.y > 25);

        EngineHost.Run(1.1f);
        // Dying again after a revive goes straight to game over and a tombstone.
        Die(pm);
        Assert.True(pm.isGamePlaying == false && p.dead);
        Assert.Contains("gameover", pm.pum.deadPanelAnimator.triggers);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Tombstone>());

        // A fresh run, in which the ad button revives the same way without paying.
        pm = Enter();
        Die(pm);
        pm.pum.continueWithAdButton.onClick.Invoke();
        Assert.Equal(pm.prm.player.buffedHp, pm.prm.player.health);
        Assert.True(GameManager.Instance.isPlayerRevived && !pm.prm.isPlayerDead);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void GameOverRemovesSavePlacesTombstoneAndKeepsBestScore()
    {
        var pm = Enter();
        var save = Path.Combine(Application.persistentDataPath, "save.data");
        pm.SaveGame();
        Assert.True(File.Exists(save));
        foreach (var t in new[] { ScoreType.kill, ScoreType.combo, ScoreType.coin, ScoreType.craft, ScoreType.shrine, ScoreType.quest })
            pm.AddScore(1 + (int)t, t);
        Die(pm);
        pm.pum.gameOverButton.onClick.Invoke();
        Assert.False(File.Exists(save));
        var stone = UnityEngine.Object.FindObjectOfType<Tombstone>();
        Assert.True(stone.transform.position == pm.mm.GetPositionFromMapNode(pm.prm.player.mapNode));
        Assert.Contains("dead", pm.prm.player.animator.triggers);
        var ui = pm.pum;
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "7" }, new[] { ui.killScore, ui.comboScore, ui.coinScore, ui.craftingScore, ui.shrineScore, ui.questScore }.Select(t => t.text));
        // 22 beats the stored best, so the total carries the red best mark.
        Assert.Equal("22 <color=red>(" + T("ui_best") + ")</color>", ui.totalScore.text);
        Assert.Equal(22, ScoreManager.Instance.GetBestScore());

        // the next run (same data) scores less: no mark, the best kept; unanswered, the revive counter ends the run
        pm = Enter(1, Application.persistentDataPath);
        Assert.Equal(22, ScoreManager.Instance.GetBestScore());
        pm.AddScore(2, ScoreType.kill);
        Die(pm);
        // Left unanswered, the revive counter runs out between 9 and 11 s, which ends the run and
        // places the tombstone.
        EngineHost.Run(9f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Tombstone>());
        EngineHost.Run(2f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Tombstone>());
        // A total of 2 is below the best, so it shows plain and the best stays 22.
        Assert.Equal("2", pm.pum.totalScore.text);
        Assert.Equal(22, ScoreManager.Instance.GetBestScore());
        Assert.Empty(EngineHost.Exceptions);
    }
}
