/*
 * Loads the game's static catalog (colors, stages, characters, themes, items of each kind, enemies
 * and field things) from doonadb.db, and the player's progress (item levels, found flags, stage
 * and enemy history) from playerdb.db, both under Application.persistentDataPath. The results go
 * into lists and lookup dictionaries on one persistent MonoBehaviour singleton. Init runs the
 * loaders in a fixed order, because later loaders read what earlier ones built, and getters are
 * meant to be used after that. Loaders also pair records with prefabs or text assets from
 * Resources and precompute cumulative weight ranges for random picks. The Set methods write
 * progress back to playerdb.db, and GetStageDataSet stacks Tiled JSON map chunks into one Map
 * using GameManager's shared random generator.
 */
namespace Zentabex
{
    using SYNONEX;
    using Mono.Data.SqliteClient;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Every public collection is filled by the private Init methods and read directly by callers.
    /// Several loaders clear a list and then assign a new one, so a reference a caller took earlier
    /// ends up pointing at an emptied, detached list.
    /// </summary>
    public class RepositoryManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for Instance, set either by the first Awake or by the lazy lookup in the
        /// Instance getter, whichever happens first.
        /// </summary>
        private static RepositoryManager _instance;
        public List<Color> colorList = new List<Color>();
        public Dictionary<string, Color> colorDictionary = new Dictionary<string, Color>();
        /// <summary>
        /// Stages are kept in query order, and InitStageList relies on that order when it assigns
        /// mapStartIndex act by act.
        /// </summary>
        public List<StageModel> stageList = new List<StageModel>();
        public Dictionary<int, StageModel> stageDictionary = new Dictionary<int, StageModel>();
        /// <summary>
        /// Maps act number (1 to 4) to every map chunk loaded from that act's map folder. Normal
        /// stages choose their chunks from this list through a seeded shuffle in GetStageDataSet.
        /// </summary>
        public Dictionary<int, List<TextAsset>> jsonMapData = new Dictionary<int, List<TextAsset>>();
        /// <summary>
        /// Maps act number to the chunk stacked above and below every generated stage. The map
        /// arrays in GetStageDataSet reserve two extra sector heights of rows for these two chunks.
        /// </summary>
        public Dictionary<int, TextAsset> paddingTopMapData = new Dictionary<int, TextAsset>();
        public Dictionary<int, TextAsset> paddingBottomMapData = new Dictionary<int, TextAsset>();
        /// <summary>
        /// InitStageList replaces this with the act 1 tutorial asset. That value is null if the
        /// resource cannot be loaded as a TextAsset.
        /// </summary>
        public TextAsset tutorialMapData = new TextAsset();
        public Dictionary<int, TextAsset> townMapData = new Dictionary<int, TextAsset>();
        public Dictionary<int, TextAsset> bossMapData = new Dictionary<int, TextAsset>();
        public List<CharacterModel> characterList = new List<CharacterModel>();
        public Dictionary<string, CharacterModel> characterDictionary = new Dictionary<string, CharacterModel>();
        public Dictionary<string, GameObject> fieldCharacterDictionary = new Dictionary<string, GameObject>();
        public List<ItemModel> itemList = new List<ItemModel>();
        public Dictionary<string, ItemModel> itemDictionary = new Dictionary<string, ItemModel>();
        public List<ThingModel> thingList = new List<ThingModel>();
        public Dictionary<string, ThingModel> thingDictionary = new Dictionary<string, ThingModel>();
        /// <summary>
        /// Field items and field things share this dictionary, keyed by their IDs, so an item ID
        /// equal to a thing ID makes InitFieldObjectDictionary throw on Add.
        /// </summary>
        public Dictionary<string, GameObject> fieldObjectDictionary = new Dictionary<string, GameObject>();
        public List<WeaponModel> weaponList = new List<WeaponModel>();
        public Dictionary<string, WeaponModel> weaponDictionary = new Dictionary<string, WeaponModel>();
        public Dictionary<string, GameObject> equipWeaponDictionary = new Dictionary<string, GameObject>();
        public List<ToolModel> toolList = new List<ToolModel>();
        public Dictionary<string, ToolModel> toolDictionary = new Dictionary<string, ToolModel>();
        public Dictionary<string, GameObject> equipToolDictionary = new Dictionary<string, GameObject>();
        public List<ArmorModel> armorList = new List<ArmorModel>();
        public Dictionary<string, ArmorModel> armorDictionary = new Dictionary<string, ArmorModel>();
        public Dictionary<string, GameObject> equipArmorDictionary = new Dictionary<string, GameObject>();
        public List<ShieldModel> shieldList = new List<ShieldModel>();
        public Dictionary<string, ShieldModel> shieldDictionary = new Dictionary<string, ShieldModel>();
        public Dictionary<string, GameObject> equipShieldDictionary = new Dictionary<string, GameObject>();
        public List<HelmetModel> helmetList = new List<HelmetModel>();
        public Dictionary<string, HelmetModel> helmetDictionary = new Dictionary<string, HelmetModel>();
        public Dictionary<string, GameObject> equipHelmetDictionary = new Dictionary<string, GameObject>();
        public List<PotionModel> potionList = new List<PotionModel>();
        public Dictionary<string, PotionModel> potionDictionary = new Dictionary<string, PotionModel>();
        public List<BombModel> bombList = new List<BombModel>();
        public Dictionary<string, BombModel> bombDictionary = new Dictionary<string, BombModel>();
        public List<MaterialModel> materialList = new List<MaterialModel>();
        public Dictionary<string, MaterialModel> materialDictionary = new Dictionary<string, MaterialModel>();
        public List<EnemyModel> enemyList = new List<EnemyModel>();
        public Dictionary<string, EnemyModel> enemyDictionary = new Dictionary<string, EnemyModel>();
        public Dictionary<string, GameObject> enemyPrefabDictionary = new Dictionary<string, GameObject>();
        public List<ThemeInfo> themeList = new List<ThemeInfo>();
        public Dictionary<StageTheme, ThemeInfo> themeDictionary = new Dictionary<StageTheme, ThemeInfo>();
        /// <summary>
        /// Maps theme name to tile ID to block prefab. For a repeated tile ID within one theme, the
        /// first prefab is kept.
        /// </summary>
        public Dictionary<string, Dictionary<int, GameObject>> themeBlockDictionary = new Dictionary<string, Dictionary<int, GameObject>>();
        /// <summary>
        /// Maps item type to difficulty to the IDs of items allowed at that difficulty. Only the
        /// seven types registered in InitItemValueDictionary have entries; materials have none.
        /// </summary>
        public Dictionary<ItemType, Dictionary<int, List<string>>> itemValueDictionary = new Dictionary<ItemType, Dictionary<int, List<string>>>();
        /// <summary>
        /// Player item levels and found flags always receive the same keys, both loaded from the
        /// upgrade table. Their setters only change keys that are already present.
        /// </summary>
        public Dictionary<string, int> playerItemLevelDictionary = new Dictionary<string, int>();
        public Dictionary<string, bool> playerItemFoundDictionary = new Dictionary<string, bool>();
        public Dictionary<string, Dictionary<int, ItemStats>> itemStatsDictionary = new Dictionary<string, Dictionary<int, ItemStats>>();
        /// <summary>
        /// Maps stage number to the stored complete value. The enemy history below it maps enemy ID
        /// to the stored killed count.
        /// </summary>
        public Dictionary<int, int> stageHistoryDictionary = new Dictionary<int, int>();
        public Dictionary<string, int> enemyHistoryDictionary = new Dictionary<string, int>();

