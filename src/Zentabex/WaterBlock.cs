/*
 * Water tile that shows edge objects for a fill type and faces one of four directions.
 * SetWaterType hides all four edges, enables the set that matches the FillType value, and stores
 * the value. SetDirection resolves Random to a concrete direction and applies a yaw rotation to
 * the transform. Init sets the type first and the direction second.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class WaterBlock : MonoBehaviour
    {
        public Animator animator;

        public int waterType; // 0-floating, 1-circle, 3-line, 6-floating2 
        public Direction direction; // UDLR

        public GameObject upEdge;
        public GameObject rightEdge;
        public GameObject downEdge;
        public GameObject leftEdge;

        public void Init(int _waterType, Direction _direction)
        {
            SetWaterType(_waterType);
            SetDirection(_direction);
        }

        public void SetWaterType(int _waterType)
        {
            // Clearing first means each call shows only the new type's edges. A value that matches
            // no case leaves all four hidden but is still stored.
            upEdge.SetActive(false);
            rightEdge.SetActive(false);
            downEdge.SetActive(false);
            leftEdge.SetActive(false);

            if(_waterType == (int)FillType.Filled) // 1024
            {
                upEdge.SetActive(true);
                rightEdge.SetActive(true);
                downEdge.SetActive(true);
                leftEdge.SetActive(true);
            }
            else if (_waterType == (int)FillType.DeadEnd) // 1030
            {
                // DeadEnd shows every edge except up.
                rightEdge.SetActive(true);
                downEdge.SetActive(true);
                leftEdge.SetActive(true);
            }
            else if (_waterType == (int)FillType.ThreeWay) // 1028
            {
                rightEdge.SetActive(true);
                leftEdge.SetActive(true);
            }
            else if (_waterType == (int)FillType.Edge) // 1034
            {
                leftEdge.SetActive(true);
                downEdge.SetActive(true);
            }
            else if (_waterType == (int)FillType.OneWayEmpty) // 1025
            {
                upEdge.SetActive(true);
            }
            else if (_waterType == (int)FillType.Empty) // 1031
            {
            
            }
            waterType = _waterType;
        }

        public void SetDirection(Direction _direction)
        {

            Quaternion dirQuaternion = Quaternion.identity;

            if(_direction == Direction.Random)
            {
                // Integer Random.Range excludes 4, so each of the four directions is equally
                // likely.
                int randomIndex = Random.Range(0, 4);
                if(randomIndex == 0)
                {
                    _direction = Direction.Up;
                }
                else if(randomIndex == 1)
                {
                    _direction = Direction.Right;
                }
                else if(randomIndex == 2)
                {
                    _direction = Direction.Down;
                }
                else if(randomIndex == 3)
                {
                    _direction = Direction.Left;
                }
            }

            // Up keeps the identity rotation, the same as None, while Right, Down and Left turn
            // 90, 180 and 270 degrees about Y.
            if (_direction == Direction.None)
            {
                dirQuaternion = Quaternion.Euler(0f, 0f, 0f);
            }
            else if (_direction == Direction.Right)
            {
                dirQuaternion = Quaternion.Euler(0f, 90f, 0f);
            }
            else if (_direction == Direction.Down)
            {
                dirQuaternion = Quaternion.Euler(0f, 180f, 0f);
            }
            else if (_direction == Direction.Left)
            {
                dirQuaternion = Quaternion.Euler(0f, 270f, 0f);
            }

            transform.rotation = dirQuaternion;
            // The stored direction is the resolved one, so it is never Random.
            direction = _direction;
        }
    }
}
