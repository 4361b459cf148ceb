/*
 * Spawns map objects from saved or generated data, sets each one up by its object type and
 * attached components, and keeps a per-node registry of what was spawned. SpawnObject instantiates
 * the prefab for the object id, initializes it, applies item, craft, obstacle or floor-object
 * setup, parents it under a row sector and registers it through AddObjectToDic. GetObjectsFromDic
 * and the AttackOnGrids overloads read that registry to deliver damage to boxes, trees and rocks
 * on attacked nodes, and RemoveObjectInDic prunes it. Gate doors on boss stages are collected in
 * gateList for OpenGate, and UpdateCraftItemMessage refreshes the price labels on craft items.
 */
using UnityEngine;
using System.Collections.Generic;
using SYNONEX;
using Zentabex;

/// <summary>
/// 맵에 존재하는 오브젝트를 관리합니다.
/// </summary>
public class ObjectManager : MonoBehaviour
{
    // 맵에 스폰된 오브젝트 리스트
    private PlayManager _pm;
    /// <summary>
    /// Registry keyed by node x, then node y, holding every object registered on that node, so
    /// several objects can share a node. Inner dictionaries and lists are created on first use by
    /// AddObjectToDic and are not deleted when they become empty.
    /// </summary>
    public Dictionary<int, Dictionary<int, List<GameObject>>> spawnedObjectDic = new Dictionary<int, Dictionary<int, List<GameObject>>>();

    // 각 스테이지 대문 위치 저장
    public List<Door> gateList = new List<Door>();

    /// <summary>
    /// Lazily fetches the sibling PlayManager, so calls that arrive before Awake still resolve it;
    /// while the lookup keeps returning null it is repeated on every access.
    /// </summary>
    private PlayManager pm
    {
        get
        {
            if (_pm == null)
            {
                _pm = GetComponent<PlayManager>();
            }
            return _pm;
        }
    }

    /// <summary>
    /// Shared generator from GameManager, so every roll here advances the same sequence used
    /// elsewhere, and which loot a container gets depends on the order of all draws.
    /// </summary>
    private System.Random prng
    {
        get
        {
            return GameManager.Instance.prng;
        }
    }

    void Awake()
    {
        _pm = GetComponent<PlayManager>();
    }

    /// <summary>
    /// Rebuilds an object from saved data. stringValue1 is written to contents, title and
    /// generalParam1 alike, and the object kind decides which of them is read. integerValue1
    /// becomes durability, integerValue2 becomes quantity and boolValue becomes the active flag.
    /// </summary>
    public void SpawnObject(SaveObjectData sod)
    {
        //해당 타일 전달하면서 오브젝트 생성하기
        ObjectProperty op = new ObjectProperty();
        op.objectId = sod.objectId;
        op.direction = sod.direction;
        op.contents = sod.stringValue1;
        op.title = sod.stringValue1;
        op.message = sod.stringValue2;
        op.generalParam1 = sod.stringValue1;
        op.delay = sod.floatValue1;

        SpawnObject(sod.mapNode, sod.objectType, op, sod.integerValue1, sod.integerValue2, sod.boolValue);
    }

