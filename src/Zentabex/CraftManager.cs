/*
 * Keeps one craft manager that survives scene loads, and picks a random item id for an item type
 * and a difficulty. The pick comes from RepositoryManager's item-value lookup, keyed first by type
 * and then by difficulty. MaterialSet pairs a material id with a quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYNONEX;
using UnityEngine;

namespace Zentabex
{
	public class CraftManager : MonoBehaviour
	{
		private static CraftManager _instance;

		public CraftManager ()
		{
		}

		public static CraftManager Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<CraftManager> ();
					DontDestroyOnLoad (_instance.gameObject);
				}

				return _instance;
			}
		}

		void Awake ()
		{
			// The first instance to wake is kept across scenes; any later copy destroys its own
			// game object, so Instance keeps pointing at the first.
			if (_instance == null) {
				DontDestroyOnLoad (gameObject);
				_instance = this;
			} else if (_instance != this) {
				Destroy (gameObject);
			}
		}

		public void Init ()
		{
			Debug.Log ("Craft Manager Init");
		}

		public string GetCraftItemId (ItemType itemType, int difficulty)
		{
			// Difficulty is pinned to 1..10 before the lookup, so 0 becomes 1 and 14 becomes 10; a
			// missing key in either dictionary level throws.
			difficulty = Mathf.Clamp (difficulty, 1, 10);

			List<string> itemIdList = RepositoryManager.Instance.itemValueDictionary [itemType] [difficulty];
			 
			// The integer Range excludes its upper bound, so a list of 3 ids yields index 0, 1 or
			// 2.
			int index = UnityEngine.Random.Range (0, itemIdList.Count);

			return itemIdList [index];
		}
	}

	[Serializable]
	public class MaterialSet
	{
		public string materialId;
		public int quantity;

		public MaterialSet (string materialId, int quantity)
		{
			this.materialId = materialId;
			this.quantity = quantity;
		}
	}
}
