/*
 * Serializable stat block for one enemy kind. It holds combat numbers, movement, rotation, attack
 * and weapon types, knock-back and shield flags, and reward data. The constructor fills the stats
 * and flags but leaves item, itemRangeList and maxItemRangeValue at null and 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
	[Serializable]
	public class EnemyModel
	{
		public int order;
		public string enemyId;
		public string enemyName;
		public int attack;
		public int hp;
		public int defense;
		public int sight;
		public EnemyMovementType movementType;
		public EnemyRotationType rotationType;
		public EnemyAttackType attackType;
		public bool isFloating;
		/// <summary>
		/// The constructor overwrites this true default with its own argument.
		/// </summary>
		public bool isKnockBackable = true;
		public bool isKnockBackAttack;
		public bool hasDirection;
		public bool hasShield;
		public EnemyWeaponType weaponType;
		public int exp;
		public int rewardRatio;
		public List<StageItemSet> item;
		public List<ItemRange> itemRangeList;
		public int maxItemRangeValue;

		/// <summary>
		/// Parameter order differs from field order: defense comes before hp, followed by exp,
		/// sight and rewardRatio, then the four type enums and the five flags. Positional calls
		/// must follow this list.
		/// </summary>
		public EnemyModel (
			int order,
			string enemyId,
			string enemyName,
			int attack,
			int defense,
			int hp,
			int exp,
			int sight,
			int rewardRatio,

			EnemyAttackType attackType,
			EnemyMovementType movementType,
			EnemyRotationType rotationType,
			EnemyWeaponType weaponType,

			bool isFloating,
			bool isKnockBackable,
			bool isKnockBackAttack,
			bool hasDirection,
			bool hasShield)
		{
			this.order = order;
			this.enemyId = enemyId;
			this.enemyName = enemyName;
			this.attack = attack;
			this.defense = defense;
			this.hp = hp;
			this.exp = exp;
			this.sight = sight;
			this.rewardRatio = rewardRatio;
			this.attackType = attackType;
			this.movementType = movementType;
			this.rotationType = rotationType;
			this.weaponType = weaponType;
			this.isFloating = isFloating;
			this.isKnockBackable = isKnockBackable;
			this.isKnockBackAttack = isKnockBackAttack;
			this.hasDirection = hasDirection;
			this.hasShield = hasShield;
		}
	}
}
