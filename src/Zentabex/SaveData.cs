/*
 * A serializable snapshot of a run in progress holds the seed and difficulty, current and next
 * stage, character, the player's grid node and health, the three slot lists, enemy and object
 * data, an object grid, score, and quest progress.
 */
using System.Collections.Generic;
using System;

namespace Zentabex
{
    [Serializable]
    public class SaveData
    {
        public string seed;
        public GameDifficulty gameDifficulty;
        public int stageNumber;
        public int nextStageNumber;
        public string characterId;
        public int startingHealth;
        public MapNode playerMapNode;
        public int health;
        public bool isRevived;
        public List<Slot> equipmentSlots;
        public List<Slot> materialSlots;
        public List<Slot> instantSlots;
        public List<SaveEnemyData> enemyData;
        public List<SaveObjectData> objectData;
        public int[,] objects;

        public ScoreStruct scoreData;

        // quest
        public string questId;
        public int questValue;

        // model
        public SaveData() { }
    }
}
