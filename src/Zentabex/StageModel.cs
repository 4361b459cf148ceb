/*
 * A serializable stage description holds act and stage numbers, name, difficulty, enemy count,
 * theme, map size, stage type, boss, and spawn tables for items, rocks and enemies. The
 * constructor parses theme and stage type from strings and leaves the tables unset. Each table is
 * a list of ranges, and each lookup method maps a number to the id of the first range that
 * contains it.
 */
using System.Collections.Generic;
using System;

namespace Zentabex
{
    [Serializable]
    public class StageModel
    {
        public int actNumber;
        public int stageNumber;
        public int nextStageNumber;
        public string name;
        public string description;
        public int difficulty;
        public int enemyCount;
        public StageTheme theme;
        public int mapWidth;
        public int mapHeight;
        public int mapStartIndex;
        public StageType stageType;
        public List<StageItemSet> item;
        public List<ItemRange> itemRangeList;
        public int maxItemRangeValue;
        public List<StageItemSet> rock;
        public List<ItemRange> rockRangeList;
        public int maxRockRangeValue;
        public List<StageEnemySet> enemy;
        public List<EnemyRange> enemyRangeList;
        public int maxEnemyRangeValue;
        public string boss;
        public StageModel(int actNumber, int stageNumber, int nextStageNumber, string name, string description, int difficulty, int enemyCount, string theme, int mapWidth, int mapHeight, string stageType, string boss)
        {
            this.actNumber = actNumber;
            this.stageNumber = stageNumber;
            this.nextStageNumber = nextStageNumber;
            this.name = name;
            this.description = description;
            this.difficulty = difficulty;
            this.enemyCount = enemyCount;
            // Enum.Parse is case-sensitive here and throws if the text names no StageTheme member.
            // The stage type on the line below is parsed the same way.
            this.theme = (StageTheme)Enum.Parse(typeof(StageTheme), theme);
            this.mapWidth = mapWidth;
            this.mapHeight = mapHeight;
            this.stageType = (StageType)Enum.Parse(typeof(StageType), stageType);
            this.boss = boss;
        }

        public string GetEnemyIdUsingRangeValue(int value)
        {
            var enemyId = string.Empty;
            var index = 0;
            for (; index < enemyRangeList.Count; index++)
            {
                // A range includes its start and excludes its end. With ranges [0,30) and
                // [30,100), 29 picks the first, 30 picks the second, and 100 matches nothing, so
                // the method returns an empty string. If ranges overlap, the earliest one in the
                // list wins.
                if (value >= enemyRangeList[index].startValue && value < enemyRangeList[index].endValue)
                {
                    enemyId = enemyRangeList[index].enemyId;
                    break;
                }
            }

            return enemyId;
        }

        public string GetItemIdUsingRangeValue(int value)
        {
            var itemId = string.Empty;

            var index = 0;
            for (; index < itemRangeList.Count; index++)
            {
                // This uses the same half-open test and first-match rule as the enemy lookup. An
                // unmatched value gives an empty string.
                if (value >= itemRangeList[index].startValue && value < itemRangeList[index].endValue)
                {
                    itemId = itemRangeList[index].itemId;
                    break;
                }
            }

            return itemId;
        }

        public string GetRockIdUsingRangeValue(int value)
        {
            var rockId = string.Empty;

            var index = 0;
            for (; index < rockRangeList.Count; index++)
            {
                // Rock ranges reuse the itemId field for their id, and lookup follows the same
                // rule as the item table.
                if (value >= rockRangeList[index].startValue && value < rockRangeList[index].endValue)
                {
                    rockId = rockRangeList[index].itemId;
                    break;
                }
            }

            return rockId;
        }
    }
}
