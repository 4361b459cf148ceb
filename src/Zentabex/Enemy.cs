/*
 * Drives one grid-based enemy: a coroutine loop called Think checks the player against weapon
 * range, sight radius and Manhattan distance each step and picks attacking, turning or asking
 * PathRequestManager for a path, according to the movement and rotation types in data. OnPathFound
 * takes only the first node of each returned path, marks the map occupancy for it and starts the
 * move. OnCharacterMoveComplete restarts Think, so moving and thinking alternate. TakeDamage
 * settles shield, evasion, death, knockback and the health HUD before passing damage to the base
 * class. Once the dead flag is set, Update tears the enemy down and deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Pathfinding;
using SYNONEX;

namespace Zentabex
{
	public class Enemy : LivingEntity
	{
		/// <summary>
		/// Renderers under body that are not on a ParticleSystem; the damage flash swaps only
		/// these, leaving particle effects alone.
		/// </summary>
		private Renderer[] bodyRenderer;
		/// <summary>
		/// Per-renderer copies of the starting materials, taken in Awake, that DamageEffectCo puts
		/// back after the flash.
		/// </summary>
		private Material[] bodyMaterial;
        public Material damagedMaterial;
        public Material originalMaterial;

        public Animator animator;
        public EnemyModel data;
        public Entity mapNodeTarget;
        public EnemyWeaponModel weapon;
        public MapNode[] path;
        /// <summary>
        /// Index into path where gizmo drawing starts; OnPathFound resets it to 0.
        /// </summary>
        private int targetIndex;

        /// <summary>
        /// Object id of the item spawned on this enemy's cell when it is destroyed; null or empty
        /// spawns nothing.
        /// </summary>
        public string contents;
        public bool isBoss;
        public HealthHUD healthHUD;
        public Vector3 hudOffset;

        public delegate void DeathAction(string message);

        /// <summary>
        /// Raised from Die with "boss" or "enemy", chosen by isBoss.
        /// </summary>
        public event DeathAction OnDeath;

        public ParticleSystem deathEffect;
        public ParticleSystem shieldBreakEffect;

        public Projectile bowProjectile;
        public LayerMask attackMask;
        
        /// <summary>
        /// Attacks set animator.speed to 1 / attackDuration, so 0.5 plays the attack animation at
        /// double speed.
        /// </summary>
        public float attackDuration = 1.0f;
        /// <summary>
        /// Seconds Think waits between decisions.
        /// </summary>
        public float stepTime = 1.0f;
        public AttackEffect attackEffect;

        /// <summary>
        /// Sight result from the last IsPlayerInSight call; Think compares it with a fresh result
        /// to spot the moment the player comes into sight.
        /// </summary>
        private bool isPlayerInSight;
        public Transform exclamationPrefab;
        
        public string attackSound = "enemy_attack";
        public string damageSound = "enemy_damage";
        public string deathSound = "enemy_death";
        public string moveSound = "enemy_move";

        /// <summary>
        /// Sector row band the enemy is parented under, computed as mapNode.y / Map.sectorHeight.
        /// </summary>
        private int currentSectorIndex;

        /// <summary>
        /// Handle of the running Think coroutine, so StartThink can stop an earlier copy before
        /// starting a new one.
        /// </summary>
        private Coroutine thinkCoroutine;

        private void Awake()
        {
            // Reads bodyRenderer[0] further down, so body needs at least one renderer that is not
            // on a particle system.
            Renderer[] renderers = body.GetComponentsInChildren<Renderer>();
            List<Renderer> renderList = new List<Renderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].gameObject.GetComponent<ParticleSystem>() == null)
                {
                    renderList.Add(renderers[i].GetComponent<Renderer>());
                }
            }

            bodyRenderer = renderList.ToArray();
            originalMaterial = bodyRenderer[0].material;
            bodyMaterial = new Material[bodyRenderer.Length];

            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                // A new Material per renderer keeps a copy of the starting material that
                // DamageEffectCo can restore after assigning damagedMaterial.
                bodyMaterial[i] = new Material(bodyRenderer[i].material);
            }
        }

        private void Start()
        {
            // A random delay of 0 to 1 second staggers the first Think of each enemy so their
            // steps do not all land on the same frame.
            Invoke("StartThink", Random.Range(0f, 1f));
        }

        private void OnEnable()
        {
            
        }

        private void OnDisable()
        {
            // Deactivating the object, which DestroyEnemy does, ends up here and stops the Think
            // loop.
            StopThink();
        }

        public void StartThink()
        {
            // Invoke or OnCharacterMoveComplete can fire after the object was switched off;
            // starting a coroutine on an inactive object is not allowed, so this returns early.
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("enemy is inactive so skip StartThink()");
                return;
            }

            if (thinkCoroutine != null)
            {
                StopCoroutine(thinkCoroutine);
            }
            // Started by name so StopThink can stop it with StopCoroutine("Think").
            thinkCoroutine = StartCoroutine("Think");
        }

        public void StopThink()
        {
            StopCoroutine("Think");
            thinkCoroutine = null;
        }

        // Update is called once per frame
        void Update ()
		{
            // The dead flag is read every frame; DestroyEnemy deactivates the object, so this
            // teardown runs once.
            if (dead)
            {
                DestroyEnemy();
            }
        }

        /// <summary>
        /// data must already be assigned, since the weapon is built from data.weaponType and
        /// data.attack.
        /// </summary>
        public void Init(MapNode grid, Direction _direction, Entity playerEntity, string contents)
		{
			Init(grid, _direction);

            mapNodeTarget = playerEntity;

            weapon = new EnemyWeaponModel(data.weaponType, data.attack);
            // InitRange fills weapon.range, which IsPlayerInRange and GetAttackGrid read on every
            // step.
            weapon.InitRange();

            this.contents = contents;

            // Integer division buckets the starting row into a sector; if sectorHeight were 10,
            // row 23 gives sector 2.
            currentSectorIndex = grid.y / Map.sectorHeight;
        }

        /// <summary>
        /// One decision per pass, then a wait of stepTime; the loop ends when this enemy dies, the
        /// stage is cleared or the player dies.
        /// </summary>
        IEnumerator Think ()
		{
			while (!dead && !pm.isStageCleared && !pm.prm.isPlayerDead)
			{
                // In weapon range and facing the player, the enemy attacks at once. If it faces
                // elsewhere, turnandmove turns at half rotation time and attacks in the same step,
                // while turnthenmove only turns and attacks on a later step.
                if (IsPlayerInRange(weapon, direction, pm.mm.map))
                {
                    if (GetAttackDirection() == direction)
                    {
                        animator.speed = 1.0f / attackDuration;
                        // Bow uses the "bow" trigger, the other listed weapons use "attack", and
                        // none fires no trigger, though AttackEffect still runs.
                        if (data.weaponType == EnemyWeaponType.fist)
                        {
                            animator.SetTrigger("attack");
                        }
                        else if (data.weaponType == EnemyWeaponType.spear)
                        {
                            animator.SetTrigger("attack");
                        }
                        else if (data.weaponType == EnemyWeaponType.firebreath)
                        {
                            animator.SetTrigger("attack");
                        }
                        else if (data.weaponType == EnemyWeaponType.longsword)
                        {
                            animator.SetTrigger("attack");
                        }
                        else if (data.weaponType == EnemyWeaponType.bow)
                        {
                            animator.SetTrigger("bow");
                        }
                        AttackEffect();
                    }
                    else
                    {
                        if (data.rotationType == EnemyRotationType.turnandmove)
                        {
                            RotateBody(GetAttackDirection(), rotationDuration * 0.5f, data.hasDirection);
                            animator.speed = 1.0f / attackDuration;
                            if (data.weaponType == EnemyWeaponType.fist)
                            {
                                animator.SetTrigger("attack");
                            }
                            else if (data.weaponType == EnemyWeaponType.spear)
                            {
                                animator.SetTrigger("attack");
                            }
                            else if (data.weaponType == EnemyWeaponType.firebreath)
                            {
                                animator.SetTrigger("attack");
                            }
                            else if (data.weaponType == EnemyWeaponType.longsword)
                            {
                                animator.SetTrigger("attack");
                            }
                            else if (data.weaponType == EnemyWeaponType.bow)
                            {
                                animator.SetTrigger("bow");
                            }
                            AttackEffect();
                        }
                        else if (data.rotationType == EnemyRotationType.turnthenmove)
                        {
                            RotateBody(GetAttackDirection(), rotationDuration, data.hasDirection);
                        }
                    }
                }
                else
                {
                    // Out of range: the sight check runs first so the exclamation appears only on
                    // the step the player enters sight.
                    bool isPlayerNearOld = isPlayerInSight;
                    bool isPlayerNearNew = IsPlayerInSight(data.sight);
                    if(!isPlayerNearOld && isPlayerNearNew)
                    {
                        MakeExclamation();
                    }

                    if (isPlayerNearNew)
                    {
                        if (data.movementType == EnemyMovementType.trace)
                        {
                            // Adjacent by Manhattan distance 1: the enemy turns toward the player
                            // instead of pathing. With turnandmove it also attacks here, without
                            // going through IsPlayerInRange.
                            if (GetDistanceBetweenEnemyAndPlayer() == 1)
                            {
                                if (data.rotationType == EnemyRotationType.turnandmove)
                                {
                                    RotateBody(GetAttackDirection(), rotationDuration * 0.5f, data.hasDirection);
                                    animator.speed = 1.0f / attackDuration;
                                    if (data.weaponType == EnemyWeaponType.fist)
                                    {
                                        animator.SetTrigger("attack");
                                    }
                                    else if (data.weaponType == EnemyWeaponType.spear)
                                    {
                                        animator.SetTrigger("attack");
                                    }
                                    else if (data.weaponType == EnemyWeaponType.firebreath)
                                    {
                                        animator.SetTrigger("attack");
                                    }
                                    else if (data.weaponType == EnemyWeaponType.longsword)
                                    {
                                        animator.SetTrigger("attack");
                                    }
                                    else if (data.weaponType == EnemyWeaponType.bow)
                                    {
                                        animator.SetTrigger("bow");
                                    }
                                    AttackEffect();
                                }
                                else if (data.rotationType == EnemyRotationType.turnthenmove)
                                {
                                    RotateBody(GetAttackDirection(), rotationDuration, data.hasDirection);
                                }
                            }
                            else
                            {
                                // The path comes back through OnPathFound, which moves one node
                                // per request.
                                PathRequestManager.RequestPath(mapNode, mapNodeTarget.mapNode, OnPathFound, data.isFloating);
                            }
                        }
                        else if (data.movementType == EnemyMovementType.hold)
                        {
                            // Hold enemies never request a path; they only turn to face an
                            // adjacent player.
                            if (GetDistanceBetweenEnemyAndPlayer() == 1)
                            {
                                RotateBody(GetAttackDirection(), rotationDuration, data.hasDirection);
                            }
                        }
                        else if (data.movementType == EnemyMovementType.escape)
                        {
                            MapNode node = GetEscapeMapNode();
                            PathRequestManager.RequestPath(mapNode, node, OnPathFound, data.isFloating);
                        }
                        else if (data.movementType == EnemyMovementType.teleport)
                        {

                        }
                        else if (data.movementType == EnemyMovementType.random)
                        {
                            MapNode node = GetRandomMapNode();
                            PathRequestManager.RequestPath(mapNode, node, OnPathFound, data.isFloating);
                        }
                        else if (data.movementType == EnemyMovementType.pattern1)
                        {

                        }
                        else if (data.movementType == EnemyMovementType.pattern2)
                        {

                        }
                    }
                }

                yield return new WaitForSeconds(stepTime);
			}
		}

		/// <summary>
		/// Only path[0] is acted on, and the whole path is kept for OnDrawGizmos. A result that
		/// arrives while the enemy is already moving or dead is dropped.
		/// </summary>
		public void OnPathFound(MapNode[] newPath, bool pathSuccessful)
		{
			if (!isCharacterMoving && pathSuccessful && !dead)
			{
				path = newPath;
				targetIndex = 0;

				if (path.Length > 0)
				{
                    Direction lookDirection = direction;
                    Direction pathDirection = Direction.Up;

                    // The step direction comes from whichever coordinate stays the same; y grows
                    // downward, so a larger y is Down. A diagonal first node matches neither test
                    // and leaves pathDirection as Up.
                    if (mapNode.x == newPath[0].x)
                    {
                        if (mapNode.y < newPath[0].y)
                        {
                            pathDirection = Direction.Down;
                        }
                        else
                        {
                            pathDirection = Direction.Up;
                        }
                    }
                    else if (mapNode.y == newPath[0].y)
                    {
                        if (mapNode.x < newPath[0].x)
                        {
                            pathDirection = Direction.Right;
                        }
                        else
                        {
                            pathDirection = Direction.Left;
                        }
                    }

                    // 적이 움직이려 한다면
                    if (data.rotationType == EnemyRotationType.turnandmove)
                    {
                        // The target cell is checked again here because the map may have changed
                        // since the path was computed.
                        if (!IsMovableMapNode(path[0]))
                        {
                            return;
                        }

                        // Occupancy moves before the animation starts, so other enemies see the
                        // destination as taken and the old cell as empty during the move.
                        pm.mm.map.SetObjectData(path[0], MapObjectType.enemy);
                        pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                        pm.mm.map.UpdateGridValues(path[0]);
                        pm.mm.map.UpdateGridValues(mapNode);
                        RotateBody(pathDirection, rotationDuration * 0.5f, data.hasDirection);
                        MoveEnemy(mapNode, path[0]);
                    }
                    else if (data.rotationType == EnemyRotationType.turnthenmove)
                    {
                        // turnthenmove spends the call on turning when the facing is wrong; the
                        // move happens on a later path result once lookDirection matches.
                        if(lookDirection != pathDirection)
                        {
                            RotateBody(pathDirection, rotationDuration, data.hasDirection);
                        }
                        else
                        {
                            if (!IsMovableMapNode(path[0]))
                            {
                                return;
                            }

                            pm.mm.map.SetObjectData(path[0], MapObjectType.enemy);
                            pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                            pm.mm.map.UpdateGridValues(path[0]);
                            pm.mm.map.UpdateGridValues(mapNode);
                            MoveEnemy(mapNode, path[0]);
                        }
                    }
                }
			}
		}

		public void OnDrawGizmos()
		{
			if (path != null)
			{
				// Draws from the current position to path[targetIndex], then from each node to the
				// next.
				for (int i = targetIndex; i < path.Length; i ++)
				{
					Gizmos.color = Color.black;
					if (i == targetIndex)
					{
						Gizmos.DrawLine (transform.position, pm.mm.GetPositionFromMapNode(path[i]));
					}
					else
					{
						Gizmos.DrawLine (pm.mm.GetPositionFromMapNode(path[i - 1]), pm.mm.GetPositionFromMapNode(path[i]));
					}
				}
			}
		}

        public void Attack()
        {
            // The attack sound plays even for weapon type none.
            if (!attackSound.Equals(string.Empty))
            {
                SoundManager.Instance.Play(attackSound);
            }

            if(data.weaponType == EnemyWeaponType.none)
            {
                return;
            }

            // 활일경우
            if(data.weaponType == EnemyWeaponType.bow)
            {
                FireProjectile();
                return;
            }

            // 그리드 구함
            List<MapNode> attackGrid = GetAttackGrid(weapon, direction, pm.mm.map);
            // Every cell from GetAttackGrid is handed to the enemy manager with this enemy's
            // attack value, facing, knockback flag and name.
            pm.em.AttackOnGrids(attackGrid, true, data.attack, direction, data.isKnockBackAttack, data.enemyName);
        }

        private void FireProjectile()
        {
            SoundManager.Instance.Play("bow_release");

            // The projectile starts on the cell ahead, or on the enemy's own cell when that cell
            // is off the map.
            MapNode grid = GetInteractionGrid(direction, pm.mm.map);
            Projectile projectile = Instantiate(bowProjectile);
            if (projectile != null)
            {
                projectile.Init(grid, direction, data.attack, 3, true, attackMask, data.enemyName);
            }
        }

        /// <summary>
        /// Up is y - 1 and Down is y + 1. A neighbour off the map falls back to the enemy's own
        /// node, so the result is always in bounds.
        /// </summary>
        public MapNode GetInteractionGrid(Direction _direction, Map map)
        {
            MapNode node = new MapNode(0, 0);

            if (_direction == Direction.Up)
            {
                node = new MapNode(mapNode.x, mapNode.y - 1);
            }
            else if (_direction == Direction.Right)
            {
                node = new MapNode(mapNode.x + 1, mapNode.y);
            }
            else if (_direction == Direction.Down)
            {
                node = new MapNode(mapNode.x, mapNode.y + 1);
            }
            else if (_direction == Direction.Left)
            {
                node = new MapNode(mapNode.x - 1, mapNode.y);
            }

            if (0 <= node.x && node.x < map.width && 0 <= node.y && node.y < map.height)
            {
                return node;
            }
            else
            {
                return mapNode;
            }
        }

        /// <summary>
        /// Range offsets are given for facing Up and rotated for other facings. Offset (0,-1), one
        /// cell ahead facing Up, maps to (x+1,y) for Right, (x,y+1) for Down and (x-1,y) for Left.
        /// Cells are checked in range order: a nonstandable cell seen before the player returns
        /// false, and the first player cell returns true.
        /// </summary>
        bool IsPlayerInRange(EnemyWeaponModel _weapon, Direction _direction, Map map)
        {
            foreach (MapNode item in _weapon.range)
            {
                MapNode node = new MapNode(0, 0);
                if (_direction == Direction.Up)
                {
                    node = new MapNode(mapNode.x + item.x, mapNode.y + item.y);
                }
                else if (_direction == Direction.Right)
                {
                    node = new MapNode(mapNode.x - item.y, mapNode.y + item.x);
                }
                else if (_direction == Direction.Down)
                {
                    node = new MapNode(mapNode.x - item.x, mapNode.y - item.y);
                }
                else if (_direction == Direction.Left)
                {
                    node = new MapNode(mapNode.x + item.y, mapNode.y - item.x);
                }

                if (0 <= node.x && node.x < map.width && 0 <= node.y && node.y < map.height)
                {
                    if(pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.nonstandable)
                    {
                        return false;
                    }
                    else if(pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.player)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Manhattan distance against sight: enemy (3,3) and player (5,6) give 2 + 3 = 5, which is
        /// in sight for sight 5. The result is also stored in isPlayerInSight, so any caller
        /// changes what Think compares against next step.
        /// </summary>
        bool IsPlayerInSight(int sight)
        {
            int distanceX = mapNode.x - mapNodeTarget.mapNode.x;
            int distanceY = mapNode.y - mapNodeTarget.mapNode.y;

            isPlayerInSight = (Mathf.Abs(distanceX) + Mathf.Abs(distanceY)) <= sight;

            return isPlayerInSight;
        }

        int GetDistanceBetweenEnemyAndPlayer()
        {
            int distanceX = mapNode.x - mapNodeTarget.mapNode.x;
            int distanceY = mapNode.y - mapNodeTarget.mapNode.y;

            return Mathf.Abs(distanceX) + Mathf.Abs(distanceY);
        }

        /// <summary>
        /// The axis with the larger gap wins and ties go vertical. Enemy (5,5) with player (7,4)
        /// gives dx -2, dy 1, so Right; with player (6,3) it gives dx -1, dy 2, so Up. dx = 0 takes
        /// the else branch and equal positions give Down.
        /// </summary>
        Direction GetAttackDirection()
        {
            int distanceX = mapNode.x - mapNodeTarget.mapNode.x;
            int distanceY = mapNode.y - mapNodeTarget.mapNode.y;

            if(distanceX < 0)
            {
                if(Mathf.Abs(distanceX) > Mathf.Abs(distanceY))
                {
                    return Direction.Right;
                }
                else
                {
                    if(distanceY > 0)
                    {
                        return Direction.Up;
                    }
                    else
                    {
                        return Direction.Down;
                    }
                }
            }
            else
            {
                if (Mathf.Abs(distanceX) > Mathf.Abs(distanceY))
                {
                    return Direction.Left;
                }
                else
                {
                    if (distanceY > 0)
                    {
                        return Direction.Up;
                    }
                    else
                    {
                        return Direction.Down;
                    }
                }
            }
        }

        /// <summary>
        /// A knockback move skips the "move" trigger; normal moves scale the animator so the move
        /// animation lasts moveDuration.
        /// </summary>
        public void MoveEnemy(MapNode beforeMapNode, MapNode afterMapNode, bool isKnockBack = false, bool executeCallback = false)
        {
            if(!isKnockBack)
            {
                animator.speed = 1.0f / moveDuration;
                animator.SetTrigger("move");
            }

            MoveCharacter(afterMapNode.x, afterMapNode.y, false, isKnockBack, executeCallback);
        }

        public override void OnCharacterMoveCompleteAlways()
        {
            // Crossing a sector boundary reparents the enemy under that sector's container in
            // enemySectorList.
            int nextSectorIndex = mapNode.y / Map.sectorHeight;
            if(currentSectorIndex != nextSectorIndex)
            {
                currentSectorIndex = nextSectorIndex;

                gameObject.transform.SetParent(pm.mm.enemySectorList[currentSectorIndex]);
            }

            // Attacks and moves change animator.speed, so it goes back to 1 after each move.
            animator.speed = 1.0f;

            SoundManager.Instance.Play(moveSound);
        }

        public override void OnCharacterMoveComplete()
        {
            // Think is restarted once each move finishes, which ties the next decision to the end
            // of the move.
            StartThink();
        }

        public override void OnCharacterRotateComplete()
        {
            
        }

        /// <summary>
        /// The cell tested is path[0]. Walking enemies need terrain below land and floating enemies
        /// terrain below wall, and the object there must be empty, standable or item.
        /// </summary>
        bool IsMovableMapNode(MapNode _mapNode)
        {
            Map map = pm.mm.map;

            int terrainType = map.terrain[path[0].x, path[0].y];
            int minTerrainType;
            if (data.isFloating == false)
            {
                minTerrainType = (int)TileType.land;
            }
            else
            {
                minTerrainType = (int)TileType.wall;
            }

            if (terrainType < minTerrainType)
            {
                if (map.objects[path[0].x, path[0].y] == (int)MapObjectType.empty // 이동하려는 맵오브젝트가 길이라면
                    || map.objects[path[0].x, path[0].y] == (int)MapObjectType.standable
                    || map.objects[path[0].x, path[0].y] == (int)MapObjectType.item
                    )
                {
                    return true;
                }
            }

            return false;
        }

        MapNode GetEscapeMapNode()
        {
            Map map = pm.mm.map;

            MapNode enemyMapNode = mapNode;
            MapNode targetMapNode = mapNodeTarget.mapNode;

            // The player's position mirrored through the enemy: enemy (4,4) and player (6,5) give
            // (2,3), the point pointing away from the player.
            MapNode directionMapNode = new MapNode(enemyMapNode.x + (enemyMapNode.x - targetMapNode.x), enemyMapNode.y + (enemyMapNode.y - targetMapNode.y));

            int radius = 1;
            int i, j;
            MapNode escapeMapNode;

            while (true)
            {
                // Scans square rings of growing radius around that point, skipping interior cells,
                // so the centre itself is never tested. Rows go top to bottom and columns left to
                // right, and the first passing cell is returned.
                for (i = -radius; i <= radius; i++)
                {
                    for (j = -radius; j <= radius; j++)
                    {
                        if (i != radius && i != -radius && j != radius && j != -radius)
                        {
                            continue;
                        }

                        int nextX = directionMapNode.x + j;
                        int nextY = directionMapNode.y + i;

                        escapeMapNode = new MapNode(directionMapNode.x + j, directionMapNode.y + i);

                        // x and y must be strictly above 0, so row 0 and column 0 are never
                        // chosen. The terrain test uses land even for floating enemies.
                        if (0 < escapeMapNode.x && escapeMapNode.x < map.width && 0 < escapeMapNode.y && escapeMapNode.y < map.height
                            && map.terrain[nextX, nextY] < (int)TileType.land)
                        {
                            if (map.objects[nextX, nextY] == (int)MapObjectType.empty
                                || map.objects[nextX, nextY] == (int)MapObjectType.standable)
                            {
                                return escapeMapNode;
                            }
                            else if (map.objects[nextX, nextY] == (int)MapObjectType.item)
                            {
                                return escapeMapNode;
                            }
                        }
                    }
                }

                radius++;
            }
        }

        MapNode GetRandomMapNode()
        {
            Map map = pm.mm.map;

            MapNode enemyMapNode = mapNode;
            // Random.Range with ints excludes the upper bound, so each axis is offset by -5 to 4.
            MapNode randomMapNode = new MapNode(enemyMapNode.x + Random.Range(-5, 5), enemyMapNode.y + Random.Range(-5, 5));

            int radius = 1;
            int i, j;
            MapNode nextRandomMapNode;

            // Same ring search as GetEscapeMapNode, centred on the random point instead of the
            // mirrored one.
            while (true)
            {
                for (i = -radius; i <= radius; i++)
                {
                    for (j = -radius; j <= radius; j++)
                    {
                        if (i != radius && i != -radius && j != radius && j != -radius)
                        {
                            continue;
                        }

                        int nextX = randomMapNode.x + j;
                        int nextY = randomMapNode.y + i;

                        nextRandomMapNode = new MapNode(randomMapNode.x + j, randomMapNode.y + i);

                        if (0 < nextRandomMapNode.x && nextRandomMapNode.x < map.width && 0 < nextRandomMapNode.y && nextRandomMapNode.y < map.height
                            && map.terrain[nextX, nextY] < (int)TileType.land)
                        {
                            if (map.objects[nextX, nextY] == (int)MapObjectType.empty
                                || map.objects[nextX, nextY] == (int)MapObjectType.standable)
                            {
                                return nextRandomMapNode;
                            }
                            else if(map.objects[nextX, nextY] == (int)MapObjectType.item)
                            {
                                return nextRandomMapNode;
                            }
                        }
                    }
                }

                radius++;
            }
        }

        private List<MapNode> GetAttackGrid(EnemyWeaponModel _weapon, Direction _direction, Map map)
        {
            List<MapNode> attackGrid = new List<MapNode>();

            // Same rotation of Up-based offsets as IsPlayerInRange; offsets that land off the map
            // are dropped before any blocking is checked.
            foreach (MapNode item in _weapon.range)
            {
                MapNode node = new MapNode(0, 0);

                if (_direction == Direction.Up)
                {
                    node = new MapNode(mapNode.x + item.x, mapNode.y + item.y);
                }
                else if (_direction == Direction.Right)
                {
                    node = new MapNode(mapNode.x - item.y, mapNode.y + item.x);
                }
                else if (_direction == Direction.Down)
                {
                    node = new MapNode(mapNode.x - item.x, mapNode.y - item.y);
                }
                else if (_direction == Direction.Left)
                {
                    node = new MapNode(mapNode.x + item.y, mapNode.y - item.x);
                }

                if (0 <= node.x && node.x < map.width && 0 <= node.y && node.y < map.height)
                {
                    attackGrid.Add(node);
                }
            }

            // A single-hit weapon stops at the first nonstandable cell in range order, and that
            // cell is still included.
            if (!_weapon.isMultipleHit)
            {
                List<MapNode> newAttackGrid = new List<MapNode>();

                foreach (MapNode n in attackGrid)
                {
                    newAttackGrid.Add(n);

                    if (map.objects[n.x, n.y] == (int)MapObjectType.nonstandable)
                    {
                        break;
                    }
                    else if (map.objects[n.x, n.y] == (int)MapObjectType.nonstandable)
                    {
                        break;
                    }
                }

                return newAttackGrid;
            }
            else
            {
                return attackGrid;
            }
        }

        /// <summary>
        /// With a shield, every hit shows "ui_block" and does no damage. A hit whose direction is
        /// opposite the facing (facing Up, hit Down) keeps the shield; any other direction breaks
        /// it. Without a shield, evasion comes next, then death or hurt effects, then the base
        /// damage.
        /// </summary>
        public override void TakeDamage(int damage, Direction _direction, bool isKnockBack, string from)
        {
            // 방패가 있다면
            if (data.hasShield)
            {
                if(!((direction == Direction.Up && _direction == Direction.Down)
                    || (direction == Direction.Down && _direction == Direction.Up)
                    || (direction == Direction.Right && _direction == Direction.Left)
                    || (direction == Direction.Left && _direction == Direction.Right)))
                {
                    data.hasShield = false;
                    animator.SetTrigger("offshield");
                    ShieldBreakEffect(_direction);
                    SoundManager.Instance.Play("block");
                }
                pm.pum.MakeCanvasMessageHud(gameObject.transform, LanguageManager.Instance.GetTranslate("ui_block"), Color.red, Vector3.zero);
            }
            else
            {
                // 회피율
                int ratio = (int)((data.defense / 24.0f) * 50);
                // Evasion chance is defense / 24 × 50 percent, truncated: defense 12 gives 25, so
                // 0..24 of 0..99 blocks; defense 48 gives 100 and blocks every hit.
                if(Random.Range(0, 100) < ratio)
                {
                    pm.pum.MakeCanvasMessageHud(gameObject.transform, LanguageManager.Instance.GetTranslate("ui_block"), Color.red, Vector3.zero);
                    SoundManager.Instance.Play("block");
                    return;
                }

                // 죽었을 경우
                if (health <= damage)
                {
                    // Checked before base.TakeDamage lowers health, so a killing blow plays the
                    // death effect instead of the hurt flash.
                    DeathEffect(_direction);

                    if (!deathSound.Equals(string.Empty))
                    {
                        SoundManager.Instance.Play(deathSound);
                    }
                }
                else
                {
                    DamageEffect();

                    // 넉백 (죽었을 경우에는 하지 않음)
                    if (!isCharacterRotating && !isCharacterMoving && isKnockBack && health > damage && data.isKnockBackable)
                    {
                        // Think is stopped during the push. Clearing the old cell before marking
                        // the new one keeps the cell marked enemy when GetKnockBackMapNode returns
                        // the current node. OnCharacterMoveComplete restarts Think.
                        StopThink();
                        MapNode newMapNode = GetKnockBackMapNode(_direction, data.isFloating);
                        pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                        pm.mm.map.SetObjectData(newMapNode, MapObjectType.enemy);
                        pm.mm.map.UpdateGridValues(mapNode); // 나
                        pm.mm.map.UpdateGridValues(newMapNode);
                        MoveEnemy(mapNode, newMapNode, true, true);
                    }
                    // 피격 사운드
                    if (!damageSound.Equals(string.Empty)
                        && IsPlayerInSight(15))
                    {
                        SoundManager.Instance.Play(damageSound);
                    }
                }

                base.TakeDamage(damage, _direction, isKnockBack, from);

                // 체력 UI를 최초로 생성한 후 감소
                if (healthHUD == null && !dead)
                {
                    if (from.Equals("Player") || from.Equals("Bomb"))
                    {
                        MakeHealthHUD(false);
                    }
                }
                // 체력 UI에 반영
                if (healthHUD != null)
                {
                    healthHUD.UpdateHealthUI(health, startingHealth);
                }
            }
        }

        public void MakeHealthHUD(bool isBoss)
        {
            healthHUD = pm.pum.MakeHealthHUD(gameObject.transform, startingHealth, hudOffset, isBoss);
        }

        public void MakeExclamation()
        {
            // Parented to the enemy so it follows it, and destroyed after 1.5 seconds.
            Transform exclamation = Instantiate(exclamationPrefab, transform.position + hudOffset, Quaternion.identity);
            exclamation.SetParent(gameObject.transform);
            Destroy(exclamation.gameObject, 1.5f);
        }

        /// <summary>
        /// Moves one cell in the hit direction. Floating enemies may enter terrain below wall,
        /// walkers only below land, and the object there must be empty, standable or item. In every
        /// other case the current node comes back, so the knockback becomes a move in place.
        /// </summary>
        public MapNode GetKnockBackMapNode(Direction _direction, bool _isFloating)
        {
            MapNode node = new MapNode(mapNode.x, mapNode.y);

            if (_direction == Direction.Up)
            {
                node.y -= 1;
            }
            else if (_direction == Direction.Right)
            {
                node.x += 1;
            }
            else if (_direction == Direction.Down)
            {
                node.y += 1;
            }
            else if (_direction == Direction.Left)
            {
                node.x -= 1;
            }

            if (node.x >= 0 && pm.mm.map.width - 1 >= node.x && node.y >= 0 && pm.mm.map.height - 1 >= node.y)
            {
                if (!_isFloating)
                {
                    if (pm.mm.map.terrain[node.x, node.y] < (int)TileType.land)
                    {
                        if (pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.empty
                            || pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.standable
                            || pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.item)
                        {
                            return node;
                        }
                        else
                        {
                            return mapNode;
                        }
                    }
                    else
                    {
                        return mapNode;
                    }
                }
                else
                {
                    if (pm.mm.map.terrain[node.x, node.y] < (int)TileType.wall)
                    {
                        if (pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.empty
                            || pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.standable
                            || pm.mm.map.objects[node.x, node.y] == (int)MapObjectType.item)
                        {
                            return node;
                        }
                        else
                        {
                            return mapNode;
                        }
                    }
                    else
                    {
                        return mapNode;
                    }
                }
            }
            else
            {
                return mapNode;
            }
        }

        public void DamageEffect()
        {
            StartCoroutine(DamageEffectCo());
        }

        /// <summary>
        /// Every body renderer shows damagedMaterial for 0.05 seconds and then gets its own saved
        /// copy back.
        /// </summary>
        private IEnumerator DamageEffectCo()
        {
            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                bodyRenderer[i].material = damagedMaterial;
            }

            yield return new WaitForSeconds(0.05f);

            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                bodyRenderer[i].material = bodyMaterial[i];
            }
        }

        /// <summary>
        /// Rotates the effect to the hit direction (Up 0°, Right 90°, Down 180°, Left 270° around
        /// y) and spawns it half a unit above the enemy.
        /// </summary>
        public void DeathEffect(Direction _direction)
        {
            if (deathEffect != null)
            {
                Quaternion quaternion = Quaternion.identity;
                if (_direction == Direction.Up)
                {
                    quaternion = Quaternion.Euler(0, 0, 0);
                }
                else if (_direction == Direction.Right)
                {
                    quaternion = Quaternion.Euler(0, 90, 0);
                }
                else if (_direction == Direction.Down)
                {
                    quaternion = Quaternion.Euler(0, 180, 0);
                }
                else if (_direction == Direction.Left)
                {
                    quaternion = Quaternion.Euler(0, 270, 0);
                }
                Instantiate(deathEffect, transform.position + new Vector3(0, 0.5f, 0), quaternion);
            }
        }

        public void ShieldBreakEffect(Direction _direction)
        {
            if (shieldBreakEffect != null)
            {
                Quaternion quaternion = Quaternion.identity;
                if (_direction == Direction.Up)
                {
                    quaternion = Quaternion.Euler(0, 0, 0);
                }
                else if (_direction == Direction.Right)
                {
                    quaternion = Quaternion.Euler(0, 90, 0);
                }
                else if (_direction == Direction.Down)
                {
                    quaternion = Quaternion.Euler(0, 180, 0);
                }
                else if (_direction == Direction.Left)
                {
                    quaternion = Quaternion.Euler(0, 270, 0);
                }
                // Same rotation as DeathEffect, spawned one unit above the enemy.
                Instantiate(shieldBreakEffect, transform.position + new Vector3(0, 1.0f, 0), quaternion);
            }
        }

        public void AttackEffect()
        {
            if(attackEffect != null)
            {
                attackEffect.ShowAttackEffect(direction);
            }
        }

        protected override void Die(string from)
        {
            // Only kills from "Player" count toward enemy history and quests; EnemyKilled and
            // OnDeath run whatever the source.
            if(from.Equals("Player"))
            {
                pm.em.UpdateEnemyHistory(data.enemyId);

                // 퀘스트 업데이트
                QuestManager.Instance.AddQuestValue("enemy");
                if (isBoss)
                {
                    QuestManager.Instance.AddQuestValue("boss");
                }
            }

            pm.em.EnemyKilled(from);
            OnDeath(isBoss ? "boss" : "enemy");

            base.Die(from);
        }

        /// <summary>
        /// Runs from Update after death. It drops the contents item, clears the cell for pathing,
        /// unregisters from spawnedEnemyList, stops coroutines, removes the HUD and deactivates the
        /// object.
        /// </summary>
        private void DestroyEnemy()
        {
            if (contents != null && !contents.Equals(string.Empty))
            {
                ObjectProperty op = new ObjectProperty();
                op.objectId = contents;
                pm.om.SpawnObject(mapNode, MapObjectType.item, op);
            }

            pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
            pm.mm.map.UpdateGridValues(mapNode);
            Enemy enemyScript = this.gameObject.GetComponent<Enemy>();
            pm.em.spawnedEnemyList.Remove(enemyScript);

            StopAllCoroutines();

            if(healthHUD != null)
            {
                healthHUD.DestroyHealthHUD();
            }

            gameObject.SetActive(false); // 꺼질 때 onDisable에서 중지됨
        }

        /// <summary>
        /// Ranges are half-open and the first match wins: with [0,30) and [30,100), value 30 falls
        /// in the second. A value in no range returns an empty string.
        /// </summary>
        public string GetItemIdUsingRangeValue(int value)
        {
            string resultItemId = string.Empty;
            for (int i = 0; i < data.itemRangeList.Count; i++)
            {
                if (value >= data.itemRangeList[i].startValue
                    && value < data.itemRangeList[i].endValue)
                {
                    resultItemId = data.itemRangeList[i].itemId;
                    break;
                }
                else
                {
                    continue;
                }
            }

            return resultItemId;
        }
	}
}
