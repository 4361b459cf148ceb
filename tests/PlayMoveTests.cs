// The play scene's entry and movement jobs: entering each kind of stage and its map, a new run's start items,
// moving the player by swipe, keys and d-pad, and path finding.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zentabex;
using Pathfinding;

/// <summary>
/// Tests that drive the play scene through Harness and EngineHost and check the state held by
/// PlayManager's managers. Enter starts a run on a stage with a chosen control scheme, and
/// CheckStage and CheckSectors check the map's size, the player's spot, the camera bounds, the
/// boss, the shrine and which sectors are rendered. Move presses one direction by key, swipe or
/// d-pad and checks the player's cell against the map's object grid, and WalkTo chains Moves along
/// a path from PathRequestManager. Shortest is a breadth-first search whose lengths the A* paths
/// must match. Every test starts its own run through Enter, and most end by asserting that
/// EngineHost.Exceptions is empty.
/// </summary>
public class PlayMoveTests
{
    static PlayManager Pm => Harness.Pm;

    // From the main menu into a stage, as the start button does (MainManager.PrepareStartGame, tutorial status and start stage set first).
    static PlayManager Enter(int stage, string control = "swipe")
    {
        // The lambda, run by Harness.EnterPlay, writes the control scheme into PlayerPrefs under
        // "control", so the same stage can be entered with swipe or d-pad input.
        return Harness.EnterPlay(stage, null, () => PlayerPrefs.SetString("control", control));
    }

    /// <summary>
    /// contentRows is the number of rows between two fixed 10-row bands, and battle says whether a
    /// boss and a shrine must be present.
    /// </summary>
    static void CheckStage(PlayManager pm, int contentRows, bool battle)
    {
        var map = pm.mm.map;
        // Ten content rows give a height of 30, so the player must start at (4, 19), because the
        // start row is height - 11 and y grows downward.
        Assert.Equal(10 + contentRows + 10, map.height);
        var p = pm.prm.player;
        Assert.Equal(new MapNode(4, map.height - 11), p.mapNode);
        Assert.Equal(Direction.Up, p.direction);
        Assert.Equal((int)MapObjectType.player, map.objects[4, map.height - 11]);
        Assert.True(p.transform.position == pm.mm.GetPositionFromMapNode(p.mapNode));
        // The four camera bounds are compared as one array, so a failure shows all of them. For a
        // height of 30 the maximum y is 17.
        Assert.Equal(new[] { 1f, 14f, map.width - 2f, map.height - 13f }, new[] { pm.cc.minBoundary.x, pm.cc.minBoundary.y, pm.cc.maxBoundary.x, pm.cc.maxBoundary.y });
        var boss = pm.em.spawnedEnemyList.Where(e => e.isBoss).ToList();
        Assert.Equal(battle ? 1 : 0, boss.Count);
        // The boss stands at (4, 9), in the top band, and its enemy id must be the one the stage
        // data names.
        if (battle) Assert.Equal((new MapNode(4, 9), pm.currentStageData.boss), (boss[0].mapNode, boss[0].data.enemyId));
        Assert.Equal(battle, UnityEngine.Object.FindObjectsOfType<Shrine>().Length > 0);
        // every object cell holds what stands on it: enemies in the enemy list, the rest spawned by ObjectManager
        for (int y = 0; y < map.height; y++)
            for (int x = 0; x < map.width; x++)
            {
                int o = map.objects[x, y];
                // Codes at or above nonstandable count as cells that hold a spawned object, which
                // relies on the order of MapObjectType. Empty and player cells are not checked.
                if (o == (int)MapObjectType.enemy) Assert.Contains(pm.em.spawnedEnemyList, e => e.mapNode.x == x && e.mapNode.y == y);
                else if (o >= (int)MapObjectType.nonstandable) Assert.NotEmpty(pm.om.GetObjectsFromDic(new MapNode(x, y)));
            }
        CheckSectors(pm);
    }