    /// <summary>
    /// Durability -1 means "use the item's default". The active flag has a different effect per
    /// kind: it marks an NPC as interacted, removes a door's gate role, or triggers a shrine's
    /// interaction.
    /// </summary>
    public void SpawnObject(MapNode grid, MapObjectType objectType, ObjectProperty op, int durability = -1, int quantity = 1, bool active = false)
    {
        // A null or empty id spawns nothing.
        if(op.objectId == null || op.objectId.Equals(string.Empty))
        {
            return;
        }
        //블럭위에 둘라면 생성금지
        if(pm.mm.map.terrain[grid.x, grid.y] < (int)TileType.land)
        {
            // Reached only when the terrain code at the node is below TileType.land; otherwise
            // nothing is instantiated or registered.
            Vector3 position = pm.mm.GetPositionFromMapNode(grid);

            // The dictionary indexer throws KeyNotFoundException if no prefab is stored under this
            // id.
            GameObject go = RepositoryManager.Instance.fieldObjectDictionary[op.objectId];
            GameObject target = Instantiate(go, position, Quaternion.identity);

            Direction direction = Direction.Random;

            if (op.direction != Direction.Random)
            {
                direction = op.direction;
            }

            // Direction stays Random unless the data gives a fixed one.
            target.GetComponent<Entity>().Init(grid, direction);

            //오브젝트 타입에 따라 다르게 동작합니다.
            if (objectType == MapObjectType.item)
            {
                FieldItem item = target.GetComponent<FieldItem>();

                ItemModel im = null;

                Debug.Log(item.itemId);
                // The item type on the prefab decides which repository dictionary supplies the
                // model. Equipment and tools also get their stats looked up, a scroll leaves im
                // null, and a coin copies the model's value onto the field item.
                if (item.itemType == ItemType.weapon)
                {
                    im = RepositoryManager.Instance.weaponDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.tool)
                {
                    im = RepositoryManager.Instance.toolDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.armor)
                {
                    im = RepositoryManager.Instance.armorDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.shield)
                {
                    im = RepositoryManager.Instance.shieldDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.helmet)
                {
                    im = RepositoryManager.Instance.helmetDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.potion)
                {
                    im = RepositoryManager.Instance.potionDictionary[item.itemId];
                }
                else if (item.itemType == ItemType.scroll)
                {
                }
                else if (item.itemType == ItemType.coin)
                {
                    im = RepositoryManager.Instance.itemDictionary[item.itemId];
                    item.value = im.value;
                }

                // Durability precedence: an explicit value wins, then the model's stats
                // durability, then 0 when the model has no stats. When im is null, as for a
                // scroll, the prefab's durability is left unchanged.
                if (durability != -1)
                {
                    item.durability = durability;
                }
                else if (im != null)
                {
                    if (im.stats != null)
                    {
                        item.durability = im.stats.durability;
                    }
                    else
                    {
                        item.durability = 0;
                    }
                }

                // Quantity is set in every case, defaulting to 1.
                item.quantity = quantity;
            }
            else if (objectType == MapObjectType.craft)
            {
                FieldItem item = target.GetComponent<FieldItem>();
                // Flags the item so that UpdateCraftItemMessage later refreshes its price label.
                item.isCraftItem = true;

                ItemModel im = null;

                if (item.itemType == ItemType.weapon)
                {
                    im = RepositoryManager.Instance.weaponDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.tool)
                {
                    im = RepositoryManager.Instance.toolDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.armor)
                {
                    im = RepositoryManager.Instance.armorDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.shield)
                {
                    im = RepositoryManager.Instance.shieldDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.helmet)
                {
                    im = RepositoryManager.Instance.helmetDictionary[item.itemId];
                    im.stats = RepositoryManager.Instance.GetItemStats(im.itemId);
                }
                else if (item.itemType == ItemType.potion)
                {
                    im = RepositoryManager.Instance.potionDictionary[item.itemId];
                }

                if (durability != -1)
                {
                    item.durability = durability;
                }
                else if (im != null)
                {
                    if (im.stats != null)
                    {
                        item.durability = im.stats.durability;
                    }
                    else
                    {
                        item.durability = 0;
                    }
                }

                item.quantity = quantity;
                string balanceColor;
                string balanceText;
                // Green when the balance covers the price and red otherwise. Example: price 50
                // with balance 50 gives green, and balance 49 gives red.
                if (ScoreManager.Instance.GetCoinBalance() >= im.price)
                {
                    balanceColor = "#0f0";
                }
                else
                {
                    balanceColor = "#f00";
                }
                // Builds a rich-text label such as the price, a space and the translated coin
                // word, wrapped in color and size tags. The item shows it together with its short
                // description.
                balanceText = "<color=" + balanceColor + "><size=30>" + im.price.ToString() + " " + LanguageManager.Instance.GetTranslate("ui_coin") + "</size></color>";
                string itemInfoText = "<size=30>" + im.itemSimpleDesc + "</size>";
                item.Speak(balanceText, itemInfoText, true);
            }
            else if (objectType == MapObjectType.nonstandable)
            {
                // Every obstacle is first set up as a generic FieldThing, then further set up
                // according to the first matching component below.
                FieldThing fieldObject = target.GetComponent<FieldThing>();
                fieldObject.Init(grid, op.direction);

                if (target.GetComponent<Chest>() != null)
                {
                    Chest chest = target.GetComponent<Chest>();
                    string contents = string.Empty;

                    // Saved contents are used as they are. Without them, loot is rolled and may
                    // stay empty.
                    if (op.contents != null && !op.contents.Equals(string.Empty))
                    {
                        contents = op.contents;
                    }
                    else
                    {
                        // r falls in 0..99, so rewardRatio works as a percentage. Example: with
                        // ratio 30, rolls 0 to 29 give loot, and 90 percent of those draw from the
                        // chest's own table while the rest draw from the stage table.
                        int r = prng.Next(0, 100);

                        if (r < chest.data.rewardRatio)
                        {
                            if (prng.Next(0, 100) < 90)
                            {
                                int randValue = prng.Next(0, chest.data.maxItemRangeValue);
                                contents = chest.GetItemIdUsingRangeValue(randValue);
                            }
                            else
                            {
                                int randValue = prng.Next(0, pm.currentStageData.maxItemRangeValue);
                                contents = pm.currentStageData.GetItemIdUsingRangeValue(randValue);
                            }
                        }
                    }

                    // Chests always face Up, whatever the saved direction.
                    chest.Init(grid, Direction.Up, contents);
                }
                else if (target.GetComponent<Box>() != null)
                {
                    Box box = target.GetComponent<Box>();
                    string contents = string.Empty;

                    if (op.contents != null && !op.contents.Equals(string.Empty))
                    {
                        contents = op.contents;
                    }
                    else
                    {
                        int r = prng.Next(0, 100);

                        if (r < box.data.rewardRatio)
                        {
                            // Boxes split loot evenly, 50 percent each, between their own table
                            // and the stage table.
                            if (prng.Next(0, 100) < 50)
                            {
                                int randValue = prng.Next(0, box.data.maxItemRangeValue);
                                contents = box.GetItemIdUsingRangeValue(randValue);
                            }
                            else
                            {
                                int randValue = prng.Next(0, pm.currentStageData.maxItemRangeValue);
                                contents = pm.currentStageData.GetItemIdUsingRangeValue(randValue);
                            }
                        }
                    }

                    box.Init(grid, Direction.Up, contents);
                }
                else if (target.GetComponent<Zentabex.Tree>() != null)
                {
                    Zentabex.Tree tree = target.GetComponent<Zentabex.Tree>();
                    // Trees take their contents straight from the data with no roll. Their
                    // durability is passed through, so it is -1 when the caller gave none.
                    tree.contents = op.contents;
                    tree.Init(grid, Direction.Random, durability);
                }
                else if (target.GetComponent<Rock>() != null)
                {
                    Rock rock = target.GetComponent<Rock>();
                    rock.Init(grid, Direction.Random, durability);
                }
                else if (target.GetComponent<Sign>() != null)
                {
                    Sign sign = target.GetComponent<Sign>();
                    sign.Init(op.title, op.message);
                }
                else if (target.GetComponent<NPC>() != null)
                {
                    NPC npc = target.GetComponent<NPC>();
                    if (active)
                    {
                        npc.isInteracted = true;
                    }
                }
                else if (target.GetComponent<Door>() != null)
                {
                    Door door = target.GetComponent<Door>();
                    door.Init(grid, Direction.Up);

                    // Looks up the current stage's type to decide whether doors act as gates.
                    StageModel stageModel = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber];

                    //원정 시작시 문 닫힘
                    if (stageModel.stageType == StageType.mainBoss ||
                        stageModel.stageType == StageType.boss)
                    {
                        if (door.isGate)
                        {
                            gateList.Add(door);
                        }
                    }
                    else
                    {
                        door.isGate = false;
                    }

                    // A door restored as active is no longer a gate.
                    if (active)
                    {
                        door.isGate = false;
                    }
                }
                else if(target.GetComponent<Shrine>() != null)
                {
                    Shrine shrine = target.GetComponent<Shrine>();
                    if (active)
                    {
                        shrine.Interaction(false);
                    }
                }
            }
            else if (objectType == MapObjectType.standable)
            {
                FieldThing fieldObject = target.GetComponent<FieldThing>();
                fieldObject.Init(grid, op.direction);

                if (target.GetComponent<Trap>() != null)
                {
                    Trap trap = target.GetComponent<Trap>();
                    // Traps get their firing delay from the data, and InitRange is called after
                    // Init.
                    trap.Init(grid, op.direction, op.delay);
                    trap.InitRange();
                }
                else if(target.GetComponent<StageEvent>() != null)
                {
                    StageEvent stageEvent = target.GetComponent<StageEvent>();
                    // The event message comes from generalParam1, which is stringValue1 when
                    // loading from a save.
                    stageEvent.message = op.generalParam1;
                }
            }


            // Rows are grouped into sectors by integer division. For example, with a sector height
            // of 10, node y 23 falls in sector 2.
            int sectorIndex = grid.y / Map.sectorHeight;
            target.transform.SetParent(pm.mm.objectsSectorList[sectorIndex]);

            if (target != null)
            {
                // Registration happens only for objects that passed the terrain check.
                AddObjectToDic(grid, target);
            }
        }
    }
    
    /// <summary>
    /// Adding the same GameObject twice stores it twice, so a later removal takes out only one of
    /// the two entries.
    /// </summary>
    public void AddObjectToDic(MapNode mapNode, GameObject go)
    {
        if (!spawnedObjectDic.ContainsKey(mapNode.x))
        {
            spawnedObjectDic.Add(mapNode.x, new Dictionary<int, List<GameObject>>());
        }
        if (!spawnedObjectDic[mapNode.x].ContainsKey(mapNode.y))
        {
            spawnedObjectDic[mapNode.x].Add(mapNode.y, new List<GameObject>());
        }

        spawnedObjectDic[mapNode.x][mapNode.y].Add(go);
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by the caller alter the registry. Null
    /// means nothing was ever registered on the node; an empty list means everything on it was
    /// removed.
    /// </summary>
    public List<GameObject> GetObjectsFromDic(MapNode mapNode)
    {
        if (spawnedObjectDic.ContainsKey(mapNode.x) && spawnedObjectDic[mapNode.x].ContainsKey(mapNode.y))
        {
            return spawnedObjectDic[mapNode.x][mapNode.y];
        }

        return null;
    }

    /// <summary>
    /// Searches the node's list linearly for the first entry whose instance id matches and removes
    /// only that entry. Returns false when the node or the id is absent, and leaves an empty list
    /// in place.
    /// </summary>
    public bool RemoveObjectInDic(MapNode mapNode, int instanceId)
    {
        int index = -1;

        if (spawnedObjectDic.ContainsKey(mapNode.x) && spawnedObjectDic[mapNode.x].ContainsKey(mapNode.y))
        {
            for (int i = 0; i < spawnedObjectDic[mapNode.x][mapNode.y].Count; i++)
            {
                if (spawnedObjectDic[mapNode.x][mapNode.y][i].GetInstanceID() == instanceId)
                {
                    index = i;
                    break;
                }
            }
        }

        if (index != -1)
        {
            spawnedObjectDic[mapNode.x][mapNode.y].RemoveAt(index);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only Box components are hit, and every box receives the same fixed direction.
    /// </summary>
    public void AttackOnGrids(List<MapNode> attackRange, int damage, Direction direction, bool isKnockBack, string from)
    {
        foreach (MapNode mapNode in attackRange)
        {
            List<GameObject> goList = GetObjectsFromDic(mapNode);
            if (goList != null)
            {
                foreach (GameObject go in goList)
                {
                    if (go.GetComponent<Box>() != null)
                    {
                        Box box = go.GetComponent<Box>();
                        box.TakeDamage(damage, direction, isKnockBack, from);
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each box, the knockback direction is computed from the box's position relative to
    /// origin. Trees and rocks are hit only when includeTreeAndRock is set, and an object carrying
    /// both components is hit only as a tree.
    /// </summary>
    public void AttackOnGrids(List<MapNode> attackRange, int damage, MapNode origin, bool isKnockBack, string from, bool includeTreeAndRock)
    {
        foreach (MapNode mapNode in attackRange)
        {
            List<GameObject> goList = GetObjectsFromDic(mapNode);
            if (goList != null)
            {
                foreach (GameObject go in goList)
                {
                    if (go.GetComponent<Box>() != null)
                    {
                        Box box = go.GetComponent<Box>();
                        box.TakeDamage(damage, GetDamageDirectionFromOrigin(box.mapNode, origin), isKnockBack, from);
                    }

                    if (includeTreeAndRock)
                    {
                        if (go.GetComponent<Zentabex.Tree>() != null)
                        {
                            Zentabex.Tree tree = go.GetComponent<Zentabex.Tree>();
                            tree.TakeDamage(damage, GetDamageDirectionFromOrigin(tree.mapNode, origin), isKnockBack, from);
                        }
                        else if (go.GetComponent<Rock>() != null)
                        {
                            Rock rock = go.GetComponent<Rock>();
                            rock.TakeDamage(damage, GetDamageDirectionFromOrigin(rock.mapNode, origin), isKnockBack, from);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the dominant axis of the offset from origin to target. A tie or a vertical offset
    /// gives Up or Down. Example: target (2,5) and origin (5,4) give dx 3 and dy 1, so the result
    /// is Left. Target (4,5) and origin (5,4) tie at 1, and since y is larger the result is Down.
    /// The same node gives Up.
    /// </summary>
    Direction GetDamageDirectionFromOrigin(MapNode target, MapNode origin)
    {

        if (target.x < origin.x)
        {
            int x = Mathf.Abs(target.x - origin.x);
            int y = Mathf.Abs(target.y - origin.y);

            if(x > y)
            {
                return Direction.Left;
            }
            else
            {
                if (target.y > origin.y)
                {
                    return Direction.Down;
                }
                else
                {
                    return Direction.Up;
                }
            }
        }
        else
        {
            // When target.x equals origin.x, dx is 0 and can never exceed dy, so only Up or Down
            // is returned.
            int x = Mathf.Abs(target.x - origin.x);
            int y = Mathf.Abs(target.y - origin.y);


            if (x > y)
            {
                return Direction.Right;
            }
            else
            {
                if (target.y > origin.y)
                {
                    return Direction.Down;
                }
                else
                {
                    return Direction.Up;
                }
            }
        }
    }

    //클리어 한 스테이지에 대문 열기
    public void OpenGate()
    {
        // Opens every recorded gate. The list is not cleared, so each later call opens the same
        // doors again.
        for (int i = 0; i < gateList.Count; i++)
        {
            gateList[i].OpenDoor();
        }
    }

    /// <summary>
    /// Recolors the price labels of craft items after the coin balance changes, using the same
    /// green and red rule that SpawnObject uses.
    /// </summary>
    public void UpdateCraftItemMessage()
    {
        // FindObjectsOfTypeAll also returns inactive instances, so craft items that are currently
        // hidden are relabelled as well.
        var fieldItems = Resources.FindObjectsOfTypeAll(typeof(FieldItem)) as FieldItem[];
        for(int i = 0; i < fieldItems.Length; i++)
        {
            if (fieldItems[i].isCraftItem)
            {
                // Looks the model up in the general item dictionary instead of the per-type
                // dictionaries used at spawn.
                ItemModel im = RepositoryManager.Instance.itemDictionary[fieldItems[i].itemId];
                im.stats = RepositoryManager.Instance.GetItemStats(fieldItems[i].itemId);
                string balanceColor;
                string balanceText;
                if (ScoreManager.Instance.GetCoinBalance() >= im.price)
                {
                    balanceColor = "#0f0";
                }
                else
                {
                    balanceColor = "#f00";
                }
                balanceText = "<color=" + balanceColor + "><size=30>" + im.price.ToString() + " " + LanguageManager.Instance.GetTranslate("ui_coin") + "</size></color>";
                string itemInfoText = "<size=30>" + im.itemSimpleDesc + "</size>";
                fieldItems[i].Speak(balanceText, itemInfoText, true);
            }
        }
    }
}
