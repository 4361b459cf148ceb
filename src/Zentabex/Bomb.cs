/*
 * Bomb entity that hits a plus-shaped area: its own cell and two cells in each of the four
 * directions. Attack builds that area from the map and passes it to the enemy and object managers
 * with the bomb damage. It then spawns effects per cell by terrain type, plays a sound and
 * destroys itself. Each arm stops at the first in-bounds cell whose terrain value is above 16.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
    public class Bomb : Entity
    {
        public GameObject bombEffectWithGroundBurnt;
        public GameObject bombEffectWithoutGroundBurnt;

        private List<MapNode> range = new List<MapNode>();

        List<MapNode> rangeCenter = new List<MapNode>();
        List<MapNode> rangeUp = new List<MapNode>();
        List<MapNode> rangeRight = new List<MapNode>();
        List<MapNode> rangeDown = new List<MapNode>();
        List<MapNode> rangeLeft = new List<MapNode>();

        //altered from 'protype' design
        bool isMultipleHit = true;
        public int bombDamage = 10;

        /// <summary>
        /// Places the bomb facing Up and fills the offset lists; offsets are relative to the bomb's
        /// cell, and negative y is up.
        /// </summary>
        public void Init(MapNode grid)
        {
            Init(grid, Direction.Up);

            rangeCenter.Add(new MapNode(0, 0));

            rangeUp.Add(new MapNode(0, -1));
            rangeUp.Add(new MapNode(0, -2));

            rangeRight.Add(new MapNode(1, 0));
            rangeRight.Add(new MapNode(2, 0));

            rangeDown.Add(new MapNode(0, 1));
            rangeDown.Add(new MapNode(0, 2));

            rangeLeft.Add(new MapNode(-1, 0));
            rangeLeft.Add(new MapNode(-2, 0));

            isMultipleHit = true;
        }

        public void Attack()
        {
            List<MapNode> attackGrid = GetAttackGrid(pm.mm.map);

            if(pm.currentStageData.stageType == StageType.tutorial)
            {
                // Tutorial stages use 3 damage instead of the inspector value.
                bombDamage = 3;
            }
            // Both managers get the same cell list, the bomb's cell as origin, and its tag.
            pm.em.AttackOnGrids(attackGrid, true, bombDamage, mapNode, false, this.gameObject.tag);
            pm.om.AttackOnGrids(attackGrid, bombDamage, mapNode, false, this.gameObject.tag, true);

            BombEffect(attackGrid, pm.mm.map);
            DestroyBomb();
        }

        private List<MapNode> GetAttackGrid(Map map)
        {
            List<MapNode> attackGrid = new List<MapNode>();


            // 가운데, 상하좌우 방향
            List<List<MapNode>> totalRangeList = new List<List<MapNode>>() {
                rangeCenter, rangeUp, rangeRight, rangeDown, rangeLeft
            };

            for (int i = 0; i < totalRangeList.Count; i++)
            {
                for (int j = 0; j < totalRangeList[i].Count; j++)
                {
                    MapNode rangeNode = totalRangeList[i][j];
                    MapNode searchNode = new MapNode(mapNode.x + rangeNode.x, mapNode.y + rangeNode.y);

                    // Off-map cells are skipped without ending the arm, so the next offset is
                    // still checked.
                    if (searchNode.x >= 0 && searchNode.x < map.width && searchNode.y >= 0 && searchNode.y < map.height)
                    {
                        // Ends this arm at the blocking cell, which itself is not hit. For
                        // example, a bomb at (3,3) with terrain above 16 at (3,2) leaves (3,1)
                        // untouched. The center list has one entry, so a blocked center adds
                        // nothing.
                        if(map.terrain[searchNode.x, searchNode.y] > 16)
                        {
                            break;
                        }
                        attackGrid.Add(searchNode);
                    }
                }
            }
            return attackGrid;
        }

        private void BombEffect(List<MapNode> attackGrid, Map map)
        {
            for (int i = 0; i < attackGrid.Count; i++)
            {
                // Cells below land get the scorched-ground effect, and cells from land up to just
                // below wall get the plain one. Cells at wall or higher get no effect.
                if(map.terrain[attackGrid[i].x, attackGrid[i].y] < (int)TileType.land)
                {
                    Vector3 effectPosition = pm.mm.GetPositionFromMapNode(attackGrid[i]);
                    Instantiate(bombEffectWithGroundBurnt, effectPosition, Quaternion.identity);
                }
                else if(map.terrain[attackGrid[i].x, attackGrid[i].y] < (int)TileType.wall)
                {
                    Vector3 effectPosition = pm.mm.GetPositionFromMapNode(attackGrid[i]);
                    Instantiate(bombEffectWithoutGroundBurnt, effectPosition, Quaternion.identity);
                }
            }
        }

        private void DestroyBomb()
        {
            SoundManager.Instance.Play("bomb_fire");
            Destroy(this.gameObject);
        }
    }
}
