/*
 * Terrain and object ids of a stage, its object properties and its path finding grid.
 */
using System.Collections.Generic;
using SYNONEX;
using UnityEngine;
using Zentabex;

[System.Serializable]
public class Map
{
	public const int sectorHeight = 10;
	public static int padding = 5;

	public int width;
	public int height;
	public int[,] terrain;
	public int[,] objects;
	public Node[,] grid { get; set; }

	private Dictionary<MapNode, ObjectProperty> objectPropertyDic = new Dictionary<MapNode, ObjectProperty>();

	public Map(StageModel stageData, string seed)
	{
		width = stageData.mapWidth;
		// Adds one sector of 10 rows above and below the stage's rows. For example, mapHeight 30
		// gives height 50.
		height = stageData.mapHeight + sectorHeight * 2;
	}

	/// <summary>
	/// The corner at the far edge of the map along z, at the full padded height.
	/// </summary>
	public Vector3 topLeft => new Vector3(0f, 0f, height);

	public void SetObjectData(MapNode mapNode, MapObjectType type)
	{
		// The enum is stored as its number, so the cell compares directly against TileType and
		// MapObjectType values.
		objects[mapNode.x, mapNode.y] = (int) type;
	}

	public void SetObjectPropertyToObjectPropertyDic(MapNode mapNode, ObjectProperty property)
	{
		// One property per node. A later set replaces the earlier one.
		objectPropertyDic[mapNode] = property;
	}

	public ObjectProperty GetObjectPropertyFromObjectPropertyDic(MapNode mapNode)
	{
		ObjectProperty property;
		// A node with no entry gets a fresh default property, which is not stored.
		return objectPropertyDic.TryGetValue(mapNode, out property) ? property : new ObjectProperty();
	}

	public void UpdateGridValues(MapNode mapNode)
	{
		if (grid == null)
		{
			// Nothing to update until the grid has been built.
			return;
		}

		var o = objects[mapNode.x, mapNode.y];
		var isFree = o == (int) TileType.road || o == (int) MapObjectType.standable || o == (int) MapObjectType.item ||
		             o == (int) MapObjectType.craft || o == (int) TileType.bridge;
		var node = grid[mapNode.x, mapNode.y];
		// Walkable needs terrain below land (9). For example, shallow (6) is walkable, water (10)
		// is flyable only, and wall (17) is neither.
		node.walkable = isFree && terrain[mapNode.x, mapNode.y] < (int) TileType.land;
		node.flyable = isFree && terrain[mapNode.x, mapNode.y] < (int) TileType.wall;
	}
}