        /// <summary>
        /// Keeps one RepositoryManager alive across scene loads. The first one to wake is marked
        /// DontDestroyOnLoad and becomes the instance. Any later copy destroys its whole
        /// GameObject, which also removes any other components on that object.
        /// </summary>
        private void Awake()
        {
            if (_instance == null)
            {
                DontDestroyOnLoad(base.gameObject);
                _instance = this;
            }
            else if (_instance != this)
            {
                Destroy(base.gameObject);
            }
        }

        /// <summary>
        /// An unknown ID falls back to Color.white after logging instead of throwing. A misspelled
        /// theme or light color in the database therefore shows up as white rather than stopping
        /// InitThemeList.
        /// </summary>
        public Color GetColor(string colorId)
        {
            if (this.colorDictionary.ContainsKey(colorId))
            {
                return this.colorDictionary[colorId];
            }
            Debug.Log("colorId(" + colorId + ") is not exist. so return white color");
            return Color.white;
        }

        /// <summary>
        /// Looks up stats at the player's current level. An item missing from the upgrade table
        /// gives level -1, which is then used as the level key, so the result is null unless
        /// item_stats has a row at level -1.
        /// </summary>
        public ItemStats GetItemStats(string itemId)
        {
            return this.GetItemStats(itemId, this.GetPlayerItemLevel(itemId));
        }

        /// <summary>
        /// Two-level lookup: item ID first, then level. Either miss logs which key was absent and
        /// returns null, so callers need a null check before reading any stat.
        /// </summary>
        public ItemStats GetItemStats(string itemId, int itemLevel)
        {
            if (this.itemStatsDictionary.ContainsKey(itemId))
            {
                if (this.itemStatsDictionary[itemId].ContainsKey(itemLevel))
                {
                    return this.itemStatsDictionary[itemId][itemLevel];
                }
                Debug.Log("itemStatsDictionary[" + itemId + "] do not have key : " + itemLevel);
                return null;
            }
            Debug.Log("itemStatsDictionary do not have key : " + itemId);
            return null;
        }

        /// <summary>
        /// Returns the stage model built by InitStageList, including its weight ranges and
        /// mapStartIndex. An unknown stage number is logged and gives null.
        /// </summary>
        public StageModel GetStageData(int stageNumber)
        {
            if (this.stageDictionary != null)
            {
                if (this.stageDictionary.ContainsKey(stageNumber))
                {
                    return this.stageDictionary[stageNumber];
                }
                Debug.Log("There is no [" + stageNumber + "] in stage dictionary");
                return null;
            }
            Debug.Log("stage dictionary is not initialized");
            return null;
        }

        /// <summary>
        /// Reads every item row whose itemType is armor and attaches its crafting materials from
        /// item_material. That second query runs on the same connection while the outer query is
        /// still stepping. After reading, it indexes each armor by itemId and loads the equip
        /// prefab from prefab/equipitem/&lt;itemId&gt;. Enum.Parse throws on itemType or
        /// itemQuality text that names no enum member, and Dictionary.Add throws on a repeated
        /// itemId.
        /// </summary>
        private void InitArmorList()
        {
            this.armorList.Clear();
            this.armorDictionary.Clear();
            this.equipArmorDictionary.Clear();
            this.armorList = new List<ArmorModel>();
            // Each loader opens its own connection to the catalog file and closes it before
            // indexing. Nothing here creates tables, so the queried tables have to be present in
            // the file.
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("armor");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                // Columns are read by name, but the values must be passed in ArmorModel's
                // constructor order. Unlike the other item kinds, this constructor also takes
                // durability.
                ArmorModel item = new ArmorModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("durability"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                // Each per-item statement is released before the outer query steps to the next
                // armor row.
                materialQuery.Release();
                item.material = materialList;
                this.armorList.Add(item);
            }
            query.Release();
            db.Close();
            // Indexing runs after the connection is closed. When no prefab exists at the path, the
            // as cast yields null and that null is stored as the equip prefab.
            for (int i = 0; i < this.armorList.Count; i++)
            {
                this.armorDictionary.Add(this.armorList[i].itemId, this.armorList[i]);
                this.equipArmorDictionary.Add(this.armorList[i].itemId, Resources.Load("prefab/equipitem/" + this.armorList[i].itemId) as GameObject);
            }
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType bomb. Bombs get no equip prefab, and
        /// BombModel takes no durability argument.
        /// </summary>
        private void InitBombList()
        {
            this.bombList.Clear();
            this.bombDictionary.Clear();
            this.bombList = new List<BombModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("bomb");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                BombModel item = new BombModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.bombList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.bombList.Count; i++)
            {
                this.bombDictionary.Add(this.bombList[i].itemId, this.bombList[i]);
            }
        }

        /// <summary>
        /// Loads every character (hp, attack, starting weapon and tool IDs) and pairs each one with
        /// the field prefab at prefab/character/&lt;characterId&gt;. This list is cleared and
        /// refilled, not replaced.
        /// </summary>
        private void InitCharacterList()
        {
            this.characterList.Clear();
            this.characterDictionary.Clear();
            this.fieldCharacterDictionary.Clear();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from character");
            while (query.Step())
            {
                this.characterList.Add(new CharacterModel(query.GetString("characterId"), query.GetString("characterName"), query.GetString("characterDesc"), query.GetInteger("hp"), query.GetInteger("attack"), query.GetString("startWeaponId"), query.GetString("startToolId")));
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.characterList.Count; i++)
            {
                this.characterDictionary.Add(this.characterList[i].characterId, this.characterList[i]);
                this.fieldCharacterDictionary.Add(this.characterList[i].characterId, Resources.Load("prefab/character/" + this.characterList[i].characterId) as GameObject);
            }
        }

