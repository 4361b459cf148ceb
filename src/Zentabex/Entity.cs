/*
 * Base for anything placed on the map: its cell and facing. It finds the PlayManager through the
 * "PlayManager" tag on first use and keeps that reference.
 */
using UnityEngine;

namespace Zentabex
{
    public class Entity : MonoBehaviour
    {
        public MapNode mapNode;
        public Direction direction;
        private PlayManager _pm;

        public PlayManager pm
        {
            get
            {
                if (_pm == null)
                {
                    _pm = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>();
                }
                return _pm;
            }
        }

        public void Init(MapNode _mapNode, Direction _direction)
        {
            mapNode = _mapNode;
            direction = _direction;
        }
    }
}