    // Sectors within two of the player's are rendered (blocks from the pool under the sector), the others hidden.
    static void CheckSectors(PlayManager pm)
    {
        var mm = pm.mm;
        // The sector index is the row divided by Map.sectorHeight.
        int sector = pm.prm.player.mapNode.y / Map.sectorHeight;
        for (int i = 0; i < mm.terrainSectorList.Count; i++)
        {
            // A player in sector 1 has sectors 0 to 3 shown, and every sector further away must be
            // empty and inactive.
            bool shown = Math.Abs(i - sector) <= 2;
            // A rendered sector holds 10 rows of blocks, each row as wide as the map plus padding
            // on both sides.
            Assert.Equal(shown ? 10 * (mm.map.width + 2 * Map.padding) : 0, mm.terrainSectorList[i].childCount);
            // The dictionary entry must list exactly the sector's children, in child order.
            Assert.Equal(mm.terrainSpawnedDictionary[i], mm.terrainSectorList[i].Cast<Transform>().Select(t => t.gameObject));
            Assert.Equal(shown, mm.objectsSectorList[i].gameObject.activeSelf);
            Assert.Equal(shown, mm.enemySectorList[i].gameObject.activeSelf);
        }
    }

    [Fact]
    public void EntersEachKindOfStage()
    {
        // Stage -100 has 10 content rows and no battle, stage 2 has 10 with a boss, and stage 1
        // has 20 with a boss.
        CheckStage(Enter(-100), 10, false);
        CheckStage(Enter(2), 10, true);
        var pm = Enter(1);
        CheckStage(pm, 20, true);
        // All the non-boss enemies on stage 1 come from the stage's enemyCount.
        Assert.Equal(pm.currentStageData.enemyCount, pm.em.spawnedEnemyList.Count(e => !e.isBoss));   // the chunks hold none
        // The spawned-object dictionary is flattened into its GameObjects, and at least one must
        // carry a mushroom FieldItem.
        Assert.Contains(pm.om.spawnedObjectDic.Values.SelectMany(d => d.Values).SelectMany(l => l), g => g.GetComponent<FieldItem>()?.itemId == "mushroom");
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void NewRunGivesStartItemsQuestAndHearts()
    {
        var pm = Enter(1);
        var gm = GameManager.Instance;
        var prm = pm.prm;
        Assert.Equal((gm.startWeaponId, gm.startToolId), (prm.weaponSlot.itemId, prm.toolSlot.itemId));
        // The weapon starts at the full durability that the repository gives for its id.
        Assert.Equal(RepositoryManager.Instance.GetItemStats(gm.startWeaponId).durability, prm.weaponSlot.durability);
        Assert.Equal((gm.startPotionQuantity, gm.startBombQuantity), (prm.potionSlot.quantity, prm.bombSlot.quantity));
        Assert.True(pm.pum.equipSlots[prm.weaponSlotIndex].itemImage.enabled && pm.pum.equipSlots[prm.toolSlotIndex].itemImage.enabled);
        Assert.Equal(gm.startPotionQuantity.ToString(), pm.pum.instantSlots[prm.potionSlotIndex].quantityText.text);
        Assert.Equal(gm.startBombQuantity.ToString(), pm.pum.instantSlots[prm.bombSlotIndex].quantityText.text);
        var qm = QuestManager.Instance;
        Assert.Contains(qm.questId, qm.questList);
        // The quest text is the translated "quest_" + id template, formatted with the goal for
        // that quest.
        Assert.Equal(string.Format(LanguageManager.Instance.GetTranslate("quest_" + qm.questId), qm.questGoal[qm.questId]), pm.pum.questDesc.text);
        var p = prm.player;
        Assert.Equal(p.startingHealth, p.health);
        // Each heart stands for two health points, so a buffedHp of 6 gives 3 hearts. An odd value
        // rounds down.
        Assert.Equal(p.buffedHp / 2, pm.pum.hearts.Count);
        Assert.All(pm.pum.hearts, h => Assert.True(h.heartImage.enabled && h.heartImage.sprite == h.fullHeart));
        Assert.Empty(EngineHost.Exceptions);
    }

    static readonly Dictionary<Direction, KeyCode> Keys = new Dictionary<Direction, KeyCode> {
        { Direction.Up, KeyCode.UpArrow }, { Direction.Right, KeyCode.RightArrow }, { Direction.Down, KeyCode.DownArrow }, { Direction.Left, KeyCode.LeftArrow } };

    static void Key(Direction d)
    {
        // The key is held for one engine step, then released. The 0.4 seconds that follow let the
        // move finish before anything is asserted.
        Input.SetKey(Keys[d], true);
        EngineHost.Step();
        Input.SetKey(Keys[d], false);
        EngineHost.Run(0.4f);
    }

    /// <summary>
    /// Only meant for neighbouring cells. A smaller y is Up, and y is checked before x, so a
    /// diagonal pair resolves to a vertical direction.
    /// </summary>
    static Direction Toward(MapNode a, MapNode b) => b.y < a.y ? Direction.Up : b.y > a.y ? Direction.Down : b.x > a.x ? Direction.Right : Direction.Left;

    static MapNode[] Path(MapNode from, MapNode to, bool floating)
    {
        // found is read right after RequestPath returns, so a path comes back only if the callback
        // runs before then. A failed search gives null.
        MapNode[] found = null;
        PathRequestManager.RequestPath(from, to, (path, ok) => found = ok ? path : null, floating);
        return found;
    }

    // Moves one cell: the player stands on the target cell, the map's object cells follow; a bump leaves both in place.
    static void Move(PlayManager pm, Direction d, bool moves, Action<Direction> press = null)
    {
        var p = pm.prm.player;
        var map = pm.mm.map;
        var from = p.mapNode;
        // The target cell comes from the direction: Right and Left change x by ±1, and Down and Up
        // change y by +1 and -1.
        var to = new MapNode(from.x + (d == Direction.Right ? 1 : d == Direction.Left ? -1 : 0), from.y + (d == Direction.Down ? 1 : d == Direction.Up ? -1 : 0));
        (press ?? Key)(d);
        Assert.Equal(moves ? to : from, p.mapNode);
        // A bump still turns the player to face the pressed direction.
        Assert.Equal(d, p.direction);
        Assert.True(p.transform.position == pm.mm.GetPositionFromMapNode(p.mapNode));
        Assert.Equal((int)MapObjectType.player, map.objects[p.mapNode.x, p.mapNode.y]);
        // The old cell is cleared only when the player moved, so a bump keeps the player code in
        // place.
        if (moves) Assert.Equal((int)MapObjectType.empty, map.objects[from.x, from.y]);
    }

    static void WalkTo(PlayManager pm, MapNode goal)
    {
        // Path leaves out the start cell, so each node is one step from the player's current cell.
        foreach (var n in Path(pm.prm.player.mapNode, goal, false)) Move(pm, Toward(pm.prm.player.mapNode, n), true);
    }

    static void Swipe(Direction d) => Harness.Swipe(d, 0.4f);

    [Fact]
    public void MovesBySwipeKeysAndDpad()
    {
        var pm = Enter(1, "dpad");
        var im = pm.im;
        // Only the up and down buttons are wired in, which is all this test presses.
        var pads = new Dictionary<Direction, UnityEngine.UI.Button> { { Direction.Up, im.arrowUpButton }, { Direction.Down, im.arrowDownButton } };
        Action<Direction> pad = d => { pads[d].onClick.Invoke(); EngineHost.Run(0.4f); };
        Move(pm, Direction.Up, true, pad);
        Move(pm, Direction.Down, true, pad);
        Move(pm, Direction.Down, false, pad);                    // the bottom wall

        pm = Enter(1);
        // The scene runs for a second before the enemies are stopped.
        EngineHost.Run(1f);
        pm.em.spawnedEnemyList.ForEach(e => e.StopThink());     // enemies hold still so the walk is the player's alone
        var map = pm.mm.map;
        Move(pm, Direction.Up, true, Swipe);
        Move(pm, Direction.Down, true, Swipe);
        Move(pm, Direction.Down, false);                         // wall
        // Stage 1 is 40 rows tall, so the walk starts from (4, 29). The cell just above (8, 28) is
        // water.
        WalkTo(pm, new MapNode(8, 28));
        Assert.Equal((int)TileType.water, map.terrain[8, 27]);
        Move(pm, Direction.Up, false);                           // water
        WalkTo(pm, new MapNode(0, 29));
        Move(pm, Direction.Left, false);                         // map edge
        WalkTo(pm, new MapNode(0, 19));
        Assert.Equal((int)MapObjectType.nonstandable, map.objects[0, 18]);
        Move(pm, Direction.Up, false);                           // a thing (a stump)

        // into the top sector: the bottom sector is hidden, its blocks go back to the pool; back down: rendered again from the pool
        var mm = pm.mm;
        // Sector 3 holds the bottom rows. Its blocks are copied now to follow them through the
        // pool.
        var bottom = mm.terrainSpawnedDictionary[3].ToList();
        // From row 10, sector 3 is still within two. One step up to row 9 enters the top sector,
        // three away, so sector 3 gets hidden.
        WalkTo(pm, new MapNode(0, 10));
        Move(pm, Direction.Up, true);
        CheckSectors(pm);
        Assert.All(bottom, b => Assert.False(b.activeSelf));
        Move(pm, Direction.Down, true);
        CheckSectors(pm);
        // The sector gets the same GameObjects back, sorted by instance id because the pool may
        // return them in a different order.
        Assert.Equal(bottom.OrderBy(b => b.GetInstanceID()), mm.terrainSpawnedDictionary[3].OrderBy(b => b.GetInstanceID()));
        Assert.Empty(EngineHost.Exceptions);
    }

    // Shortest length by breadth-first search over the same grid, as a check on the A* search.
    static int Shortest(Node[,] grid, MapNode from, MapNode to, bool floating)
    {
        // dist also serves as the visited set. Each cell gets its step count from the start the
        // first time it is reached, and the start counts 0.
        var dist = new Dictionary<MapNode, int> { { from, 0 } };
        var queue = new Queue<MapNode>(new[] { from });
        while (queue.Count > 0)
        {
            var a = queue.Dequeue();
            // The count excludes the start cell, which matches the path length. -1 means the goal
            // cannot be reached.
            if (a.Equals(to)) return dist[a];
            foreach (var b in new[] { new MapNode(a.x + 1, a.y), new MapNode(a.x - 1, a.y), new MapNode(a.x, a.y + 1), new MapNode(a.x, a.y - 1) })
                if (b.x >= 0 && b.y >= 0 && b.x < grid.GetLength(0) && b.y < grid.GetLength(1) && !dist.ContainsKey(b)
                    && (b.Equals(to) || (floating ? grid[b.x, b.y].flyable : grid[b.x, b.y].walkable)))
                {
                    dist[b] = dist[a] + 1;
                    queue.Enqueue(b);
                }
        }
        return -1;
    }

    [Fact]
    public void FindsPaths()
    {
        var pm = Enter(1);
        var grid = pm.mm.grid;
        var player = pm.prm.player.mapNode;
        // The cases are the boss spot to the player, then the same two cells across the water,
        // once walking and once floating.
        foreach (var (from, to, floating) in new[] { (new MapNode(4, 9), player, false), (new MapNode(8, 28), new MapNode(8, 25), false), (new MapNode(8, 28), new MapNode(8, 25), true) })
        {
            var path = Path(from, to, floating);
            // An equal length means the A* result is a shortest path.
            Assert.Equal(Shortest(grid, from, to, floating), path.Length);
            Assert.Equal(to, path.Last());
            var at = from;
            foreach (var n in path)
            {
                // Each step must move exactly one cell orthogonally from the previous one,
                // starting from the start cell, which is not in the path.
                Assert.Equal(1, Math.Abs(n.x - at.x) + Math.Abs(n.y - at.y));
                Assert.True(n.Equals(to) || (floating ? grid[n.x, n.y].flyable : grid[n.x, n.y].walkable));
                at = n;
            }
        }
        Assert.True(Path(new MapNode(8, 28), new MapNode(8, 25), true).Length < Path(new MapNode(8, 28), new MapNode(8, 25), false).Length);
        Assert.Contains(Path(new MapNode(8, 28), new MapNode(8, 25), true), n => pm.mm.map.terrain[n.x, n.y] == (int)TileType.water);
        Assert.True(Path(new MapNode(4, 9), player, false).Length > 20);   // round the shrine and things in the way
        Assert.Null(Path(player, new MapNode(4, 2), false));               // shut in behind the gate
        Assert.Null(Path(player, new MapNode(4, 2), true));
    }
}