        /// <summary>
        /// Stores each color both in read order and by colorId. Channels are stored as integers and
        /// divided by 255f, so red 255, green 128, blue 0, alpha 255 becomes (1, about 0.502, 0,
        /// 1).
        /// </summary>
        private void InitColorList()
        {
            this.colorList.Clear();
            this.colorDictionary.Clear();
            this.colorList = new List<Color>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from color");
            while (query.Step())
            {
                Color item = new Color(query.GetInteger("red") / 255f, query.GetInteger("green") / 255f, query.GetInteger("blue") / 255f, query.GetInteger("alpha") / 255f);
                this.colorList.Add(item);
                // Add throws on a repeated colorId, which would abort Init before any theme is
                // built.
                this.colorDictionary.Add(query.GetString("colorId"), item);
            }
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Reads kill counts from the player file. The dictionary is not cleared first, so running
        /// this a second time throws on the first enemyId it already holds.
        /// </summary>
        private void InitEnemyHistoryDictionary()
        {
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from enemyHistory");
            while (query.Step())
            {
                this.enemyHistoryDictionary.Add(query.GetString("enemyId"), query.GetInteger("killed"));
            }
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Loads enemy stats and parses four behaviour enums from text. Integer columns become
        /// flags, with only the value 1 counting as true. Each enemy's drop table is read from
        /// enemy_reward with a nested query on the open connection.
        /// </summary>
        private void InitEnemyList()
        {
            this.enemyList.Clear();
            this.enemyDictionary.Clear();
            this.enemyPrefabDictionary.Clear();
            this.enemyList = new List<EnemyModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from enemy");
            while (query.Step())
            {
                string enemyId = query.GetString("enemyId");
                EnemyModel item = new EnemyModel(query.GetInteger("order"), query.GetString("enemyId"), query.GetString("enemyName"), query.GetInteger("attack"), query.GetInteger("defense"), query.GetInteger("hp"), query.GetInteger("exp"), query.GetInteger("sight"), query.GetInteger("rewardRatio"), (EnemyAttackType) Enum.Parse(typeof(EnemyAttackType), query.GetString("attackType")), (EnemyMovementType) Enum.Parse(typeof(EnemyMovementType), query.GetString("movementType")), (EnemyRotationType) Enum.Parse(typeof(EnemyRotationType), query.GetString("rotationType")), (EnemyWeaponType) Enum.Parse(typeof(EnemyWeaponType), query.GetString("weaponType")), query.GetInteger("isFloating") == 1, query.GetInteger("isKnockBackable") == 1, query.GetInteger("isKnockBackAttack") == 1, query.GetInteger("hasDirection") == 1, query.GetInteger("hasShield") == 1);
                List<StageItemSet> itemList = new List<StageItemSet>();
                SQLiteQuery rewardQuery = new SQLiteQuery(db, "select * from enemy_reward where enemyId=?");
                rewardQuery.Bind(enemyId);
                while (rewardQuery.Step())
                {
                    itemList.Add(new StageItemSet(rewardQuery.GetString("itemId"), rewardQuery.GetInteger("frequency")));
                }
                rewardQuery.Release();
                item.item = itemList;
                this.enemyList.Add(item);
            }
            query.Release();
            db.Close();
            // Turns drop frequencies into back-to-back ranges on one number line. For example,
            // frequencies 3, 5 and 2 give ranges 0 to 3, 3 to 8 and 8 to 10, with
            // maxItemRangeValue 10. An enemy with no reward rows gets an empty list and a maximum
            // of 0.
            for (int i = 0; i < this.enemyList.Count; i++)
            {
                this.enemyList[i].itemRangeList = new List<ItemRange>();
                int rangeStart = 0;
                for (int j = 0; j < this.enemyList[i].item.Count; j++)
                {
                    ItemRange range = new ItemRange(this.enemyList[i].item[j].itemId, rangeStart, rangeStart + this.enemyList[i].item[j].frequency);
                    this.enemyList[i].itemRangeList.Add(range);
                    rangeStart += this.enemyList[i].item[j].frequency;
                }
                this.enemyList[i].maxItemRangeValue = rangeStart;
                this.enemyDictionary.Add(this.enemyList[i].enemyId, this.enemyList[i]);
                // The model and starting health are written onto the loaded prefab asset itself,
                // so every Enemy instantiated from it later carries these values. A missing prefab
                // at prefab/enemy/<enemyId>, or one without an Enemy component, makes this line
                // throw.
                GameObject prefab = Resources.Load("prefab/enemy/" + this.enemyList[i].enemyId) as GameObject;
                prefab.GetComponent<Enemy>().data = this.enemyList[i];
                prefab.GetComponent<Enemy>().startingHealth = this.enemyList[i].hp;
                this.enemyPrefabDictionary.Add(this.enemyList[i].enemyId, prefab);
            }
        }

        /// <summary>
        /// Must run after InitItemList and InitThingList, because it walks both of their lists.
        /// Every item of any type gets its field prefab from prefab/fielditem/. Every thing gets
        /// its prefab from prefab/fieldthing/, and its ThingModel is written onto that prefab's
        /// FieldThing component, which must exist.
        /// </summary>
        private void InitFieldObjectDictionary()
        {
            this.fieldObjectDictionary.Clear();
            for (int i = 0; i < this.itemList.Count; i++)
            {
                GameObject prefab = Resources.Load("prefab/fielditem/" + this.itemList[i].itemId) as GameObject;
                this.fieldObjectDictionary.Add(this.itemList[i].itemId, prefab);
            }
            for (int j = 0; j < this.thingList.Count; j++)
            {
                GameObject thingPrefab = Resources.Load("prefab/fieldthing/" + this.thingList[j].thingId) as GameObject;
                thingPrefab.GetComponent<FieldThing>().data = this.thingList[j];
                this.fieldObjectDictionary.Add(this.thingList[j].thingId, thingPrefab);
            }
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType helmet, registering equip prefabs in
        /// equipHelmetDictionary.
        /// </summary>
        private void InitHelmetList()
        {
            this.helmetList.Clear();
            this.helmetDictionary.Clear();
            this.equipHelmetDictionary.Clear();
            this.helmetList = new List<HelmetModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("helmet");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                HelmetModel item = new HelmetModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.helmetList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.helmetList.Count; i++)
            {
                this.helmetDictionary.Add(this.helmetList[i].itemId, this.helmetList[i]);
                this.equipHelmetDictionary.Add(this.helmetList[i].itemId, Resources.Load("prefab/equipitem/" + this.helmetList[i].itemId) as GameObject);
            }
        }

        /// <summary>
        /// Loads every item row whatever its itemType, so itemDictionary is the single lookup
        /// across all item kinds. SetPlayerItemLevel and InitFieldObjectDictionary depend on it.
        /// The typed loaders build their own, separate model objects for the rows of their type.
        /// </summary>
        private void InitItemList()
        {
            this.itemList.Clear();
            this.itemDictionary.Clear();
            this.itemList = new List<ItemModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                ItemModel item = new ItemModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.itemList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.itemList.Count; i++)
            {
                this.itemDictionary.Add(this.itemList[i].itemId, this.itemList[i]);
            }
        }

        /// <summary>
        /// Builds itemId to level to stats from item_stats, with rows in any order. The inner
        /// dictionary is created on an item's first row. A second row with the same itemId and
        /// level replaces the earlier one instead of throwing.
        /// </summary>
        private void InitItemStatsDictionary()
        {
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item_stats");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                int level = query.GetInteger("level");
                ItemStats stat = new ItemStats(query.GetInteger("attack"), (AttackSpeed) Enum.Parse(typeof(AttackSpeed), query.GetString("attackSpeed")), query.GetInteger("efficiency"), query.GetInteger("defense"), query.GetInteger("capacity"), query.GetInteger("durability"), query.GetInteger("hp"), query.GetInteger("upgradeCost"));
                if (!this.itemStatsDictionary.ContainsKey(itemId))
                {
                    this.itemStatsDictionary.Add(itemId, new Dictionary<int, ItemStats>());
                }
                if (!this.itemStatsDictionary[itemId].ContainsKey(level))
                {
                    this.itemStatsDictionary[itemId].Add(level, stat);
                }
                else
                {
                    this.itemStatsDictionary[itemId][level] = stat;
                }
            }
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Must run after all the typed loaders. For each of seven item types it lists, per
        /// difficulty, the IDs of items that may appear there. An item with minDifficulty 2 and
        /// maxDifficulty 4 is added under 2, 3 and 4, and one with minDifficulty -1 is left out.
        /// The type keys are added with Add, so a second run throws.
        /// </summary>
        private void InitItemValueDictionary()
        {
            this.itemValueDictionary.Add(ItemType.weapon, new Dictionary<int, List<string>>());
            this.itemValueDictionary.Add(ItemType.tool, new Dictionary<int, List<string>>());
            this.itemValueDictionary.Add(ItemType.armor, new Dictionary<int, List<string>>());
            this.itemValueDictionary.Add(ItemType.shield, new Dictionary<int, List<string>>());
            this.itemValueDictionary.Add(ItemType.helmet, new Dictionary<int, List<string>>());
            this.itemValueDictionary.Add(ItemType.potion, new Dictionary<int, List<string>>());
            this.itemValueDictionary.Add(ItemType.bomb, new Dictionary<int, List<string>>());
            for (int i = 0; i < this.weaponList.Count; i++)
            {
                if (this.weaponList[i].minDifficulty != -1)
                {
                    // The range is inclusive at both ends. If maxDifficulty is below minDifficulty
                    // the loop body never runs and the item lands under no difficulty.
                    for (int j = this.weaponList[i].minDifficulty; j <= this.weaponList[i].maxDifficulty; j++)
                    {
                        if (!this.itemValueDictionary[ItemType.weapon].ContainsKey(j))
                        {
                            this.itemValueDictionary[ItemType.weapon].Add(j, new List<string>());
                        }
                        this.itemValueDictionary[ItemType.weapon][j].Add(this.weaponList[i].itemId);
                    }
                }
            }
            for (int i = 0; i < this.toolList.Count; i++)
            {
                if (this.toolList[i].minDifficulty != -1)
                {
                    for (int j = this.toolList[i].minDifficulty; j <= this.toolList[i].maxDifficulty; j++)
                    {
                        if (!this.itemValueDictionary[ItemType.tool].ContainsKey(j))
                        {
                            this.itemValueDictionary[ItemType.tool].Add(j, new List<string>());
                        }
                        this.itemValueDictionary[ItemType.tool][j].Add(this.toolList[i].itemId);
                    }
                }
            }
            for (int i = 0; i < this.armorList.Count; i++)
            {
                if (this.armorList[i].minDifficulty != -1)
                {
                    for (int j = this.armorList[i].minDifficulty; j <= this.armorList[i].maxDifficulty; j++)
                    {
                        if (!this.itemValueDictionary[ItemType.armor].ContainsKey(j))
                        {
                            this.itemValueDictionary[ItemType.armor].Add(j, new List<string>());
                        }
                        this.itemValueDictionary[ItemType.armor][j].Add(this.armorList[i].itemId);
                    }
                }
            }
            for (int i = 0; i < this.shieldList.Count; i++)
            {
                if (this.shieldList[i].minDifficulty != -1)
                {
                    for (int j = this.shieldList[i].minDifficulty; j <= this.shieldList[i].maxDifficulty; j++)
                    {
                        // Shields also need a non-negative order. The check sits inside the
                        // difficulty loop, so an excluded shield creates no difficulty keys
                        // either.
                        if (this.shieldList[i].order >= 0)
                        {
                            if (!this.itemValueDictionary[ItemType.shield].ContainsKey(j))
                            {
                                this.itemValueDictionary[ItemType.shield].Add(j, new List<string>());
                            }
                            this.itemValueDictionary[ItemType.shield][j].Add(this.shieldList[i].itemId);
                        }
                    }
                }
            }
            for (int i = 0; i < this.helmetList.Count; i++)
            {
                if (this.helmetList[i].minDifficulty != -1)
                {
                    for (int j = this.helmetList[i].minDifficulty; j <= this.helmetList[i].maxDifficulty; j++)
                    {
                        if (!this.itemValueDictionary[ItemType.helmet].ContainsKey(j))
                        {
                            this.itemValueDictionary[ItemType.helmet].Add(j, new List<string>());
                        }
                        this.itemValueDictionary[ItemType.helmet][j].Add(this.helmetList[i].itemId);
                    }
                }
            }
            for (int i = 0; i < this.potionList.Count; i++)
            {
                if (this.potionList[i].minDifficulty != -1)
                {
                    for (int j = this.potionList[i].minDifficulty; j <= this.potionList[i].maxDifficulty; j++)
                    {
                        if (!this.itemValueDictionary[ItemType.potion].ContainsKey(j))
                        {
                            this.itemValueDictionary[ItemType.potion].Add(j, new List<string>());
                        }
                        this.itemValueDictionary[ItemType.potion][j].Add(this.potionList[i].itemId);
                    }
                }
            }
            for (int i = 0; i < this.bombList.Count; i++)
            {
                if (this.bombList[i].minDifficulty != -1)
                {
                    for (int j = this.bombList[i].minDifficulty; j <= this.bombList[i].maxDifficulty; j++)
                    {
                        if (!this.itemValueDictionary[ItemType.bomb].ContainsKey(j))
                        {
                            this.itemValueDictionary[ItemType.bomb].Add(j, new List<string>());
                        }
                        this.itemValueDictionary[ItemType.bomb][j].Add(this.bombList[i].itemId);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters here. Colors come before themes because InitThemeList calls GetColor.
        /// Items and things come before InitFieldObjectDictionary. Every typed list comes before
        /// InitItemValueDictionary. Item values and both histories use Add on collections they
        /// never clear, so a second Init throws, while item stats and player levels are simply
        /// overwritten.
        /// </summary>
        public void Init()
        {
            Debug.Log("Repo Manager Init");
            this.InitColorList();
            this.InitStageList();
            this.InitCharacterList();
            this.InitThemeList();
            this.InitItemList();
            this.InitThingList();
            this.InitFieldObjectDictionary();
            this.InitWeaponList();
            this.InitToolList();
            this.InitArmorList();
            this.InitShieldList();
            this.InitHelmetList();
            this.InitPotionList();
            this.InitBombList();
            this.InitMaterialList();
            this.InitEnemyList();
            this.InitItemValueDictionary();
            this.InitPlayerItemLevelDictionary();
            this.InitItemStatsDictionary();
            this.InitStageHistoryDictionary();
            this.InitEnemyHistoryDictionary();
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType material and adds a parsed
        /// MaterialType. Materials can themselves list ingredients in item_material.
        /// </summary>
        private void InitMaterialList()
        {
            this.materialList.Clear();
            this.materialDictionary.Clear();
            this.materialList = new List<MaterialModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("material");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                MaterialModel item = new MaterialModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"), (MaterialType) Enum.Parse(typeof(MaterialType), query.GetString("materialType")));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.materialList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.materialList.Count; i++)
            {
                this.materialDictionary.Add(this.materialList[i].itemId, this.materialList[i]);
            }
        }

        /// <summary>
        /// Reads the upgrade table of playerdb.db, where found is stored as an integer and only 1
        /// means true. Both dictionaries get the same key on every row, and a repeated itemId
        /// overwrites the earlier level and flag.
        /// </summary>
        private void InitPlayerItemLevelDictionary()
        {
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from upgrade");
            while (query.Step())
            {
                string key = query.GetString("itemId");
                int level = query.GetInteger("level");
                bool found = query.GetInteger("found") == 1;
                if (!this.playerItemLevelDictionary.ContainsKey(key))
                {
                    this.playerItemLevelDictionary.Add(key, level);
                    this.playerItemFoundDictionary.Add(key, found);
                }
                else
                {
                    this.playerItemLevelDictionary[key] = level;
                    this.playerItemFoundDictionary[key] = found;
                }
            }
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Returns -1 after logging when the upgrade table had no row for this item.
        /// </summary>
        public int GetPlayerItemLevel(string itemId)
        {
            if (this.playerItemLevelDictionary.ContainsKey(itemId))
            {
                return this.playerItemLevelDictionary[itemId];
            }
            Debug.Log(itemId + " is not in dictionary");
            return -1;
        }

        /// <summary>
        /// Only changes items that already have an upgrade row; nothing here inserts rows. The new
        /// level is checked against maxLevel in itemDictionary, so the itemId must also exist in
        /// the catalog item table or that lookup throws. The in-memory level is updated before the
        /// file is written.
        /// </summary>
        public void SetPlayerItemLevel(string itemId, int level)
        {
            if (!this.playerItemLevelDictionary.ContainsKey(itemId))
            {
                Debug.Log(itemId + " is not in dictionary");
                return;
            }
            // A level above maxLevel is logged and ignored, and both memory and file stay
            // unchanged.
            if (level > Instance.itemDictionary[itemId].maxLevel)
            {
                Debug.Log("최대 레벨보다 높게 업그레이드 하려한다. 코드를 수정해야 한다.");
                return;
            }
            this.playerItemLevelDictionary[itemId] = level;
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            // Parameters bind in the order of the question marks: level first, then itemId.
            SQLiteQuery query = new SQLiteQuery(db, "update upgrade set level=? where itemId=?");
            query.Bind(level);
            query.Bind(itemId);
            query.Step();
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Returns false for an unknown item, which reads the same as a known item that has not
        /// been found yet.
        /// </summary>
        public bool GetPlayerItemFound(string itemId)
        {
            if (this.playerItemFoundDictionary.ContainsKey(itemId))
            {
                return this.playerItemFoundDictionary[itemId];
            }
            Debug.Log(itemId + " is not in dictionary");
            return false;
        }

        /// <summary>
        /// Unknown items are logged and skipped. The flag is written as 1 or 0, matching how
        /// InitPlayerItemLevelDictionary reads it back.
        /// </summary>
        public void SetPlayerItemFound(string itemId, bool value)
        {
            if (!this.playerItemFoundDictionary.ContainsKey(itemId))
            {
                Debug.Log(itemId + " is not in dictionary");
                return;
            }
            this.playerItemFoundDictionary[itemId] = value;
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "update upgrade set found=? where itemId=?");
            query.Bind(value ? 1 : 0);
            query.Bind(itemId);
            query.Step();
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType potion and adds a parsed PotionType.
        /// No prefab is loaded for potions here.
        /// </summary>
        private void InitPotionList()
        {
            this.potionList.Clear();
            this.potionDictionary.Clear();
            this.potionList = new List<PotionModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("potion");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                PotionModel item = new PotionModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"), (PotionType) Enum.Parse(typeof(PotionType), query.GetString("potionType")));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.potionList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.potionList.Count; i++)
            {
                this.potionDictionary.Add(this.potionList[i].itemId, this.potionList[i]);
            }
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType shield. Equip prefabs are registered
        /// in equipShieldDictionary, and InitItemValueDictionary applies the extra order check to
        /// shields.
        /// </summary>
        private void InitShieldList()
        {
            this.shieldList.Clear();
            this.shieldDictionary.Clear();
            this.equipShieldDictionary.Clear();
            this.shieldList = new List<ShieldModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("shield");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                ShieldModel item = new ShieldModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.shieldList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.shieldList.Count; i++)
            {
                this.shieldDictionary.Add(this.shieldList[i].itemId, this.shieldList[i]);
                this.equipShieldDictionary.Add(this.shieldList[i].itemId, Resources.Load("prefab/equipitem/" + this.shieldList[i].itemId) as GameObject);
            }
        }

        /// <summary>
        /// Maps stageNumber to the complete column of stageHistory. Like the enemy history it is
        /// not cleared, so a repeated run throws on Add.
        /// </summary>
        private void InitStageHistoryDictionary()
        {
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from stageHistory");
            while (query.Step())
            {
                this.stageHistoryDictionary.Add(query.GetInteger("stageNumber"), query.GetInteger("complete"));
            }
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Loads each stage and, with three nested queries, its item, rock and enemy frequency
        /// lists. It then computes where each stage's chunks start in its act's shuffled chunk list
        /// and builds cumulative weight ranges. Finally it loads the map text assets for acts 1 to
        /// 4 and the tutorial.
        /// </summary>
        private void InitStageList()
        {
            this.stageList.Clear();
            this.stageDictionary.Clear();
            this.stageList = new List<StageModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from stage");
            while (query.Step())
            {
                int stageNumber = query.GetInteger("stageNumber");
                StageModel item = new StageModel(query.GetInteger("actNumber"), query.GetInteger("stageNumber"), query.GetInteger("nextStageNumber"), query.GetString("name"), query.GetString("description"), query.GetInteger("difficulty"), query.GetInteger("enemyCount"), query.GetString("theme"), query.GetInteger("mapWidth"), query.GetInteger("mapHeight"), query.GetString("stageType"), query.GetString("boss"));
                SQLiteQuery itemQuery = new SQLiteQuery(db, "select * from stage_item where stageNumber=?");
                itemQuery.Bind(stageNumber);
                List<StageItemSet> itemList = new List<StageItemSet>();
                while (itemQuery.Step())
                {
                    itemList.Add(new StageItemSet(itemQuery.GetString("itemId"), itemQuery.GetInteger("frequency")));
                }
                itemQuery.Release();
                item.item = itemList;
                SQLiteQuery rockQuery = new SQLiteQuery(db, "select * from stage_rock where stageNumber=?");
                rockQuery.Bind(stageNumber);
                List<StageItemSet> rockList = new List<StageItemSet>();
                while (rockQuery.Step())
                {
                    rockList.Add(new StageItemSet(rockQuery.GetString("itemId"), rockQuery.GetInteger("frequency")));
                }
                rockQuery.Release();
                item.rock = rockList;
                SQLiteQuery enemyQuery = new SQLiteQuery(db, "select * from stage_enemy where stageNumber=?");
                enemyQuery.Bind(stageNumber);
                List<StageEnemySet> enemyList = new List<StageEnemySet>();
                while (enemyQuery.Step())
                {
                    enemyList.Add(new StageEnemySet(enemyQuery.GetString("enemyId"), enemyQuery.GetInteger("frequency")));
                }
                enemyQuery.Release();
                item.enemy = enemyList;
                this.stageList.Add(item);
            }
            query.Release();
            db.Close();
            // Stages of one act must come out of the query together, with act 1 first, because the
            // running index resets only when actNumber changes. Each stage claims mapHeight /
            // Map.sectorHeight slots. With a sector height of 10, act 1 stages of height 30 and 20
            // start at 0 and 3, and the first act 2 stage starts again at 0. Integer division
            // drops any partial sector.
            int actNumber = 1;
            int startIndex = 0;
            for (int i = 0; i < this.stageList.Count; i++)
            {
                if (actNumber != this.stageList[i].actNumber)
                {
                    actNumber = this.stageList[i].actNumber;
                    startIndex = 0;
                }
                this.stageList[i].mapStartIndex = startIndex;
                int sectorCount = this.stageList[i].mapHeight / Map.sectorHeight;
                startIndex += sectorCount;
            }
            // Uses the same cumulative scheme as enemy drops, three times per stage, resetting
            // rangeStart between lists. Rock frequencies 4 and 6 give ranges 0 to 4 and 4 to 10
            // with maxRockRangeValue 10. GetStageDataSet uses that maximum as the upper bound of
            // its rock draw.
            for (int j = 0; j < this.stageList.Count; j++)
            {
                this.stageList[j].itemRangeList = new List<ItemRange>();
                int rangeStart = 0;
                for (int k = 0; k < this.stageList[j].item.Count; k++)
                {
                    ItemRange range = new ItemRange(this.stageList[j].item[k].itemId, rangeStart, rangeStart + this.stageList[j].item[k].frequency);
                    this.stageList[j].itemRangeList.Add(range);
                    rangeStart += this.stageList[j].item[k].frequency;
                }
                this.stageList[j].maxItemRangeValue = rangeStart;
                this.stageList[j].rockRangeList = new List<ItemRange>();
                rangeStart = 0;
                for (int m = 0; m < this.stageList[j].rock.Count; m++)
                {
                    ItemRange rockRange = new ItemRange(this.stageList[j].rock[m].itemId, rangeStart, rangeStart + this.stageList[j].rock[m].frequency);
                    this.stageList[j].rockRangeList.Add(rockRange);
                    rangeStart += this.stageList[j].rock[m].frequency;
                }
                this.stageList[j].maxRockRangeValue = rangeStart;
                this.stageList[j].enemyRangeList = new List<EnemyRange>();
                rangeStart = 0;
                for (int n = 0; n < this.stageList[j].enemy.Count; n++)
                {
                    EnemyRange enemyRange = new EnemyRange(this.stageList[j].enemy[n].enemyId, rangeStart, rangeStart + this.stageList[j].enemy[n].frequency);
                    this.stageList[j].enemyRangeList.Add(enemyRange);
                    rangeStart += this.stageList[j].enemy[n].frequency;
                }
                this.stageList[j].maxEnemyRangeValue = rangeStart;
                this.stageDictionary.Add(this.stageList[j].stageNumber, this.stageList[j]);
            }
            // The act count is fixed at 4. A missing town, boss or padding asset is stored as null
            // and only fails later, when GetStageDataSet reads its text.
            int actCount = 4;
            for (int index = 1; index <= actCount; index++)
            {
                string mapPath = "stage/act" + index + "/map";
                // LoadAll returns every asset under the act's map folder. Anything that is not a
                // TextAsset becomes a null entry through the as cast.
                TextAsset[] mapArray = Array.ConvertAll<UnityEngine.Object, TextAsset>(Resources.LoadAll(mapPath), asset => asset as TextAsset);
                List<TextAsset> mapList = mapArray.ToList<TextAsset>();
                this.jsonMapData.Add(index, mapList);
                string townPath = "stage/act" + index + "/town/town";
                TextAsset townAsset = Resources.Load(townPath) as TextAsset;
                this.townMapData.Add(index, townAsset);
                string bossPath = "stage/act" + index + "/boss/boss";
                TextAsset bossAsset = Resources.Load(bossPath) as TextAsset;
                this.bossMapData.Add(index, bossAsset);
                string paddingPath = "stage/act" + index + "/padding/";
                TextAsset paddingTopAsset = Resources.Load(paddingPath + "padding_top") as TextAsset;
                TextAsset paddingBottomAsset = Resources.Load(paddingPath + "padding_bottom") as TextAsset;
                this.paddingTopMapData.Add(index, paddingTopAsset);
                this.paddingBottomMapData.Add(index, paddingBottomAsset);
            }
            string tutorialPath = "stage/act1/tutorial/tutorial";
            TextAsset tutorialAsset = Resources.Load(tutorialPath) as TextAsset;
            this.tutorialMapData = tutorialAsset;
        }

        /// <summary>
        /// Needs colors loaded first, because theme and light colors are resolved through GetColor.
        /// Block rows come from theme_block through a nested query per theme. The themeName text
        /// must parse to a StageTheme member or Enum.Parse throws.
        /// </summary>
        private void InitThemeList()
        {
            this.themeList.Clear();
            this.themeDictionary.Clear();
            this.themeBlockDictionary.Clear();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from theme");
            while (query.Step())
            {
                string themeName = query.GetString("themeName");
                SQLiteQuery blockQuery = new SQLiteQuery(db, "select * from theme_block where themeName=?");
                blockQuery.Bind(themeName);
                List<BlockInfo> blockList = new List<BlockInfo>();
                while (blockQuery.Step())
                {
                    blockList.Add(new BlockInfo(blockQuery.GetInteger("tileId"), blockQuery.GetString("blockName")));
                }
                blockQuery.Release();
                ThemeInfo item = new ThemeInfo(query.GetString("themeName"), blockList, this.GetColor(query.GetString("themeColor")), this.GetColor(query.GetString("lightColor")), query.GetFloat("intensity"), query.GetFloat("lacunarity"));
                this.themeList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.themeList.Count; i++)
            {
                this.themeDictionary.Add((StageTheme) Enum.Parse(typeof(StageTheme), this.themeList[i].themeName), this.themeList[i]);
                Dictionary<int, GameObject> blockDictionary = new Dictionary<int, GameObject>();
                for (int j = 0; j < this.themeList[i].block.Count; j++)
                {
                    // Block prefabs live under prefab/block/<themeName>/<blockName>. A repeated
                    // tileId keeps the first prefab and only logs the repeat.
                    GameObject blockPrefab = Resources.Load("prefab/block/" + this.themeList[i].themeName + "/" + this.themeList[i].block[j].blockName) as GameObject;
                    if (!blockDictionary.ContainsKey(this.themeList[i].block[j].tileId))
                    {
                        blockDictionary.Add(this.themeList[i].block[j].tileId, blockPrefab);
                    }
                    else
                    {
                        Debug.Log("key " + this.themeList[i].block[j].tileId + " is already exsist");
                    }
                }
                this.themeBlockDictionary.Add(this.themeList[i].themeName, blockDictionary);
            }
        }

        /// <summary>
        /// Loads each field thing with its reward list from thing_reward. It then builds the same
        /// cumulative reward ranges as for enemies, so a thing without reward rows gets an empty
        /// range list and a maximum of 0.
        /// </summary>
        private void InitThingList()
        {
            this.thingList.Clear();
            this.thingDictionary.Clear();
            this.thingList = new List<ThingModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from thing");
            while (query.Step())
            {
                string thingId = query.GetString("thingId");
                List<StageItemSet> itemList = new List<StageItemSet>();
                SQLiteQuery rewardQuery = new SQLiteQuery(db, "select * from thing_reward where thingId=?");
                rewardQuery.Bind(thingId);
                while (rewardQuery.Step())
                {
                    itemList.Add(new StageItemSet(rewardQuery.GetString("itemId"), rewardQuery.GetInteger("frequency")));
                }
                rewardQuery.Release();
                ThingModel item = new ThingModel(query.GetString("thingId"), (ThingType) Enum.Parse(typeof(ThingType), query.GetString("thingType")), query.GetInteger("rewardRatio"), itemList);
                this.thingList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.thingList.Count; i++)
            {
                if (this.thingList[i].item != null)
                {
                    this.thingList[i].itemRangeList = new List<ItemRange>();
                    int rangeStart = 0;
                    for (int j = 0; j < this.thingList[i].item.Count; j++)
                    {
                        ItemRange range = new ItemRange(this.thingList[i].item[j].itemId, rangeStart, rangeStart + this.thingList[i].item[j].frequency);
                        this.thingList[i].itemRangeList.Add(range);
                        rangeStart += this.thingList[i].item[j].frequency;
                    }
                    this.thingList[i].maxItemRangeValue = rangeStart;
                }
                this.thingDictionary.Add(this.thingList[i].thingId, this.thingList[i]);
            }
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType tool. It adds a parsed ToolType and
        /// an equip prefab from prefab/equipitem/.
        /// </summary>
        private void InitToolList()
        {
            this.toolList.Clear();
            this.toolDictionary.Clear();
            this.equipToolDictionary.Clear();
            this.toolList = new List<ToolModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("tool");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                ToolModel item = new ToolModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"), (ToolType) Enum.Parse(typeof(ToolType), query.GetString("toolType")));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.toolList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.toolList.Count; i++)
            {
                this.toolDictionary.Add(this.toolList[i].itemId, this.toolList[i]);
                this.equipToolDictionary.Add(this.toolList[i].itemId, Resources.Load("prefab/equipitem/" + this.toolList[i].itemId) as GameObject);
            }
        }

        /// <summary>
        /// Follows the same flow as InitArmorList for itemType weapon. The extra columns become
        /// WeaponType, four flags (only 1 is true), capacity and projectileRange.
        /// </summary>
        private void InitWeaponList()
        {
            this.weaponList.Clear();
            this.weaponDictionary.Clear();
            this.equipWeaponDictionary.Clear();
            this.weaponList = new List<WeaponModel>();
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/doonadb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "select * from item where itemType =?");
            query.Bind("weapon");
            while (query.Step())
            {
                string itemId = query.GetString("itemId");
                WeaponModel item = new WeaponModel((ItemType) Enum.Parse(typeof(ItemType), query.GetString("itemType")), (ItemQuality) Enum.Parse(typeof(ItemQuality), query.GetString("itemQuality")), query.GetInteger("order"), query.GetString("itemId"), query.GetString("itemName"), query.GetString("itemDesc"), query.GetString("itemImage"), query.GetInteger("quantity"), query.GetInteger("value"), query.GetInteger("minDifficulty"), query.GetInteger("maxDifficulty"), query.GetInteger("price"), query.GetInteger("maxLevel"), (WeaponType) Enum.Parse(typeof(WeaponType), query.GetString("weaponType")), query.GetInteger("isMultipleHit") == 1, query.GetInteger("isPiercing") == 1, query.GetInteger("isReloadingType") == 1, query.GetInteger("isKnockBack") == 1, query.GetInteger("capacity"), query.GetInteger("projectileRange"));
                List<MaterialSet> materialList = new List<MaterialSet>();
                SQLiteQuery materialQuery = new SQLiteQuery(db, "select * from item_material where itemId=?");
                materialQuery.Bind(itemId);
                while (materialQuery.Step())
                {
                    materialList.Add(new MaterialSet(materialQuery.GetString("materialId"), materialQuery.GetInteger("quantity")));
                }
                materialQuery.Release();
                item.material = materialList;
                this.weaponList.Add(item);
            }
            query.Release();
            db.Close();
            for (int i = 0; i < this.weaponList.Count; i++)
            {
                this.weaponDictionary.Add(this.weaponList[i].itemId, this.weaponList[i]);
                this.equipWeaponDictionary.Add(this.weaponList[i].itemId, Resources.Load("prefab/equipitem/" + this.weaponList[i].itemId) as GameObject);
            }
        }

        /// <summary>
        /// An unknown characterId is logged and gives null, so a character chosen elsewhere must
        /// exist in the character table.
        /// </summary>
        public CharacterModel GetCharacterData(string characterId)
        {
            if (this.characterDictionary != null)
            {
                if (this.characterDictionary.ContainsKey(characterId))
                {
                    return this.characterDictionary[characterId];
                }
                Debug.Log("There is no [" + characterId + "] in character dictionary");
                return null;
            }
            Debug.Log("character dictionary is not initialized");
            return null;
        }

        /// <summary>
        /// An unknown enemy reads as 0 kills, the same as a known enemy that was never killed.
        /// </summary>
        public int GetEnemyHistory(string enemyId)
        {
            if (this.enemyHistoryDictionary.ContainsKey(enemyId))
            {
                return this.enemyHistoryDictionary[enemyId];
            }
            Debug.Log("enemyHistoryDictionary do not have key : " + enemyId);
            return 0;
        }

        /// <summary>
        /// Only updates enemies that already have a row in enemyHistory. The value passed in
        /// replaces the stored count; it is not added to it.
        /// </summary>
        public void SetEnemyHistory(string enemyId, int value)
        {
            if (!this.enemyHistoryDictionary.ContainsKey(enemyId))
            {
                Debug.Log("enemyHistoryDictionary do not have key : " + enemyId);
                return;
            }
            this.enemyHistoryDictionary[enemyId] = value;
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "update enemyHistory set killed=? where enemyId=?");
            query.Bind(value);
            query.Bind(enemyId);
            query.Step();
            query.Release();
            db.Close();
        }

        /// <summary>
        /// An unknown stage reads as 0, the same value a stage row could hold.
        /// </summary>
        public int GetStageHistory(int stageNumber)
        {
            if (this.stageHistoryDictionary.ContainsKey(stageNumber))
            {
                return this.stageHistoryDictionary[stageNumber];
            }
            Debug.Log("stageHistoryDictionary do not have key : " + stageNumber);
            return 0;
        }

        /// <summary>
        /// Stores the difficulty passed in as the stage's complete value, first in memory and then
        /// in stageHistory. Stages without a row are logged and skipped.
        /// </summary>
        public void SetStageHistory(int stageNumber, int stageDifficulty)
        {
            if (!this.stageHistoryDictionary.ContainsKey(stageNumber))
            {
                Debug.Log(stageNumber + " is not in dictionary");
                return;
            }
            this.stageHistoryDictionary[stageNumber] = stageDifficulty;
            SQLiteDB db = new SQLiteDB();
            string path = Application.persistentDataPath + "/playerdb.db";
            db.Open(path);
            SQLiteQuery query = new SQLiteQuery(db, "update stageHistory set complete=? where stageNumber=?");
            query.Bind(stageDifficulty);
            query.Bind(stageNumber);
            query.Step();
            query.Release();
            db.Close();
        }

        /// <summary>
        /// Builds a Map for one stage by stacking Tiled JSON chunks from top to bottom: top
        /// padding, then the town, boss, tutorial or shuffled normal chunks, then bottom padding.
        /// Terrain tile IDs and object gids are copied cell by cell, and selected objects get their
        /// properties adjusted and registered on the Map. All random choices come from
        /// GameManager's generator after it is reinitialised with the seed and stage number, so the
        /// number and order of draws below decide the output.
        /// </summary>
        public Map GetStageDataSet(StageModel stageData, string seed, bool isTownStage)
        {
            int actNumber = stageData.actNumber;
            int stageNumber = stageData.stageNumber;
            int sectorCount = stageData.mapHeight / Map.sectorHeight;
            int mapStartIndex = stageData.mapStartIndex;
            Map map = new Map(stageData, seed);
            // Rows reserve mapHeight plus two sector heights for the padding chunks. If the
            // stacked chunks are taller than that, a write at offsetY + y goes past the array
            // bound and throws.
            int[,] terrain = new int[stageData.mapWidth, stageData.mapHeight + (Map.sectorHeight * 2)];
            int[,] objects = new int[stageData.mapWidth, stageData.mapHeight + (Map.sectorHeight * 2)];
            for (int i = 0; i < (stageData.mapHeight + (Map.sectorHeight * 2)); i++)
            {
                for (int m = 0; m < stageData.mapWidth; m++)
                {
                    // Cells that no chunk object lands on keep the empty object type.
                    objects[m, i] = (int)MapObjectType.empty;
                }
            }
            List<int> indexList = new List<int>();
            for (int j = 0; j < this.jsonMapData[actNumber].Count; j++)
            {
                indexList.Add(j);
            }
            // Must come before the shuffle, so that the shuffle's draws start from the
            // reinitialised generator.
            GameManager.Instance.InitRandomGenerator(seed, stageNumber);
            // Shuffles by sorting chunk indices on random keys from 0 to 99. OrderBy is stable, so
            // tied keys keep their original order. One draw per chunk in the act is made for every
            // stage type, before any tree or rock draw.
            List<int> shuffledIndexList = (from item in indexList orderby this.prng.Next(0, 100) select item).ToList<int>();
            List<TextAsset> mapAssets = new List<TextAsset>();
            mapAssets.Add(this.paddingTopMapData[actNumber]);
            // A stage type matching none of the four branches gets only the two padding chunks.
            if (stageData.stageType == StageType.town)
            {
                mapAssets.Add(this.townMapData[actNumber]);
            }
            else if (stageData.stageType == StageType.boss)
            {
                mapAssets.Add(this.bossMapData[actNumber]);
            }
            else if (stageData.stageType == StageType.normal)
            {
                // Normal stages take sectorCount consecutive slots of the shuffled list, starting
                // at mapStartIndex. The act's map folder must hold at least mapStartIndex +
                // sectorCount chunks or the index throws.
                for (int n = mapStartIndex; n < (mapStartIndex + sectorCount); n++)
                {
                    mapAssets.Add(this.jsonMapData[actNumber][shuffledIndexList[n]]);
                }
            }
            else if (stageData.stageType == StageType.tutorial)
            {
                mapAssets.Add(this.tutorialMapData);
            }
            mapAssets.Add(this.paddingBottomMapData[actNumber]);
            int offsetY = 0;
            for (int mapIndex = 0; mapIndex < mapAssets.Count; mapIndex++)
            {
                // Each chunk must contain layers named terrain and object, each name used once. It
                // must be exactly mapWidth tiles wide, because its row-major data is read at y *
                // mapWidth + x.
                TiledMap tiledMap = JsonConvert.DeserializeObject<TiledMap>(mapAssets[mapIndex].text);
                Dictionary<string, Layer> layerDictionary = new Dictionary<string, Layer>();
                foreach (Layer layer in tiledMap.layers)
                {
                    layerDictionary.Add(layer.name, layer);
                }
                int height = tiledMap.height;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < stageData.mapWidth; x++)
                    {
                        terrain[x, offsetY + y] = layerDictionary["terrain"].data[(y * stageData.mapWidth) + x];
                        // Every object in the chunk is compared against every cell. An object
                        // matches when its index equals the cell's row-major position, and a later
                        // match in the same cell overwrites the earlier gid.
                        foreach (TiledObject tiledObject in layerDictionary["object"].objects)
                        {
                            if (((y * stageData.mapWidth) + x) == tiledObject.index)
                            {
                                objects[x, offsetY + y] = tiledObject.gid;
                                // Only enemy, item, nonstandable, standable and craft objects with
                                // a non-empty objectId have their properties passed to the Map.
                                // Other gids are recorded in the objects array only.
                                if (((tiledObject.gid == (int)MapObjectType.enemy) || (tiledObject.gid == (int)MapObjectType.item)) || ((tiledObject.gid == (int)MapObjectType.nonstandable) || (tiledObject.gid == (int)MapObjectType.standable)) || (tiledObject.gid == (int)MapObjectType.craft))
                                {
                                    if ((tiledObject.properties != null) && ((tiledObject.properties.objectId != null) && !tiledObject.properties.objectId.Equals(string.Empty)))
                                    {
                                        // A plain tree becomes tree_<theme>. Outside the tutorial
                                        // it holds lumber when a draw from 0 to 9 is below 9, nine
                                        // times in ten, and treebranch otherwise. The tutorial
                                        // always gives lumber and makes no draw.
                                        if (tiledObject.properties.objectId.Equals("tree"))
                                        {
                                            tiledObject.properties.objectId = "tree_" + stageData.theme;
                                            if (stageData.stageType != StageType.tutorial)
                                            {
                                                int treeRoll = this.prng.Next(0, 10);
                                                if (treeRoll < 9)
                                                {
                                                    tiledObject.properties.contents = "lumber";
                                                }
                                                else
                                                {
                                                    tiledObject.properties.contents = "treebranch";
                                                }
                                            }
                                            else
                                            {
                                                tiledObject.properties.contents = "lumber";
                                            }
                                        }
                                        // A rock's id is replaced by a weighted pick: a draw from
                                        // 0 up to maxRockRangeValue is handed to the stage's range
                                        // lookup. A tree renamed above can no longer match this
                                        // check.
                                        if (tiledObject.properties.objectId.Equals("rock"))
                                        {
                                            int rockValue = this.prng.Next(0, stageData.maxRockRangeValue);
                                            tiledObject.properties.objectId = stageData.GetRockIdUsingRangeValue(rockValue);
                                        }
                                        // Keyed by the cell's position in the stacked map, so the
                                        // y coordinate already includes the heights of all chunks
                                        // above.
                                        map.SetObjectPropertyToObjectPropertyDic(new MapNode(x, offsetY + y), tiledObject.properties);
                                    }
                                }
                            }
                        }
                    }
                }
                // Advances by the chunk's own height rather than a fixed sector height, so chunks
                // of different heights stack without gaps.
                offsetY += tiledMap.height;
            }
            map.terrain = terrain;
            map.objects = objects;
            return map;
        }

        /// <summary>
        /// Lazy accessor. If no Awake has set the instance yet, it searches the loaded scenes for a
        /// RepositoryManager and marks it persistent, assuming one exists.
        /// </summary>
        public static RepositoryManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<RepositoryManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Shares GameManager's Random, so draws made here and draws made anywhere else through
        /// GameManager.Instance.prng advance the same sequence.
        /// </summary>
        private System.Random prng
        {
            get
            {
                return GameManager.Instance.prng;
            }
        }
    }
}
