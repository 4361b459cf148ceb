/*
 * Grid trap that hits tiles relative to its facing, either directly through the enemy manager or
 * by firing projectiles. InitRange fills range with offsets written for an Up-facing trap, and
 * GetAttackGrid turns them to the current direction and drops tiles that fall off the map. Start
 * blocks the trap's own tile for the fork, chop, arrow and fire types, and keeps the animator off
 * for 0.5 s plus delay. Attack, FireProjectile and the sight check all read mapNode and direction,
 * so the SetDirection helpers change where later hits land.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zentabex
{
	public class Trap : FieldThing
	{
		public string trapName;
		public string trapSound = "trapsound";
		public int attack;
		public float delay;
		public List<MapNode> range = new List<MapNode> ();
		public bool isKnockBack;
		public TrapType trapType;
		public int projectileRange;
		public Projectile projectile;
		public LayerMask attackMask;
		public Animator animator;

		public void Init (MapNode _grid, Direction _direction, float _delay)
		{
			// The tile is copied into the existing mapNode; SetDirection then turns the body and
			// sets direction.
			mapNode.x = _grid.x;
			mapNode.y = _grid.y;
			SetDirection (_direction);
			delay = _delay;
		}

		public void InitRange ()
		{
			// range is cleared first so repeated calls don't stack offsets. BasicMachine hits its
			// own tile, and Fork and Chop hit offset (0, −1). Any other type gets an empty range,
			// so Attack and FireProjectile then reach no tile.
			range.Clear ();

			if (trapType == TrapType.BasicMachine) {
				range.Add (new MapNode (0, 0));
			} else if (trapType == TrapType.ForkMachine) {
				range.Add (new MapNode (0, -1));
			} else if (trapType == TrapType.ChopMachine) {
				range.Add (new MapNode (0, -1));
			}
		}

		void Start ()
		{
			if (trapType == TrapType.ForkMachine ||
			    trapType == TrapType.ChopMachine ||
			    trapType == TrapType.ArrowLauncher ||
			    trapType == TrapType.FireLauncher) {

				SetTrapUnstandable ();
			}

			animator.enabled = false;
			// Invoke calls SetAnimatorEnable by name after 0.5 s plus delay, 1.5 s for a delay of
			// 1, so the method name must stay in step with this string.
			Invoke ("SetAnimatorEnable", 0.5f + delay);
		}

		void SetAnimatorEnable ()
		{
			animator.enabled = true;
		}

		public void Attack ()
		{
			List<MapNode> attackGrids = GetAttackGrid (direction, pm.mm.map);
			pm.em.AttackOnGrids (attackGrids, true, attack, direction, isKnockBack, trapName);
		}

		List<MapNode> GetAttackGrid (Direction _direction, Map map)
		{
			List<MapNode> _list = new List<MapNode> ();

			// Each offset is turned for the facing. With (0, −1) and a trap at (5,5), Up gives
			// (5,4), Right gives (6,5), Down gives (5,6) and Left gives (4,5).
			foreach (MapNode grid in range) {
				MapNode _grid = new MapNode (0, 0);

				if (_direction == Direction.Up) {
					_grid = new MapNode (mapNode.x + grid.x, mapNode.y + grid.y);
				} else if (_direction == Direction.Right) {
					_grid = new MapNode (mapNode.x - grid.y, mapNode.y + grid.x);
				} else if (_direction == Direction.Down) {
					_grid = new MapNode (mapNode.x - grid.x, mapNode.y - grid.y);
				} else if (_direction == Direction.Left) {
					_grid = new MapNode (mapNode.x + grid.y, mapNode.y - grid.x);
				}

				// Only tiles inside 0..width−1 and 0..height−1 are kept, so a trap at the map edge
				// can return fewer tiles or none.
				if (_grid.x >= 0 && _grid.x < map.width && _grid.y >= 0 && _grid.y < map.height) {
					_list.Add (_grid);
				}
			}

			return _list;
		}

		public void SetStandable (bool value)
		{
			pm.mm.map.SetObjectData (mapNode, value ? MapObjectType.standable : MapObjectType.nonstandable);
			pm.mm.map.UpdateGridValues (mapNode);
		}

		public void SetTrapUnstandable ()
		{
			SetStandable (false);
		}

		public void SetTrapStandable ()
		{
			SetStandable (true);
		}

		public void SetDirection (Direction _direction)
		{
			// Unlike the SetDirectionUp-style helpers below, this turns the body as well as
			// setting direction.
			Quaternion rotation = Quaternion.identity;

			if (_direction == Direction.Up) {
				rotation = Quaternion.Euler (0, 0, 0);
			} else if (_direction == Direction.Right) {
				rotation = Quaternion.Euler (0, 90, 0);
			} else if (_direction == Direction.Down) {
				rotation = Quaternion.Euler (0, 180, 0);
			} else if (_direction == Direction.Left) {
				rotation = Quaternion.Euler (0, 270, 0);
			}

			body.transform.rotation = rotation;
			direction = _direction;
		}

		/// <summary>
		/// Sets only the direction used by later attacks and projectiles; the body keeps its
		/// rotation.
		/// </summary>
		public void SetDirectionUp ()
		{
			direction = Direction.Up;
		}

		public void SetDirectionRight ()
		{
			direction = Direction.Right;
		}

		public void SetDirectionDown ()
		{
			direction = Direction.Down;
		}

		public void SetDirectionLeft ()
		{
			direction = Direction.Left;
		}

		void FireProjectile ()
		{
			List<MapNode> attackGrids = GetAttackGrid (direction, pm.mm.map);

			// One projectile is made per in-bounds attack tile, starting on that tile and heading
			// along direction with projectileRange. The release sound plays once per projectile
			// while the player is within 15 tiles.
			for (int i = 0; i < attackGrids.Count; i++) {
				Projectile _projectile = Instantiate (projectile);
				_projectile.Init (attackGrids [i], direction, 1, projectileRange, true, attackMask, trapName);

				if (IsPlayerInSight (15)) {
					SoundManager.Instance.Play ("bow_release");
				}
			}
		}

		bool IsPlayerInSight (int sight)
		{
			int dx = this.mapNode.x - pm.prm.player.mapNode.x;
			int dy = this.mapNode.y - pm.prm.player.mapNode.y;

			// This is Manhattan distance: a trap at (3,4) and a player at (5,9) are 2 + 5 = 7
			// apart, inside a sight of 15.
			return (Mathf.Abs (dx) + Mathf.Abs (dy) <= sight);
		}

		public void PlayTrapSound ()
		{
			// trapSound plays only when the player is within 15 tiles and the sound name is not
			// empty.
			if (IsPlayerInSight (15) && trapSound.Equals (string.Empty) == false) {
				SoundManager.Instance.Play (trapSound);
			}
		}
	}
}
