/*
 * Terrain kinds of a map cell, with fixed numbers that have gaps (below land walkable); road is an empty object cell.
 */
using UnityEngine;

public enum TileType
{
	bridge = 0,
	ground = 1, 
	transparent = 2, 
	road1 = 3, 
	road2 = 4, 
	standwater = 5, 
	shallow = 6,
	cracktile = 7,
	cracktilestone = 8,
	hole = 9,
	land = 9,
	water = 10,
	wall = 17,
	road = 24,
};
