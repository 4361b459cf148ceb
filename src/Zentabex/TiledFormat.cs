/*
 * Plain serializable data classes. BlockInfo pairs a tile id with a block name. TiledMap, Layer
 * and TiledObject hold map size, layers with tile data or objects, and per-object position and
 * properties, so they can be filled by deserialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
	[System.Serializable]
	public class BlockInfo {
		public int tileId;
		public string blockName;

		public BlockInfo(int _tileId, string _blockName)
		{
			this.tileId = _tileId;
			this.blockName = _blockName;
		}
	}
}

namespace SYNONEX 
{
	[System.Serializable]
	public class TiledMap
	{
		public int height;
		public int width;
		public int tilewidth;
		public int tileheight;
		public int version;
		public Orientation orientation;
		public int nextobjectid;
		public List<Layer> layers;
	}
	
	[System.Serializable]
	public class Layer
	{
		public string name;
		public int width;
		public int height;
		public int layerdepth;
		public bool visible;
		public float opacity;
		public LayerType type;
		public List<int> data;
		public List<TiledObject> objects;
	}
	
	[System.Serializable]
	public class TiledObject
	{
		public int gid;
		public int id;
		public int height;
		public int width;
		public bool visible;
		public int x;
		public int y;
		public ObjectProperty properties;

		/// <summary>
		/// Integer division turns x and y into a column and a row, with the row shifted down by
		/// one, and the index is row times 10 plus column. For example, x 30 and y 36 give column 2
		/// and row 2, so index 22.
		/// </summary>
		public int index {
			get {
				int column = x / 12;
				int row = (y / 12) - 1;	// index는 0부터 시작하므로 타일좌표 - 1

				return (row * 10) + column;
			}
		}
	}
}
