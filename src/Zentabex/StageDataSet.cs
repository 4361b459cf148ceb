/*
 * Pairs one stage's terrain grid with its object grid; the constructor keeps the caller's arrays
 * rather than copies.
 */
using UnityEngine;

namespace Zentabex
{
	[System.Serializable]
	public class StageDataSet {

	    public int[,] terrainData;
	    public int[,] objectsData;


	   public StageDataSet(int[,] _terrainData, int[,] _objectsData)
	    {
	        terrainData = _terrainData;
	        objectsData = _objectsData;
	    }
	}
}
