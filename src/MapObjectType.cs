/*
 * Kinds of object on a map cell, numbered 24 to 30.
 */
using UnityEngine;

public enum MapObjectType
{
	empty = 24, 
	player = 25, 
	enemy = 26, 
	nonstandable = 27, 
	standable = 28, 
	item = 29,
	craft = 30,
}
