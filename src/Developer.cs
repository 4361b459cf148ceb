/*
 * A developer harness. On start it reads, sets and rereads the player's level for one item and
 * logs an item's stats through RepositoryManager. Its private helpers walk lists of game models
 * (items with materials, enemies with rewards, characters, themes with blocks, translations). They
 * insert one row per entry into tables of doonadb.db through PatchManager.ExecuteDataSet. Each
 * statement is built by string formatting, with text values passed through Escape and quoted and
 * numbers written unquoted. The helpers share no state and send every row as a separate statement.
 */
using System;
using System.Collections.Generic;
using Zentabex;
using UnityEngine;

public class Developer : MonoBehaviour
{
    private void Start()
    {
        // The first log shows the stored level before the write. The second shows 2 if
        // SetPlayerItemLevel kept the value, so the pair checks the round trip.
        int level = RepositoryManager.Instance.GetPlayerItemLevel("dagger_wooden");
        Debug.Log(level);

        RepositoryManager.Instance.SetPlayerItemLevel("dagger_wooden", 2);
        level = RepositoryManager.Instance.GetPlayerItemLevel("dagger_wooden");
        Debug.Log(level);
        
        // Asks for level 5 stats whatever level was just stored, so this checks the stats lookup
        // on its own.
        ItemStats stat = RepositoryManager.Instance.GetItemStats("dagger_wooden", 5);
        Debug.Log(stat.attack);
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil. Null input returns null.
    /// </summary>
    private static string Escape(object value)
    {
        return value == null ? null : value.ToString().Replace("'", "''");
    }

    private void PutCraftDataToDB(List<ItemModel> itemList)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            Debug.Log(itemList[i].itemName);
            
            string itemId = itemList[i].itemId;
            List<MaterialSet> materialList = itemList[i].material;
            
            // Items with no materials add no craft rows but still log their separator.
            if (materialList != null && materialList.Count > 0)
            {
                for (int j = 0; j < materialList.Count; j++)
                {
                    Debug.Log(materialList[j].materialId + ":" + materialList[j].quantity);
                    // Writes one craft row per material, so an item needing three materials gives
                    // three rows with the same itemId.
                    PatchManager.ExecuteDataSet("doonadb.db", string.Format("insert into craft (itemId, materialId, quantity) values ('{0}','{1}',{2})",
                        Escape(itemId), Escape(materialList[j].materialId), materialList[j].quantity));
                }
            }
            Debug.Log("==============");
        }
    }

    private void PutRewardDataToDB(List<EnemyModel> enemyList)
    {
        for (int i = 0; i < enemyList.Count; i++)
        {
            Debug.Log(enemyList[i].enemyName);
            
            List<StageItemSet> itemList = enemyList[i].item;
            if (itemList != null && itemList.Count > 0)
            {
                for (int j = 0; j < itemList.Count; j++)
                {
                    Debug.Log(itemList[j].itemId + ":" + itemList[j].frequency);
                    // frequency goes in unquoted as a number, while both ids are escaped and
                    // quoted as text.
                    PatchManager.ExecuteDataSet("doonadb.db", string.Format("insert into reward (targetId, itemId, frequency) values ('{0}','{1}',{2})",
                        Escape(enemyList[i].enemyId), Escape(itemList[j].itemId), itemList[j].frequency));
                }
            }
            Debug.Log("==============");
        }
    }

    private void PutStageDataToDB(List<StageModel> stageList)
    {
        // Only logs each stage number; no rows are written for stages.
        for (int i = 0; i < stageList.Count; i++)
        {
            Debug.Log(stageList[i].stageNumber);
        }
    }

    private void PutCharacterDataToDB(List<CharacterModel> characterList)
    {
        for (int i = 0; i < characterList.Count; i++)
        {
            Debug.Log(characterList[i].characterName);
            // hp and attack go in unquoted as numbers, while the five text fields are escaped and
            // quoted.
            PatchManager.ExecuteDataSet("doonadb.db", string.Format("insert into character (characterId, characterName, characterDesc, hp, attack, startWeaponId, startToolId) values ('{0}','{1}','{2}',{3},{4},'{5}','{6}')",
                Escape(characterList[i].characterId), Escape(characterList[i].characterName), Escape(characterList[i].characterDesc), characterList[i].hp, characterList[i].attack, Escape(characterList[i].startWeaponId), Escape(characterList[i].startToolId)));
            Debug.Log("==============");
        }
    }

    private void PutThemeDataToDB(List<ThemeInfo> themeList)
    {
        for (int i = 0; i < themeList.Count; i++)
        {
            Debug.Log(themeList[i].themeName);
            string themeName = themeList[i].themeName;
            
            List<BlockInfo> blockList = themeList[i].block;
            if (blockList != null && blockList.Count > 0)
            {
                for (int j = 0; j < blockList.Count; j++)
                {
                    Debug.Log(blockList[j].tileId + ":" + blockList[j].blockName);
                    
                    // Every block row carries its parent theme's name, so all blocks of one theme
                    // share the same themeName value.
                    PatchManager.ExecuteDataSet("doonadb.db", string.Format("insert into theme_block (themeName, tileId, blockName) values ('{0}','{1}','{2}')",
                        Escape(themeName), Escape(blockList[j].tileId), Escape(blockList[j].blockName)));
                }
            }
            Debug.Log("==============");
        }
    }
    
    private void PutTranslateDataToDB(List<Translate> translatelist)
    {
        for (int i = 0; i < translatelist.Count; i++)
        {
            string key = translatelist[i].key;
            Dictionary<string, string> translate = translatelist[i].translation;

            // The dictionary indexer throws KeyNotFoundException if any of the three language keys
            // is missing, which stops the loop before this entry's insert.
            string english = translate["english"];
            string korean = translate["korean"];
            string japanese = translate["japanese"];
            
            Debug.Log(key);
            Debug.Log(english);
            Debug.Log(korean);
            Debug.Log(japanese);
            Debug.Log("==============");
            
            PatchManager.ExecuteDataSet("doonadb.db", string.Format("insert into translate (key, english, korean, japanese) values ('{0}','{1}','{2}', '{3}')",
                Escape(key), Escape(english), Escape(korean), Escape(japanese)));
        }
    }
}
