/*
 * Terrain kinds of a map cell, with fixed numbers that have gaps.
 */
using UnityEngine;

public enum MapTerrainType
{
	ground = 1, 
	transparent = 2, 
	road1 = 3, 
	road2 = 4, 
	standwater = 5, 
	hole = 9,
	water = 10,
	wall = 17,
};
