/*
 * A serializable record of one map object: its type, node, facing and ID, plus generic slots (a
 * bool, two ints, a float and two strings) whose meaning is left to each object type. The
 * constructor copies all ten arguments into the matching fields without checks.
 */
using Mono.Data.SqliteClient;
using Newtonsoft.Json;
using System;
using UnityEngine;
using SYNONEX;

namespace Zentabex
{
    /// <summary>
    /// Serializers that honour this attribute, such as Unity's, can write the public fields.
    /// </summary>
    [Serializable]
    public class SaveObjectData
    {
        public MapObjectType objectType;
        public MapNode mapNode;
        public Direction direction;
        public string objectId;
        public bool boolValue;
        public int integerValue1;
        public int integerValue2;
        public float floatValue1;
        public string stringValue1;
        public string stringValue2;

        public SaveObjectData(MapObjectType objectType, MapNode mapNode, Direction direction, string objectId, bool boolValue, int integerValue1, int integerValue2, float floatValue1, string stringValue1, string stringValue2)
        {
            this.objectType = objectType;
            this.mapNode = mapNode;
            this.direction = direction;
            this.objectId = objectId;
            this.boolValue = boolValue;
            this.integerValue1 = integerValue1;
            this.integerValue2 = integerValue2;
            this.floatValue1 = floatValue1;
            this.stringValue1 = stringValue1;
            this.stringValue2 = stringValue2;
        }
    }
}
