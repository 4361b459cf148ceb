/*
 * Base class for things placed on the map. It stores grid coordinates, turns the body to one of
 * four facings, and maps a number to an item ID through the thing's range list. Init copies the
 * node's x and y and then calls SetDirection, which first resolves Random to one of the four
 * directions.
 */
using UnityEngine;

namespace Zentabex
{
    public class FieldThing : Entity
    {
        public Transform body;
        public ThingType thingType;
        public string thingId;
        public ThingModel data;

        public void Init(MapNode _grid, Direction _direction)
        {
            mapNode.x = _grid.x;
            mapNode.y = _grid.y;
            SetDirection(_direction);
        }

        public void SetDirection(Direction _direction)
        {
            Quaternion bodyRotation = Quaternion.identity;

            if (_direction == Direction.Random)
            {
                // Integer Random.Range excludes the upper bound, so this yields 0 to 3, one value
                // per direction.
                int randomValue = Random.Range(0, 4);
                if (randomValue == 0)
                {
                    _direction = Direction.Up;
                }
                else if (randomValue == 1)
                {
                    _direction = Direction.Right;
                }
                else if (randomValue == 2)
                {
                    _direction = Direction.Down;
                }
                else if (randomValue == 3)
                {
                    _direction = Direction.Left;
                }

            }

            if (_direction == Direction.Up)
            {
                bodyRotation = Quaternion.Euler(0f, 0f, 0f);
            }
            else if (_direction == Direction.Right)
            {
                bodyRotation = Quaternion.Euler(0f, 90f, 0f);
            }
            else if (_direction == Direction.Down)
            {
                bodyRotation = Quaternion.Euler(0f, 180f, 0f);
            }
            else if (_direction == Direction.Left)
            {
                bodyRotation = Quaternion.Euler(0f, 270f, 0f);
            }

            // Without a body only the direction is recorded, and values other than the four
            // directions keep the identity rotation.
            if (body != null)
                body.transform.rotation = bodyRotation;

            this.direction = _direction;
        }

        //랜덤 아이템
        public string GetItemIdUsingRangeValue(int value)
        {
            // Ranges are half-open and the first match wins. With ranges 0–50 and 50–100, a value
            // of 50 picks the second entry, while 100 matches neither and returns an empty string.
            string itemId = string.Empty;

            for (int i = 0; i < data.itemRangeList.Count; i++)
            {
                if (value >= data.itemRangeList[i].startValue && value < data.itemRangeList[i].endValue)
                {
                    itemId = data.itemRangeList[i].itemId;
                    break;
                }
            }
            return itemId;
        }
    }
}
