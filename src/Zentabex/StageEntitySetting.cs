/*
 * Serializable data types for stage content: a thing with its id, type, reward ratio and item
 * frequency list, plus item and enemy frequency entries and start/end value ranges keyed by id.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Zentabex
{
    /// <summary>
    /// System.Serializable lets Unity serialize the public fields, so they appear in the inspector
    /// when held by a component.
    /// </summary>
    [System.Serializable]
    public class ThingModel
    {
        public string thingId;
        public ThingType thingType;
        public int rewardRatio; 
        public List<StageItemSet> item;

        /// <summary>
        /// The constructor leaves this null and maxItemRangeValue at 0.
        /// </summary>
        public List<ItemRange> itemRangeList;
        public int maxItemRangeValue;

        public ThingModel(string thingId, ThingType thingType, int rewardRatio, List<StageItemSet> item)
        {
            this.thingId = thingId;
            this.thingType = thingType;
            this.rewardRatio = rewardRatio;
            this.item = item;
        }

    }
    // 스테이지에 나타낼 아이템의 리스트 정보
    [System.Serializable]
    public class StageItemSet
    {
        public string itemId;
        public int frequency;

        public StageItemSet(string itemId, int frequency)
        {
            this.itemId = itemId;
            this.frequency = frequency;
        }
    }

    [System.Serializable]
    public struct ItemRange
    {
        public string itemId;
        public int startValue;
        public int endValue;

        public ItemRange(string _itemId, int _startValue, int _endValue)
        {
            itemId = _itemId;
            startValue = _startValue;
            endValue = _endValue;
        }
    }


    // 스테이지에 나타낼 에너미의 리스트 정보
    [System.Serializable]
    public class StageEnemySet
    {
        public string enemyId;
        public int frequency;

        public StageEnemySet(string enemyId, int frequency)
        {
            this.enemyId = enemyId;
            this.frequency = frequency;
        }
    }

    [System.Serializable]
    public struct EnemyRange
    {
        public string enemyId;
        public int startValue;
        public int endValue;

        public EnemyRange(string _enemyId, int _startValue, int _endValue)
        {
            enemyId = _enemyId;
            startValue = _startValue;
            endValue = _endValue;
        }
    }
}
