/*
 * Defines SaveEnemyData, a serializable record of one enemy's map node, facing, id, health and
 * boss flag, whose constructor copies each argument into the matching field.
 */
using UnityEngine;

namespace Zentabex
{
    [System.Serializable]
    public class SaveEnemyData
    {
        public MapNode mapNode;
        public Direction direction;
        public string enemyId;
        public int health;
        public bool isBoss;

        public SaveEnemyData(MapNode mapNode, Direction direction, string enemyId, int health, bool isBoss)
        {
            this.mapNode = mapNode;
            this.direction = direction;
            this.enemyId = enemyId;
            this.health = health;
            this.isBoss = isBoss;
        }
    }
}
