/*
 * Builds a stage's tile map from stage data, streams its terrain in and out around the player,
 * provides a grid for path finding, and spawns its enemies and objects. MakeMap runs first:
 * MakeMapData loads the map and places random items, enemies and shrines, MakeSector creates one
 * set of holder objects per band of Map.sectorHeight rows, a noise map is generated, and the first
 * terrain window is rendered. RenderTerrains(int, StageModel) is then called with the player's row
 * and keeps renderedSectorArray in step, spawning and recycling pooled blocks per sector through
 * terrainSpawnedDictionary. InitPathFinding reads map.topLeft, terrain and objects, so it needs a
 * map already loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Zentabex;
using SYNONEX;
using UnityEngine;

/// <summary>
/// MapManager class.
/// </summary>
public class MapManager : MonoBehaviour
{
	/// <summary> PlayManager object. </summary>
	public PlayManager pm;
	/// <summary> Map object which has terrain, objects, enemies and so on informations. </summary>
	public Map map;

	/// <summary> Transform object to render terrain. </summary>
	public Transform terrainWrapper;
	/// <summary> Transform object to render objects. </summary>
	public Transform objectsWrapper;
	/// <summary> Transform object to render enemies. </summary>
	public Transform enemyWrapper;
	/// <summary> The list of sector object for terrain. </summary>
	public List<Transform> terrainSectorList;
	/// <summary> The list of sector object for objects. </summary>
	public List<Transform> objectsSectorList;
	/// <summary> The list of sector object for enemies. </summary>
	public List<Transform> enemySectorList;
	/// <summary> The list of rendered terrain sectors. </summary>
	private int[] renderedSectorArray;

	/// <summary> World size for path finding. </summary>
	[Header("Path Finding")] public Vector2 gridWorldSize;

	/// <summary> Node diameter for path finding. </summary>
	private float nodeDiameter;

	/// <summary> Path finding grid size for x axis. </summary>
	private int gridSizeX;
	
	/// <summary> Path finding grid size for y axis. </summary>
	private int gridSizeY;

	/// <summary> Whether to display the gizmo of terrain. </summary>
	[Header("Gizmo Options")] public bool displayTerrainGizmos;
	/// <summary> Whether to display the gizmo of objects. </summary>
	public bool displayObjectsGizmos;
	/// <summary> Whether to display the gizmo of path finding. </summary>
	public bool displayPathFindingGizmos;

	/// <summary> The noise data from auto create. </summary>
	public float[,] mapNoise;
	/// <summary> The dictionary for terrain objects. </summary>
	public Dictionary<int, List<GameObject>> terrainSpawnedDictionary = new Dictionary<int, List<GameObject>>();
	/// <summary> The dictionary for objects. </summary>
	public Dictionary<int, List<GameObject>> objectsSpawnedDictionary = new Dictionary<int, List<GameObject>>();
	/// <summary> The dictionary for enemies. </summary>
	public Dictionary<int, List<GameObject>> enemySpawnedDictionary = new Dictionary<int, List<GameObject>>();

	/// <summary> Path finding node radius. </summary>
	public float nodeRadius = 0.5f;
	/// <summary> Noise Scale. </summary>
	public float noiseScale = 10f;
	/// <summary> Noise Octaves. </summary>
	public int noiseOctaves = 5;
	/// <summary> Noise Persistance. </summary>
	public float noisePersistance = 5f;
	/// <summary> Noise Lacunarity. </summary>
	public float noiseLacunarity = 2f;

	/// <summary>
	/// Gets the prng.
	/// </summary>
	/// <value>The prng.</value>
	private System.Random prng => GameManager.Instance.prng;

	/// <summary> Path finding grid list. </summary>
	public Node[,] grid => map.grid;

	/// <summary>
	/// Initialize the path finding data.
	/// </summary>
	/// <param name="stageData">StageData.</param>
	public void InitPathFinding(StageModel stageData)
	{
		Debug.Log("InitPathFinding()");

		// 경로설정그리드를 감싸는 영역의 가로와 세로 
		gridWorldSize.x = stageData.mapWidth;
		// The grid covers the stage height plus one extra sector band on each side. For example,
		// mapHeight 40 and sectorHeight 10 give a height of 60.
		gridWorldSize.y = stageData.mapHeight + Map.sectorHeight * 2;

		// With the default nodeRadius of 0.5 the diameter is 1, so each grid cell is one tile. A
		// map 9 wide and 60 high then gives a 9 by 60 grid, and MaxSize is 540.
		nodeDiameter = nodeRadius * 2f;
		gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
		gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);

		CreatePathFindingGrid();
	}

	/// <summary>
	/// The max size for path finding.
	/// </summary>
	public int MaxSize => gridSizeX * gridSizeY;

	/// <summary>
	/// Creates the path finding grid.
	/// </summary>
	private void CreatePathFindingGrid()
	{
		Debug.Log("MapManager.CreatePathFindingGrid()");

		// grid is read through the property that returns map.grid, so the writes below fill the
		// array stored on the map. map.terrain and map.objects must be at least gridSizeX by
		// gridSizeY.
		map.grid = new Node[gridSizeX, gridSizeY];
		var top = map.topLeft;
		for (int y = 0; y < gridSizeY; y++)
		{
			for (int x = 0; x < gridSizeX; x++)
			{
				// Cell x, y is centred half a unit into its tile, with rows running down from
				// top.z. RenderTerrain and OnDrawGizmos place tiles at the same x and z.
				var worldPoint = new Vector3(x + 0.5f, 0f, top.z - y - 0.5f);

				// A ground unit can stand only where the terrain value is below land and the
				// object layer holds one of five passable values. Any other object value, such as
				// enemy or nonstandable, blocks the cell.
				var isWalkable =
					pm.mm.map.terrain[x, y] < (int) TileType.land &&
					(pm.mm.map.objects[x, y] == (int) TileType.road ||
					pm.mm.map.objects[x, y] == (int) MapObjectType.standable ||
					pm.mm.map.objects[x, y] == (int) MapObjectType.item ||
					pm.mm.map.objects[x, y] == (int) MapObjectType.craft ||
					pm.mm.map.objects[x, y] == (int) TileType.bridge
					);

				// Flying uses the same object rule, but the terrain value only has to be below
				// wall. Terrain at or above land but below wall is flyable but not walkable.
				var isFlyable = pm.mm.map.terrain[x, y] < (int) TileType.wall &&
				              (pm.mm.map.objects[x, y] == (int) TileType.road ||
				               pm.mm.map.objects[x, y] == (int) MapObjectType.standable ||
				               pm.mm.map.objects[x, y] == (int) MapObjectType.item ||
				               pm.mm.map.objects[x, y] == (int) MapObjectType.craft ||
				               pm.mm.map.objects[x, y] == (int) TileType.bridge
				              );


				grid[x, y] = new Node(
					isWalkable,
					isFlyable,
					worldPoint,
					x,
					y
				);
			}
		}
	}

	/// <summary>
	/// Gets the neighbors.
	/// </summary>
	/// <returns>The neighbors.</returns>
	/// <param name="node">Node.</param>
	public List<Node> GetNeighbours(Node node)
	{
		var neighbours = new List<Node>();

		// Scans the 3 by 3 block around the node.
		for (var x = -1; x <= 1; x++)
		{
			for (var y = -1; y <= 1; y++)
			{
				if (x == 0 && y == 0)
				{
					continue;
				}

				// Skips the centre and the four diagonals, so at most four orthogonal neighbours
				// are returned.
				if (Mathf.Abs(x) == Mathf.Abs(y))
				{
					continue;
				}

				var checkX = node.gridX + x;
				var checkY = node.gridY + y;

				// Cells off the grid are dropped, so a corner node such as (0, 0) gets only (1, 0)
				// and (0, 1).
				if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY)
				{
					neighbours.Add(grid[checkX, checkY]);
				}
			}
		}

		return neighbours;
	}

	/// <summary>
	/// Nodes from map node.
	/// </summary>
	/// <returns>The grid from map node.</returns>
	/// <param name="mapNode">Map node.</param>
	public Node NodeFromMapNode(MapNode mapNode)
	{
		// No bounds check: a map node outside the grid throws IndexOutOfRangeException.
		return grid[mapNode.x, mapNode.y];
	}

	/// <summary>
	/// Makes the map.
	/// </summary>
	/// <returns>The map.</returns>
	/// <param name="stageNumber">Stage number.</param>
	/// <param name="seed">Seed.</param>
	public void MakeMap(int stageNumber, string seed)
	{
		var currentStageData = RepositoryManager.Instance.GetStageData(stageNumber);
		var themeData = RepositoryManager.Instance.themeDictionary[currentStageData.theme];

		// The order matters: MakeSector reads map.topLeft from the map loaded by MakeMapData, and
		// the noise map must exist before RenderTerrains indexes it.
		MakeMapData(currentStageData, seed);
		MakeSector(currentStageData);
		pm.op.InitStartupPools(currentStageData);

		// The noise covers the padded width and the stage height plus two sector bands.
		// RenderTerrain reads it at column sx + padding and, for the calls made here, at row sy.
		mapNoise = Noise.GenerateNoiseMap(
			map.width + Map.padding * 2,
			currentStageData.mapHeight + Map.sectorHeight * 2,
			1,
			noiseScale,
			noiseOctaves,
			noisePersistance,
			themeData.lacunarity,
			new Vector2()
		);

		// Starts the player one row above the bottom sector band. With map.height 60 and
		// sectorHeight 10 this is row 49, which falls in sector 4.
		RenderTerrains(map.height - (Map.sectorHeight + 1), currentStageData);
	}

	/// <summary>
	/// Makes the map data.
	/// </summary>
	/// <returns>The map data.</returns>
	/// <param name="currentStageData">Current stage data.</param>
	/// <param name="seed">Seed.</param>
	private void MakeMapData(StageModel currentStageData, string seed)
	{
		map = RepositoryManager.Instance.GetStageDataSet(currentStageData, seed, false);

		// Town and tutorial stages keep the loaded data unchanged. Every other stage type gets
		// enemies, shrines and one to two mushrooms per eligible sector. Adventure stages also get
		// coins and boxes first, and boss stages a gem per sector. Each placement needs a free
		// road tile, so tiles taken earlier are not available to later steps.
		if (currentStageData.stageType != StageType.town &&
			currentStageData.stageType != StageType.tutorial)
		{
			if (currentStageData.stageType == StageType.adventure)
			{
				AddGoldItemToObjectsData(currentStageData);
				AddBoxToObjectData(currentStageData);
			}

			AddEnemyToObjectsData(currentStageData);
			AddShrineToObjectsData(currentStageData);
			
			AddItemToObjectsData(currentStageData, "mushroom", 1, 2);

			if (currentStageData.stageType == StageType.boss)
			{
				AddItemToObjectsData(currentStageData, "gem", 1, 1);
			}
		}
	}

	/// <summary>
	/// Adds the gold item to objects data.
	/// </summary>
	/// <param name="stageData">Current stage data.</param>
	private void AddGoldItemToObjectsData(StageModel stageData)
	{
		// Integer division, so a height of 40 plus two bands of 10 gives 6 sectors. A remainder
		// row would not form a sector of its own.
		var sectorCount = (stageData.mapHeight + Map.sectorHeight * 2) / Map.sectorHeight;
		for (int i = 0; i < sectorCount; ++i)
		{
			// Draws 0 to 2 coins. The count is drawn for every sector, including those skipped
			// below.
			var randomCount = prng.Next(0, 3);
			for (int j = 0; j < randomCount;)
			{
				// The first sector and the last two sectors receive no coins. These checks sit
				// inside the loop, so they only run when the drawn count is above zero.
				if (i == sectorCount - 1)
				{
					break;
				}

				if (i == sectorCount - 2)
				{
					break;
				}

				if (i == 0)
				{
					break;
				}

				var randomX = prng.Next(0, stageData.mapWidth);
				// The row is picked within sector i. For example, sector 2 with sectorHeight 10
				// gives a row from 20 to 29.
				var randomY = i * Map.sectorHeight + prng.Next(0, Map.sectorHeight);

				// Only open terrain with a bare road object is accepted. j advances only on
				// success, so rejected draws are retried rather than counted.
				if (map.terrain[randomX, randomY] < (int) TileType.land && map.objects[randomX, randomY] == (int) TileType.road)
				{
					map.SetObjectData(new MapNode(randomX, randomY), MapObjectType.item);
					var objData = new ObjectProperty();
					objData.objectId = "coin_yellow";
					map.SetObjectPropertyToObjectPropertyDic(new MapNode(randomX, randomY), objData);
					j++;
				}
			}
		}
	}

	/// <summary>
	/// Adds the item to objects data.
	/// </summary>
	/// <param name="stageData">Current stage data.</param>
	private void AddItemToObjectsData(StageModel stageData, string objectId, int minNumber, int maxNumber)
	{
		var sectorCount = (stageData.mapHeight + Map.sectorHeight * 2) / Map.sectorHeight;
		for (int i = 0; i < sectorCount; ++i)
		{
			// The upper bound of Next is exclusive, so adding one makes maxNumber reachable.
			// Mushrooms (1, 2) draw 1 or 2, and gems (1, 1) always draw 1.
			var randomCount = prng.Next(minNumber, maxNumber + 1);
			
			for (int j = 0; j < randomCount;)
			{
				if (i == sectorCount - 1)
				{
					break;
				}

				if (i == sectorCount - 2)
				{
					break;
				}

				if (i == 0)
				{
					break;
				}

				var randomX = prng.Next(0, stageData.mapWidth);
				var randomY = i * Map.sectorHeight + prng.Next(0, Map.sectorHeight);

				if (map.terrain[randomX, randomY] < (int) TileType.land && map.objects[randomX, randomY] == (int) TileType.road)
				{
					map.SetObjectData(new MapNode(randomX, randomY), MapObjectType.item);
					var objData = new ObjectProperty();
					objData.objectId = objectId;
					map.SetObjectPropertyToObjectPropertyDic(new MapNode(randomX, randomY), objData);
					j++;
				}
			}
		}
	}

	/// <summary>
	/// Adds the box to object data.
	/// </summary>
	/// <param name="stageData">Current stage data.</param>
	private void AddBoxToObjectData(StageModel stageData)
	{
		var sectorCount = (stageData.mapHeight + Map.sectorHeight * 2) / Map.sectorHeight;
		for (int i = 0; i < sectorCount; ++i)
		{
			// Draws 0 to 3 boxes per sector. The first sector and the last two are skipped as in
			// the coin placement.
			var randomCount = prng.Next(0, 4);
			for (int j = 0; j < randomCount;)
			{
				if (i == sectorCount - 1)
				{
					break;
				}

				if (i == sectorCount - 2)
				{
					break;
				}

				if (i == 0)
				{
					break;
				}

				var randomX = prng.Next(0, stageData.mapWidth);
				var randomY = i * Map.sectorHeight + prng.Next(0, Map.sectorHeight);

				if (map.terrain[randomX, randomY] < (int) TileType.land && map.objects[randomX, randomY] == (int) TileType.road)
				{
					// Boxes are marked nonstandable, which makes their cells unwalkable in
					// CreatePathFindingGrid.
					map.SetObjectData(new MapNode(randomX, randomY), MapObjectType.nonstandable);
					var objData = new ObjectProperty();
					objData.objectId = "box_type" + prng.Next(1, 4);
					objData.objectId = "box_type1";
					map.SetObjectPropertyToObjectPropertyDic(new MapNode(randomX, randomY), objData);
					j++;
				}
			}
		}
	}

	/// <summary>
	/// Adds the enemy to objects data.
	/// </summary>
	/// <param name="stageData">Current stage data.</param>
	private void AddEnemyToObjectsData(StageModel stageData)
	{
		// The boss is always written at tile (4, 9) before any random placement. This step has no
		// terrain or object check, so it overwrites whatever was there.
		map.SetObjectData(new MapNode(4, 9), MapObjectType.enemy);
		ObjectProperty objData = new ObjectProperty();
		objData.objectId = stageData.boss;
		objData.objectType = MapObjectType.enemy;
		objData.generalParam1 = "boss";
		map.SetObjectPropertyToObjectPropertyDic(new MapNode(4, 9), objData);
		var sectorCount = (stageData.mapHeight + Map.sectorHeight * 2) / Map.sectorHeight;
		for (int i = 0; i < sectorCount; ++i)
		{
			// Unlike items, the enemy count is fixed per sector from the stage data. It still
			// applies only to the sectors between the first and the last two.
			var enemyCount = stageData.enemyCount;
			for (int j = 0; j < enemyCount;)
			{
				if (i == sectorCount - 1)
				{
					break;
				}

				if (i == sectorCount - 2)
				{
					break;
				}

				if (i == 0)
				{
					break;
				}

				var randomX = prng.Next(0, stageData.mapWidth);
				var randomY = i * Map.sectorHeight + prng.Next(0, Map.sectorHeight);

				if (map.terrain[randomX, randomY] < (int) TileType.land && map.objects[randomX, randomY] == (int) TileType.road)
				{
					map.SetObjectData(new MapNode(randomX, randomY), MapObjectType.enemy);
					var objData2 = new ObjectProperty();
					// The enemy kind is picked by a random value in [0, maxEnemyRangeValue) taken
					// from pm.currentStageData, not from the stageData argument.
					// pm.currentStageData must therefore be set before MakeMap runs.
					var randomEnemyRangeValue = prng.Next(0, pm.currentStageData.maxEnemyRangeValue);
					var enemyId = pm.currentStageData.GetEnemyIdUsingRangeValue(randomEnemyRangeValue);
					objData2.objectId = enemyId;
					objData2.objectType = MapObjectType.enemy;
					objData2.direction = Direction.Down;
					map.SetObjectPropertyToObjectPropertyDic(new MapNode(randomX, randomY), objData2);
					j++;
				}
			}
		}
	}

	/// <summary>
	/// Adds the shrine to objects data.
	/// </summary>
	/// <param name="stageData">Current stage data.</param>
	private void AddShrineToObjectsData(StageModel stageData)
	{
		// Tries to place up to three shrines in at most 50 draws. Rejected draws use up attempts,
		// so fewer than three shrines can result.
		var attemptCount = 0;
		var adventureShrineCount = 3;
		var currentShrineCount = 0;
		var shrineList = new List<MapNode>();
		while (currentShrineCount < adventureShrineCount)
		{
			if (attemptCount >= 50)
			{
				break;
			}

			attemptCount++;

			// x stays at least one column from each edge, and y stays inside the band between the
			// first and last sectors. This keeps the four neighbour checks below within the array.
			var randomX = prng.Next(1, stageData.mapWidth - 1);
			var randomY = prng.Next(Map.sectorHeight + 1, map.height - Map.sectorHeight - 1);

			if (shrineList.Count > 0)
			{
				var isOverlapped = false;
				for (int i = 0; i < shrineList.Count; ++i)
				{
					// Uses Manhattan distance. For a shrine at (4, 20), a draw at (7, 26) is 3 + 6
					// = 9 away and is rejected; any draw 10 or more away is allowed.
					var length = Mathf.Abs(shrineList[i].x - randomX) + Mathf.Abs(shrineList[i].y - randomY);
					if (length < 10)
					{
						isOverlapped = true;
						break;
					}
				}

				if (isOverlapped)
				{
					continue;
				}
			}

			// The tile and its four orthogonal neighbours must all be open road, so a shrine
			// always has free space on every side.
			if (map.terrain[randomX, randomY] < (int) TileType.land && map.objects[randomX, randomY] == (int) TileType.road &&
				map.terrain[randomX, randomY - 1] < (int) TileType.land && map.objects[randomX, randomY - 1] == (int) TileType.road &&
				map.terrain[randomX + 1, randomY] < (int) TileType.land && map.objects[randomX + 1, randomY] == (int) TileType.road &&
				map.terrain[randomX, randomY + 1] < (int) TileType.land && map.objects[randomX, randomY + 1] == (int) TileType.road &&
				map.terrain[randomX - 1, randomY] < (int) TileType.land && map.objects[randomX - 1, randomY] == (int) TileType.road)
			{
				map.SetObjectData(new MapNode(randomX, randomY), MapObjectType.nonstandable);
				var objData = new ObjectProperty();
				objData.objectId = "shrine";
				objData.objectType = MapObjectType.nonstandable;
				objData.direction = Direction.Down;
				map.SetObjectPropertyToObjectPropertyDic(new MapNode(randomX, randomY), objData);
				currentShrineCount++;

				shrineList.Add(new MapNode(randomX, randomY));
			}
		}
	}

	/// <summary>
	/// Makes the sector.
	/// </summary>
	/// <returns>The sector.</returns>
	/// <param name="stageData">Current stage data.</param>
	private void MakeSector(StageModel stageData)
	{
		// For each sector this creates a terrain, an objects and an enemy holder, each shifted by
		// -i * sectorHeight along x from map.topLeft.
		var sectorCount = (stageData.mapHeight + Map.sectorHeight * 2) / Map.sectorHeight;
		var top = map.topLeft;

		for (int i = 0; i < sectorCount; ++i)
		{
			var goHandlerTerrain = new GameObject();
			goHandlerTerrain.transform.SetParent(terrainWrapper);
			goHandlerTerrain.name = ("terrainsector_" + i);
			goHandlerTerrain.transform.position = (top + new Vector3(-i * Map.sectorHeight, 0f, 0f));
			// The lists and the dictionary are indexed by sector number, which holds only if they
			// start empty. A second call adds keys that already exist, and Dictionary.Add throws
			// for them.
			terrainSectorList.Add(goHandlerTerrain.transform);
			terrainSpawnedDictionary.Add(i, new List<GameObject>());

			var goHandlerObjects = new GameObject();
			goHandlerObjects.transform.SetParent(objectsWrapper);
			goHandlerObjects.name = ("objectssector_" + i);
			goHandlerObjects.transform.position = (top + new Vector3(-i * Map.sectorHeight, 0f, 0f));
			// Object and enemy holders start inactive. RenderTerrains turns them on when their
			// sector enters the visible window.
			goHandlerObjects.SetActive(false);
			objectsSectorList.Add(goHandlerObjects.transform);

			var goHandlerEnemy = new GameObject();
			goHandlerEnemy.transform.SetParent(enemyWrapper);
			goHandlerEnemy.name = ("enemysector_" + i);
			goHandlerEnemy.transform.position = (top + new Vector3(-i * Map.sectorHeight, 0f, 0f));
			goHandlerEnemy.SetActive(false);
			enemySectorList.Add(goHandlerEnemy.transform);
		}
	}

	/// <summary>
	/// Renders the terrains.
	/// </summary>
	/// <param name="playerPositionY">Player position y.</param>
	/// <param name="stageData">Current stage data.</param>
	public void RenderTerrains(int playerPositionY, StageModel stageData)
	{
		var sectorCount = (stageData.mapHeight + Map.sectorHeight * 2) / Map.sectorHeight;
		// Counts bands up from the bottom row, then flips this into a sector number from the top.
		// With map.height 60, sectorHeight 10 and row 49, this gives (60 - 49 - 1) / 10 = 1 and 6
		// - 1 - 1 = 4.
		var currentSectorPosition = (map.height - playerPositionY - 1) / Map.sectorHeight;
		var currentSectorY = sectorCount - 1 - currentSectorPosition;

		var sectorList = new List<int>();
		var renderSectorCount = 3;
		renderSectorCount = 2;
		// The window runs from two sectors above the current one to two below, so sector 4 of 6
		// gives 2 to 6, which the range check clips to 2 to 5.
		for (int i = currentSectorY - 2; i < currentSectorY + renderSectorCount + 1; ++i)
		{
			if (i >= 0 && i < sectorCount)
			{
				sectorList.Add(i);
			}
		}

		// The first call renders the whole window. Later calls only change the sectors that
		// entered or left it.
		if (renderedSectorArray == null)
		{
			RenderTerrains(sectorList.ToArray());
			renderedSectorArray = sectorList.ToArray();
		}
		else
		{
			var sectors = sectorList.ToArray();

			// Set difference in both directions. Moving from window {2, 3, 4, 5} to {0, 1, 2, 3,
			// 4} renders 0 and 1 and derenders 5, and leaves the shared sectors alone.
			var renderSector = sectors.Except(renderedSectorArray).ToArray();
			RenderTerrains(renderSector);

			var derenderSector = renderedSectorArray.Except(sectors).ToArray();
			DerenderTerrains(derenderSector);

			renderedSectorArray = sectorList.ToArray();
		}
	}

	/// <summary>
	/// Renders the terrains.
	/// </summary>
	/// <param name="sectorNumbers">Sector numbers.</param>
	private void RenderTerrains(int[] sectorNumbers)
	{
		for (int i = 0; i < sectorNumbers.Length; ++i)
		{
			var sectorNumber = sectorNumbers[i];
			RenderTerrain(sectorNumber, sectorNumber);
			// The holders are turned on before searching them. GetComponentsInChildren skips
			// inactive objects by default, so enemies under a disabled holder would not be found.
			objectsSectorList[sectorNumber].gameObject.SetActive(true);
			enemySectorList[sectorNumber].gameObject.SetActive(true);

			var enemies = enemySectorList[sectorNumber].GetComponentsInChildren<Enemy>();
			foreach (var enemy in enemies)
			{
				enemy.StartThink();
			}
		}
	}

	/// <summary>
	/// Derenders the terrains.
	/// </summary>
	/// <param name="sectorNumbers">Sector numbers.</param>
	private void DerenderTerrains(int[] sectorNumbers)
	{
		for (int i = 0; i < sectorNumbers.Length; ++i)
		{
			var sectorNumber = sectorNumbers[i];
			// Terrain blocks go back to the pool, while object and enemy holders are only hidden,
			// so their children keep their state until the sector returns.
			DerenderTerrain(sectorNumber);
			objectsSectorList[sectorNumber].gameObject.SetActive(false);
			enemySectorList[sectorNumber].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Renders the terrain.
	/// </summary>
	/// <param name="sectorNumber">Sector number.</param>
	/// <param name="sectorIndex">Sector index.</param>
	private void RenderTerrain(int sectorNumber, int sectorIndex)
	{
		var top = map.topLeft;
		var widthPadding = Map.padding;
		var theme = RepositoryManager.Instance.stageDictionary[GameManager.Instance.currentStageNumber].theme;

		// Covers the rows of this sector band and every column including the padding on both
		// sides.
		for (int sy = sectorNumber * Map.sectorHeight; sy < (sectorNumber + 1) * Map.sectorHeight; ++sy)
		{
			for (int sx = -widthPadding; sx < map.width + widthPadding; ++sx)
			{
				var spawnedPosition = new Vector3(sx + 0.5f, -0.5f, top.z - sy - 0.5f);

				// Columns inside the map use the terrain data. Padding columns always get a wall
				// block (see the else branch).
				if (sx >= 0 && sx < map.width)
				{
					if (map.terrain[sx, sy] == (int) TileType.cracktilestone)
					{
						// A cracktilestone tile becomes cracktile if anything in its 3 by 3 block
						// is off the map, water, shallow or wall. The change is written into
						// map.terrain, so it stays for later renders and for anything else that
						// reads the terrain.
						var isCracked = false;
						for (int x = sx - 1; x <= sx + 1; ++x)
						{
							for (int y = sy - 1; y <= sy + 1; ++y)
							{
								if (x < 0 || x >= map.width || y < 0 || y >= map.height)
								{
									isCracked = true;
									continue;
								}

								if (map.terrain[x, y] == (int) TileType.water || map.terrain[x, y] == (int) TileType.shallow)
								{
									isCracked = true;
									continue;
								}

								if (map.terrain[x, y] == (int) TileType.wall)
								{
									isCracked = true;
									continue;
								}
							}
						}

						if (isCracked)
						{
							map.terrain[sx, sy] = (int) TileType.cracktile;
						}
					}

					// The prefab is looked up by the stage theme's lowercase name and the terrain
					// value. The terrain value is read after the crack step, so a tile that has
					// become cracktile uses the cracktile prefab.
					var go = RepositoryManager.Instance.themeBlockDictionary[theme.ToString().ToLower()][map.terrain[sx, sy]];
					GameObject spawnedObject = null;
					// The two sector terms cancel when sectorNumber equals sectorIndex, as in the
					// call from RenderTerrains, so the noise row is sy and the column is shifted
					// by the padding.
					var noise = mapNoise[sx + widthPadding, sy - sectorNumber * Map.sectorHeight + sectorIndex * Map.sectorHeight];

					// Only walls are offset in height: they are lowered by 0.5 and raised by the
					// noise value, so wall tops vary. Other tiles stay at the base height.
					if (map.terrain[sx, sy] == (int) TileType.wall)
					{
						spawnedObject = ObjectPool.Spawn(go, spawnedPosition + new Vector3(0f, -0.5f + noise, 0f),
							Quaternion.identity);
					}
					else
					{
						spawnedObject = ObjectPool.Spawn(go, spawnedPosition + new Vector3(0f, 0f, 0f), 
							Quaternion.identity);
					}

					terrainSpawnedDictionary[sectorNumber].Add(spawnedObject);
					spawnedObject.transform.SetParent(terrainSectorList[sectorNumber]);

					if (map.terrain[sx, sy] == (int) TileType.cracktilestone)
					{
						var block = spawnedObject.GetComponent<Block>();
						block.mapNode = new MapNode(sx, sy);
						// Checkerboard shading: bright when sx and sy have the same parity. For
						// example, (2, 4) is bright and (3, 4) is dark.
						if ((sx % 2 == 1 && sy % 2 == 1) || (sx % 2 == 0 && sy % 2 == 0))
						{
							block.SetBlockTopBrightColor();
						}
						else
						{
							block.SetBlockTopDarkColor();
						}
					}

					if (map.terrain[sx, sy] == (int) TileType.water || map.terrain[sx, sy] == (int) TileType.shallow)
					{
						var waterBlock = spawnedObject.GetComponent<WaterBlock>();
						if (waterBlock != null)
						{
							// Chooses a water tile's shape from its four orthogonal water or
							// shallow neighbours. Neighbours off the map count as dry.
							var fillType = 0;
							var waterCount = 0;
							var isUp = false;
							var isRight = false;
							var isBottom = false;
							var isLeft = false;
							var direction = Direction.Up;
							// Row sy - 1 is the neighbour above, since rows increase downward in
							// world space.
							if (sy - 1 >= 0)
							{
								if (map.terrain[sx, sy - 1] == (int) TileType.water || map.terrain[sx, sy - 1] == (int) TileType.shallow)
								{
									waterCount++;
									isUp = true;
								}
							}

							if (sx + 1 < map.width)
							{
								if (map.terrain[sx + 1, sy] == (int) TileType.water || map.terrain[sx + 1, sy] == (int) TileType.shallow)
								{
									waterCount++;
									isRight = true;
								}
							}

							if (sy + 1 < map.height)
							{
								if (map.terrain[sx, sy + 1] == (int) TileType.water || map.terrain[sx, sy + 1] == (int) TileType.shallow)
								{
									waterCount++;
									isBottom = true;
								}
							}

							if (sx - 1 >= 0)
							{
								if (map.terrain[sx - 1, sy] == (int) TileType.water || map.terrain[sx - 1, sy] == (int) TileType.shallow)
								{
									waterCount++;
									isLeft = true;
								}
							}

						 	// The shape follows the number of wet neighbours: 0 gives Filled, 1
						 	// DeadEnd, 2 ThreeWay or Edge, 3 OneWayEmpty, and 4 Empty. The
						 	// direction starts as Up.
						 	if (waterCount == 0)
							{
								fillType = (int) FillType.Filled;
							}
							else if (waterCount == 1)
							{
								// With a single wet neighbour, the direction points toward it; a
								// lone upper neighbour keeps Up.
								if (isLeft)
								{
									direction = Direction.Left;
								}
								else if (isRight)
								{
									direction = Direction.Right;
								}
								else if (isBottom)
								{
									direction = Direction.Down;
								}

								fillType = (int) FillType.DeadEnd;
							}
							else if (waterCount == 2)
							{
								// A straight pair (up and down, or left and right) gives Right for
								// the horizontal case and Up for the vertical one.
								if ((isUp && isBottom) || (isRight && isLeft))
								{
									if (isRight)
									{
										direction = Direction.Right;
									}

									fillType = (int) FillType.ThreeWay;
								}
								else
								{
									// For a corner pair the direction is the first side of the
									// pair going clockwise: up and right give Up, right and down
									// give Right, down and left give Down, left and up give Left.
									if (isRight && !isUp)
									{
										direction = Direction.Right;
									}
									else if (isBottom && !isRight)
									{
										direction = Direction.Down;
									}
									else if (isLeft && !isBottom)
									{
										direction = Direction.Left;
									}

									fillType = (int) FillType.Edge;
								}
							}
							else if (waterCount == 3)
							{
								// With three wet neighbours the direction names the dry side; a
								// dry upper side keeps Up.
								if (!isRight)
								{
									direction = Direction.Right;
								}
								else if (!isBottom)
								{
									direction = Direction.Down;
								}
								else if (!isLeft)
								{
									direction = Direction.Left;
								}

								fillType = (int) FillType.OneWayEmpty;
							}
							else if (waterCount == 4)
							{
								fillType = (int) FillType.Empty;
							}

							waterBlock.Init(fillType, direction);
						}
					}
				}
				else
				{
					// Padding columns always use the theme's wall block with noise height, so the
					// map edges look like raised walls.
					var go = RepositoryManager.Instance.themeBlockDictionary[theme.ToString().ToLower()][(int) TileType.wall];
					var noise = mapNoise[sx + widthPadding, sy - sectorNumber * Map.sectorHeight + sectorIndex * Map.sectorHeight];
					var goSpawned2 = ObjectPool.Spawn(go, spawnedPosition + new Vector3(0f, -0.5f + noise, 0f),
						Quaternion.identity);
					terrainSpawnedDictionary[sectorNumber].Add(goSpawned2);
					goSpawned2.transform.SetParent(terrainSectorList[sectorNumber]);
				}
			}
		}
	}

	/// <summary>
	/// Derenders the terrain.
	/// </summary>
	/// <param name="sectorNumber">Sector number.</param>
	private void DerenderTerrain(int sectorNumber)
	{
		// Throws KeyNotFoundException for a sector that MakeSector never created.
		List<GameObject> list = terrainSpawnedDictionary[sectorNumber];
		foreach (var item in list)
		{
			ObjectPool.Recycle(item);
		}

		// Clearing the list lets the sector be rendered again later without its old, recycled
		// blocks still listed.
		list.Clear();
	}

	/// <summary>
	/// Raises the draw gizmos event.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (displayTerrainGizmos)
		{
			if (map != null)
			{
				if (map.terrain != null)
				{
					var top = map.topLeft;
					var widthPadding = Map.padding;

					for (int sy = 0; sy < map.height; ++sy)
					{
						for (int sx = -widthPadding; sx < map.width + widthPadding; ++sx)
						{
							if (sx >= 0 && sx < map.width)
							{
								// Cracktilestone cells are drawn black, other map cells white, and
								// padding columns cyan.
								Gizmos.color = (map.terrain[sx, sy] == (int) TileType.cracktilestone) ? Color.black : Color.white;
							}
							else
							{
								Gizmos.color = Color.cyan;
							}

							var spawnedPosition = new Vector3(sx + 0.5f, -0.5f, top.z - sy - 0.5f);
							Gizmos.DrawWireCube(spawnedPosition, Vector3.one);
						}
					}
				}
			}
		}

		if (displayObjectsGizmos)
		{
			if (map != null)
			{
				if (map.objects != null)
				{
					var top = map.topLeft;

					for (int sy = 0; sy < map.height; ++sy)
					{
						for (int sx = 0; sx < map.width; ++sx)
						{
							// Any object value other than road, item, craft or standable is drawn
							// as a blue cube, marking cells that block movement.
							if (map.objects[sx, sy] != (int) TileType.road
								&& map.objects[sx, sy] != (int) MapObjectType.item
								&& map.objects[sx, sy] != (int) MapObjectType.craft
								&& map.objects[sx, sy] != (int) MapObjectType.standable)
							{
								var spawnedPosition = new Vector3(sx + 0.5f, 0.5f, top.z - sy - 0.5f);
								Gizmos.color = Color.blue;
								Gizmos.DrawCube(spawnedPosition, Vector3.one * 0.8f);
							}
						}
					}
				}
			}
		}

		// Outlines the path-finding area from the world origin, in whatever gizmo colour was set
		// last.
		Gizmos.DrawWireCube(new Vector3(gridWorldSize.x / 2f, 0f, gridWorldSize.y / 2f),
			new Vector3(gridWorldSize.x, 1, gridWorldSize.y));

		if (grid != null)
		{
			if (displayPathFindingGizmos)
			{
				foreach (var node in grid)
				{
					// White marks walkable nodes and red unwalkable ones; the flyable flag is not
					// shown.
					Gizmos.color = node.walkable ? Color.white : Color.red;
					Gizmos.DrawCube(node.worldPosition, Vector3.one * 0.8f);
				}
			}
		}
	}

	/// <summary>
	/// Spawns the objects.
	/// </summary>
	/// <param name="stageData">Stage data.</param>
	public void SpawnObjects(StageModel stageData)
	{
		// Scans every tile and sends each enemy, item, nonstandable, standable or craft entry,
		// together with its stored property, to be spawned. Road and other values are skipped.
		for (int y = 0; y < map.height; ++y)
		{
			for (int x = 0; x < map.width; ++x)
			{
				if (map.objects[x, y] == (int) MapObjectType.enemy)
				{
					pm.em.SpawnEnemy(new MapNode(x, y), map.GetObjectPropertyFromObjectPropertyDic(new MapNode(x, y)),
						GameManager.Instance.GetGameDifficulty());
				}
				else if (map.objects[x, y] == (int) MapObjectType.item)
				{
					pm.om.SpawnObject(new MapNode(x, y), MapObjectType.item,
						map.GetObjectPropertyFromObjectPropertyDic(new MapNode(x, y)));
				}
				else if (map.objects[x, y] == (int) MapObjectType.nonstandable)
				{
					pm.om.SpawnObject(new MapNode(x, y), MapObjectType.nonstandable,
						map.GetObjectPropertyFromObjectPropertyDic(new MapNode(x, y)));
				}
				else if (map.objects[x, y] == (int) MapObjectType.standable)
				{
					pm.om.SpawnObject(new MapNode(x, y), MapObjectType.standable,
						map.GetObjectPropertyFromObjectPropertyDic(new MapNode(x, y)));
				}
				else if (map.objects[x, y] == (int) MapObjectType.craft)
				{
					var objectData = map.GetObjectPropertyFromObjectPropertyDic(new MapNode(x, y));
					// The craft's contents string must name an ItemType member. Enum.Parse throws
					// if it does not.
					var craftItemType = (ItemType) System.Enum.Parse(typeof(ItemType), objectData.contents);
					var nextStageData = RepositoryManager.Instance.stageDictionary[GameManager.Instance.nextBattleStageNumber];
					// The craft item's level comes from the next battle stage's difficulty clamped
					// to 1 to 10, so a difficulty of 14 uses 10. The chosen id is written back
					// onto the stored property.
					objectData.objectId = CraftManager.Instance.GetCraftItemId(craftItemType, Mathf.Clamp(nextStageData.difficulty, 1, 10));
					pm.om.SpawnObject(new MapNode(x, y), MapObjectType.craft, objectData);
				}
			}
		}
	}

	/// <summary>
	/// Spawns the objects from saved data.
	/// </summary>
	/// <param name="saveData">Save data.</param>
	public void SpawnObjects(SaveData saveData)
	{
		// Restores from saved entries instead of scanning the map, and uses the difficulty stored
		// in the save rather than the current one.
		foreach (var item in saveData.enemyData)
		{
			pm.em.SpawnEnemy(item.mapNode, item, saveData.gameDifficulty);
		}

		foreach (var item in saveData.objectData)
		{
			pm.om.SpawnObject(item);
		}
	}

	/// <summary>
	/// Gets the position from map node.
	/// </summary>
	/// <returns>The position from map node.</returns>
	/// <param name="mapNode">Map node.</param>
	public Vector3 GetPositionFromMapNode(MapNode mapNode)
	{
		// Centres the node in its tile, with z counting down from map.height. For example, with
		// height 60 node (3, 0) maps to (3.5, 0, 59.5).
		return new Vector3(mapNode.x + 0.5f, 0, map.height - mapNode.y - 0.5f);
	}
}
