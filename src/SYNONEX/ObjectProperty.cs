/*
 * Serializable bag of settings for one object on a map tile; Door registers an empty instance for
 * the second tile it blocks.
 */
using System;
using UnityEngine;

namespace SYNONEX
{
	[Serializable]
	public class ObjectProperty
	{
		public Direction direction;
		public string objectId;
		public MapObjectType objectType;
		
		public string contents;
		public string title;
		public string message;

		public float delay;
		public int durability;

		public string generalParam1;

		public ObjectProperty ()
		{
		}
	}
}
