/*
 * Runs the grid-based player character. It turns each touch input into an interaction, an attack,
 * a one-tile move or a turn on the map held by pm.mm, and it tracks stats from equipment,
 * projectile capacity, durability and health. Action picks what to do and fires an animator
 * trigger. The hit itself is resolved in Attack, which reads the current direction and equipment,
 * applies damage, wears down durability and releases isPlayerAttacking through AttackCo. Moves go
 * through MovePlayer; callers update the map object grid before calling it, and the move-complete
 * overrides reposition the attack grid and check stage events. TakeDamage wears armor pieces,
 * rolls a block chance from defense, flashes the body while isPlayerInvincible is set, and calls
 * Die once health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYNONEX;
using System;

namespace Zentabex
{
    /// <summary>
    /// Builds on LivingEntity. The members mapNode, direction, health, dead, pm, moveDuration,
    /// rotationDuration, MoveCharacter and RotateBody are used here but declared in the base class.
    /// </summary>
    public class Player : LivingEntity
    {
        /// <summary>
        /// Filled by InitRendererArray with every Renderer under body, inactive ones included.
        /// DamageEffectCo indexes bodyMaterial in step with this array, so both must come from the
        /// same InitRendererArray call.
        /// </summary>
        public Renderer[] bodyRenderer;
        /// <summary>
        /// One material copy per entry of bodyRenderer, at the same index. DamageEffectCo uses
        /// these copies to restore each renderer after every red-flash step.
        /// </summary>
        public Material[] bodyMaterial;
        /// <summary>
        /// Swapped onto each renderer that is not on the EquipItem layer during the on-phase of the
        /// damage flash.
        /// </summary>
        public Material damagedMaterial;
        /// <summary>
        /// Set to the first body renderer's material in InitRendererArray.
        /// </summary>
        public Material originalMaterial;
        public Animator animator;
        /// <summary>
        /// Flipped on every "move" trigger in SetAnimatorTrigger and pushed to the animator bool of
        /// the same name, so consecutive steps alternate between the two values.
        /// </summary>
        public bool isRightLeg;
        /// <summary>
        /// Prefabs that FireProjectile instantiates for crossbow and bow; every other weapon type
        /// spawns no projectile object.
        /// </summary>
        public Projectile crossBowProjectile;
        public Projectile bowProjectile;
        /// <summary>
        /// Spawned by InstallBomb at the position of the player's current tile.
        /// </summary>
        public Bomb bombPrefab;
        /// <summary>
        /// Passed to Projectile.Init for each fired bolt or arrow.
        /// </summary>
        public LayerMask attackMask;
        /// <summary>
        /// Created lazily by Speak on the first call and reused for later messages.
        /// </summary>
        public MessageHUD messageHUD;
        public Vector3 hudOffset;

        public bool isEquipWeaponVisual;
        public bool isEquipToolVisual;

        public Transform[] hand;
        public Transform[] bodies;
        public Transform[] lefthand;
        public Transform[] heads;
        public Transform defaultHelmet;

        /// <summary>
        /// Set when Action starts a swing or tool use, and it makes Action ignore input. AttackCo
        /// clears it half of attackDuration after Attack runs, so a started swing that never
        /// reaches Attack keeps input blocked.
        /// </summary>
        public bool isPlayerAttacking;
        /// <summary>
        /// True for the length of the damage flash. TakeDamage returns at once while it is set, so
        /// further hits during the flash cost neither health nor durability.
        /// </summary>
        public bool isPlayerInvincible;

        [Header("Capacity")]
        public int remainProjectile = 100;
        /// <summary>
        /// True from the shot that empties the magazine until ReloadProjectileCo finishes or the
        /// weapon breaks in UseEquipmentDurability.
        /// </summary>
        public bool isProjectileReloading;
        public float reloadingCompleteTime;
        public CapacityHUD capacityHUD;
        /// <summary>
        /// Handle to the running reload. It is kept so that a breaking weapon can stop the refill
        /// before it lands.
        /// </summary>
        public Coroutine reloadingCoroutine;

        [Header("Effect")]
        public GameObject broadSwordEffect;
        public GameObject longSwordEffect;
        public GameObject spearEffect;
        public GameObject daggerEffect;
        /// <summary>
        /// Hidden only on the second death, in Die.
        /// </summary>
        public Transform deathRing;

        /// <summary>
        /// Rewritten by SetAnimatorTrigger from the weapon's attack speed (0.2 to 0.6 seconds), or
        /// reset to 0.4 for interactions. AttackCo waits half of it before input is accepted again.
        /// </summary>
        public float attackDuration = 0.4f;


        /// <summary>
        /// Only armor, helmet and shield count toward defense; weapon and tool defense are ignored.
        /// For example, 10 + 5 + 5 gives 20, which TakeDamage turns into a 25% block chance.
        /// </summary>
        public int defense
        {
            get { return armor.stats.defense + helmet.stats.defense + shield.stats.defense; }
        }

        /// <summary>
        /// startingHealth plus the hp bonus of all five equipment pieces, with the repository's
        /// default entries counted for slots that hold no matching item. It is only computed here
        /// and is not applied to health.
        /// </summary>
        public int buffedHp
        {
            get
            {
                return startingHealth +
                    weapon.stats.hp +
                    tool.stats.hp +
                    armor.stats.hp +
                    shield.stats.hp +
                    helmet.stats.hp;
            }
        }

        /// <summary>
        /// Sum of the attack stat across all five pieces. It is used as the damage for melee grid
        /// hits and as the base damage for projectiles before the critical roll.
        /// </summary>
        public int buffedAttack
        {
            get
            {
                return weapon.stats.attack +
                    tool.stats.attack +
                    armor.stats.attack +
                    shield.stats.attack +
                    helmet.stats.attack;
            }
        }

        /// <summary>
        /// Spends one shot and refreshes the HUD. A reload starts only on the shot that takes the
        /// count to exactly zero. Bows and crossbows reach this through FireProjectile, and
        /// shotguns call it directly from Attack.
        /// </summary>
        private void UseProjectile()
        {
            remainProjectile--;
            capacityHUD.UpdateCapacityHUD(remainProjectile);

            if (remainProjectile == 0)
            {
                isProjectileReloading = true;
                ReloadProjectile();
            }
        }

        /// <summary>
        /// The reload always lasts 3 seconds. The HUD animator runs at a third of its normal speed
        /// so its reload animation is slowed to match. The sound depends on weapon type: shotgun,
        /// bow and crossbow each play one, other reloading types play none.
        /// </summary>
        private void ReloadProjectile()
        {
            float _reloadingTime = 3f;

            capacityHUD.animator.speed = 1f / 3f;
            capacityHUD.animator.SetTrigger("reloading");
            reloadingCoroutine = StartCoroutine(ReloadProjectileCo(_reloadingTime));

            if (weapon.weaponType == WeaponType.shotgun)
            {
                SoundManager.Instance.Play("reload_shotgun");
            }
            else if (weapon.weaponType == WeaponType.bow || weapon.weaponType == WeaponType.crossbow)
            {
                SoundManager.Instance.Play("equipment");
            }
        }

        /// <summary>
        /// The refill uses the capacity of whatever weapon is equipped when the wait ends, not the
        /// one that emptied the magazine.
        /// </summary>
        private IEnumerator ReloadProjectileCo(float reloadTime)
        {
            yield return new WaitForSeconds(reloadTime);
            remainProjectile = weapon.capacity;
            capacityHUD.UpdateCapacityHUD(remainProjectile);
            isProjectileReloading = false;
        }

        /// <summary>
        /// One shot is spent first, so the count drops even when the weapon is neither bow nor
        /// crossbow and nothing is spawned. The start tile comes from GetInteractionGrid, which
        /// falls back to the player's own tile when the tile ahead is off the map.
        /// </summary>
        private void FireProjectile()
        {
            UseProjectile();
            MapNode _interactionGridInfo = GetInteractionGrid(direction, pm.mm.map);

            Projectile projectile = null;
            if (weapon.weaponType == WeaponType.crossbow)
            {
                projectile = Instantiate(crossBowProjectile);
            }
            else if (weapon.weaponType == WeaponType.bow)
            {
                projectile = Instantiate(bowProjectile); 
            }

            if (projectile != null)
            {
                // Random.Range with ints excludes the upper bound, so it returns 0 to 99; the
                // values 0 to 4 are a critical hit, a 5% chance.
                bool isCritical = UnityEngine.Random.Range(0, 100) < 5;

                int attack = buffedAttack;
                if (isCritical)
                {
                    // Adds half of the attack, truncated. For example, an attack of 7 becomes 7 +
                    // (int)3.5 = 10, and an attack of 1 stays 1.
                    attack += (int)(attack * 0.5f);
                    pm.pum.MakeCanvasMessageHud(pm.prm.player.transform, LanguageManager.Instance.GetTranslate("ui_critical"), Color.red, Vector3.zero);
                }

                // The projectile receives the player's tag, which TakeDamage compares with
                // "Player" so that the player's own shots are ignored.
                projectile.Init(_interactionGridInfo, direction, attack , weapon.projectileRange, true, attackMask, gameObject.tag);
                SoundManager.Instance.Play("bow_release");
            }
        }

        /// <summary>
        /// Spawns the bomb at the world position of the current tile and gives it that tile; the
        /// map object grid is not changed here.
        /// </summary>
        public void InstallBomb()
        {
            Vector3 _position = pm.mm.GetPositionFromMapNode(mapNode);

            Bomb _bomb = Instantiate(bombPrefab, _position, Quaternion.identity);
            _bomb.Init(mapNode);

        }

        /// <summary>
        /// Returns the slot's item when the weapon slot holds a weapon. Otherwise it returns the
        /// repository's "fist" entry and, on every read, reassigns that entry's stats and calls
        /// InitRange on it. Action and Attack read this property many times per call, so each read
        /// repeats these lookups.
        /// </summary>
        public WeaponModel weapon
        {
            get
            {
                if (pm.prm.weaponSlot.itemType == ItemType.weapon)
                {
                    return (WeaponModel)pm.prm.weaponSlot.itemData;
                }
                else
                {
                    WeaponModel _weaponModel = RepositoryManager.Instance.weaponDictionary["fist"];
                    _weaponModel.stats = RepositoryManager.Instance.GetItemStats("fist");
                    _weaponModel.InitRange();
                    return _weaponModel;
                }
            }
        }

        /// <summary>
        /// Same fallback pattern as weapon, using the "hand" entry. Elsewhere, toolType hand is
        /// what marks the slot as having no real tool.
        /// </summary>
        public ToolModel tool
        {
            get
            {
                if (pm.prm.toolSlot.itemType == ItemType.tool)
                {
                    return (ToolModel)pm.prm.toolSlot.itemData;
                }
                else
                {
                    ToolModel _toolModel = RepositoryManager.Instance.toolDictionary["hand"];
                    _toolModel.stats = RepositoryManager.Instance.GetItemStats("hand");
                    return _toolModel;
                }
            }
        }

        /// <summary>
        /// Falls back to the "body" entry. Code elsewhere compares armor.itemId with "body" to tell
        /// that no real armor is worn.
        /// </summary>
        public ArmorModel armor
        {
            get
            {
                if (pm.prm.armorSlot.itemType == ItemType.armor)
                {
                    return (ArmorModel)pm.prm.armorSlot.itemData;
                }
                else
                {
                    ArmorModel _armorModel = RepositoryManager.Instance.armorDictionary["body"];
                    _armorModel.stats = RepositoryManager.Instance.GetItemStats("body");
                    return _armorModel;
                }
            }
        }


        /// <summary>
        /// Falls back to the "lefthand" entry. Code elsewhere compares shield.itemId with that id
        /// to detect an empty shield slot.
        /// </summary>
        public ShieldModel shield
        {
            get
            {
                if (pm.prm.shieldSlot.itemType == ItemType.shield)
                {
                    return (ShieldModel)pm.prm.shieldSlot.itemData;
                }
                else
                {
                    ShieldModel _shieldModel = RepositoryManager.Instance.shieldDictionary["lefthand"];
                    _shieldModel.stats = RepositoryManager.Instance.GetItemStats("lefthand");
                    return _shieldModel;
                }
            }
        }

        /// <summary>
        /// Falls back to the "head" entry. Code elsewhere compares helmet.itemId with that id to
        /// detect an empty helmet slot.
        /// </summary>
        public HelmetModel helmet
        {
            get
            {
                if (pm.prm.helmetSlot.itemType == ItemType.helmet)
                {
                    return (HelmetModel)pm.prm.helmetSlot.itemData;
                }
                else
                {
                    HelmetModel _helmetModel = RepositoryManager.Instance.helmetDictionary["head"];
                    _helmetModel.stats = RepositoryManager.Instance.GetItemStats("head");
                    return _helmetModel;
                }
            }
        }

        /// <summary>
        /// Must run before any damage flash, because DamageEffectCo reads both arrays built here.
        /// The renderer search passes true, so renderers on inactive children are included. Reading
        /// bodyRenderer[0] needs at least one renderer under body.
        /// </summary>
        public void InitRendererArray()
        {
            bodyRenderer = body.GetComponentsInChildren<Renderer>(true);

            originalMaterial = bodyRenderer[0].material;

            bodyMaterial = new Material[bodyRenderer.Length];
            for (int i = 0; i < bodyRenderer.Length; i++)
            {
                // Unity's Renderer.material returns a per-renderer instance. Wrapping it in new
                // Material keeps a separate copy for each index to restore from.
                bodyMaterial[i] = new Material(bodyRenderer[i].material);
            }
        }

        /// <summary>
        /// characterData is not used; the call only forwards the tile and facing to the base Init.
        /// </summary>
        public void Init(MapNode _mapNode, Direction _direction, CharacterModel characterData)
        {
            Init(_mapNode, _direction);
        }

        /// <summary>
        /// Decides, in priority order, between interacting with a thing on the adjacent tile,
        /// attacking an enemy in weapon range, stepping one tile, or turning in place. Each branch
        /// that acts returns, so at most one of these happens per input.
        /// </summary>
        public void Action(TouchInput input)
        {
            // Input is dropped while a swing, move or turn is running, after the stage is cleared,
            // and while the craft panel is open.
            if (isPlayerAttacking || isCharacterMoving || isCharacterRotating || pm.isStageCleared || pm.pum.isCraftPanelOpend) return;

            // Starts at -1, so input that sets no target (for example a tap in a control mode
            // other than swipe or swipe2) fails the later map bounds check. In that case the
            // player turns in place toward the current direction, unless an enemy or thing in that
            // direction triggers an earlier branch.
            int _targetX = -1;
            int _targetY = -1;
            Direction _direction = direction;

            // Row numbers grow downward: Up is y - 1 and Down is y + 1. For example, SwipeUp at
            // (3, 5) targets (3, 4), and SwipeLeft targets (2, 5).
            if (input == TouchInput.SwipeUp)
            {
                _targetX = mapNode.x;
                _targetY = mapNode.y - 1;
                _direction = Direction.Up;
            }
            if (input == TouchInput.SwipeRight)
            {
                _targetX = mapNode.x + 1;
                _targetY = mapNode.y;
                _direction = Direction.Right;
            }
            if (input == TouchInput.SwipeDown)
            {
                _targetX = mapNode.x;
                _targetY = mapNode.y + 1;
                _direction = Direction.Down;
            }
            if (input == TouchInput.SwipeLeft)
            {
                _targetX = mapNode.x - 1;
                _targetY = mapNode.y;
                _direction = Direction.Left;
            }

            // In swipe mode a tap always steps up. In swipe2 mode a tap steps one tile in the
            // direction the player already faces.
            if (input == TouchInput.Tap)
            {
                if (pm.im.controlType == ControlType.swipe)
                {
                    _targetX = mapNode.x;
                    _targetY = mapNode.y - 1;
                    _direction = Direction.Up;
                }
                else if (pm.im.controlType == ControlType.swipe2)
                {
                    if (direction == Direction.Up)
                    {
                        _targetX = mapNode.x;
                        _targetY = mapNode.y - 1;
                        _direction = Direction.Up;
                    }
                    else if (direction == Direction.Right)
                    {
                        _targetX = mapNode.x + 1;
                        _targetY = mapNode.y;
                        _direction = Direction.Right;
                    }
                    else if (direction == Direction.Down)
                    {
                        _targetX = mapNode.x;
                        _targetY = mapNode.y + 1;
                        _direction = Direction.Down;
                    }
                    else if (direction == Direction.Left)
                    {
                        _targetX = mapNode.x - 1;
                        _targetY = mapNode.y;
                        _direction = Direction.Left;
                    }
                }
            }


            // Both checks use the new direction, not the current facing, so swiping toward an
            // enemy attacks it even when the player faces away. Trap tiles are excluded from the
            // interaction branch below, so a trap falls through to the attack and move logic.
            bool isEnemyInRange = IsEnemyInRange(weapon, _direction, pm.mm.map);
            ThingType thingType = GetThingInFrontOfPlayer(_direction, pm.mm.map);

            //인터렉션 사물이 있을 시
            if (thingType != ThingType.none && thingType != ThingType.trap)
            {
                //상자
                if (thingType == ThingType.chest)
                {
                    // Turns at half the rotation time, plays the interaction animation, and calls
                    // OpenChest on the Chest component of every object listed at the target tile.
                    RotateBody(_direction, rotationDuration * 0.5f, true, true);
                    SetAnimatorTrigger("interact", true);
                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {
                        Chest chest = obj.GetComponent<Chest>();
                        chest.OpenChest();
                    }
                    return;
                }

                // Boxes are struck like enemies, but only in the swipe and swipe2 control modes;
                // in any other mode this falls through to the later branches. The weapon visual is
                // put in hand before the turn, and the damage itself is dealt later by Attack.
                if (thingType == ThingType.box)
                {
                    if (pm.im.controlType == ControlType.swipe || pm.im.controlType == ControlType.swipe2)
                    {
                        pm.prm.SetWeaponOrToolToPlayer(pm.prm.weaponSlot.itemData);
                        RotateBody(_direction, rotationDuration * 0.5f, true, true);

                        // With an empty reloading weapon the player still turns toward the box but
                        // no swing starts, and isPlayerAttacking stays false.
                        if (weapon.isReloadingType && remainProjectile <= 0)
                            return;

                        // Animation triggers by weapon type: fist, longsword, warhammer and dagger
                        // use attack_sword; broadsword and waraxe use attack_mittelhau; bow,
                        // crossbow and shotgun use attack_bow; spear uses attack_spear. A type
                        // outside these branches sets no trigger and leaves isPlayerAttacking
                        // false.
                        if (weapon.weaponType == WeaponType.fist) //주먹
                        {
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_sword", false);
                        }
                        else if (weapon.weaponType == WeaponType.longsword || weapon.weaponType == WeaponType.warhammer || weapon.weaponType == WeaponType.dagger)//롱소드
                        {
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_sword", false);
                        }
                        else if (weapon.weaponType == WeaponType.broadsword)//브로드소드
                        {
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_mittelhau", false);
                        }
                        else if (weapon.weaponType == WeaponType.waraxe)
                        {
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_mittelhau", false);
                        }
                        else if (weapon.weaponType == WeaponType.bow || weapon.weaponType == WeaponType.crossbow || weapon.weaponType == WeaponType.shotgun)//활, 석궁, 샷건
                        {
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_bow", false);
                        }
                        else if (weapon.weaponType == WeaponType.spear)//창
                        {
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_spear", false);
                        }

                        return;
                    }
                }

                //나무
                if (thingType == ThingType.tree)
                {
                    // The tool visual is put in hand before the search. If no Tree component is
                    // found at the target tile, nothing returns here, and control goes on to the
                    // later thing checks, then to attack and movement.
                    pm.prm.SetWeaponOrToolToPlayer(pm.prm.toolSlot.itemData);

                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {
                        Tree tree = obj.GetComponent<Tree>();
                        if (tree != null)
                        {
                            RotateBody(_direction, rotationDuration * 0.5f, true, true);
                            isPlayerAttacking = true;
                            // isInteraction true makes the swing ignore the weapon's attack speed:
                            // it runs at animator speed 1 with a 0.4 second attackDuration.
                            SetAnimatorTrigger("attack_sword", true);
                            return;
                        }
                    }
                }

                //돌
                if (thingType == ThingType.rock)
                {
                    // Same flow as the tree branch: the tool is put in hand and the swing only
                    // starts if a Rock component is present; otherwise control falls through.
                    pm.prm.SetWeaponOrToolToPlayer(pm.prm.toolSlot.itemData);

                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {
                        Rock rock = obj.GetComponent<Rock>();
                        if (rock != null)
                        {
                            RotateBody(_direction, rotationDuration * 0.5f, true, true);
                            isPlayerAttacking = true;
                            SetAnimatorTrigger("attack_sword", true);
                            return;
                        }
                    }

                }

                //표지판
                if (thingType == ThingType.sign)
                {
                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {
                        Sign sign = obj.GetComponent<Sign>();
                        if (sign != null)
                        {
                            // A move from the current tile to itself keeps the player in place but
                            // still runs MovePlayer's side effects: the move animation, the base
                            // move with its callbacks, and a pickup check on the same tile.
                            MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                            RotateBody(_direction, rotationDuration, true, false);
                            sign.Notice(sign.title, sign.message);
                            return;
                        }
                    }
                }

                //사원
                if (thingType == ThingType.shrine)
                {
                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {
                        Shrine shrine = obj.GetComponent<Shrine>();
                        if (shrine != null)
                        {
                            // Same stay-in-place bump and full-length turn as for signs, followed
                            // by the shrine interaction.
                            MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                            RotateBody(_direction, rotationDuration, true, false);
                            shrine.Interaction(true);
                            return;
                        }
                    }
                }

                //NPC
                if (thingType == ThingType.npc)
                {
                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {

                        NPC npc = obj.GetComponent<NPC>();
                        if (npc != null)
                        {
                            // The player bumps in place and turns, the NPC is handed the player's
                            // direction, and then the NPC interaction runs.
                            MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                            RotateBody(_direction, rotationDuration, true, false);
                            npc.FaceToPlayer(_direction);
                            npc.Interaction();
                            return;
                        }
                    }
                }

                //문
                if (thingType == ThingType.door)
                {
                    Debug.Log("interaction with door");
                    List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_targetX, _targetY));
                    foreach (GameObject obj in objects)
                    {

                        Door door = obj.GetComponent<Door>();
                        if (door != null)
                        {
                            // Same in-place bump and turn; opening or other door behaviour is left
                            // to Door.Interaction.
                            MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                            RotateBody(_direction, rotationDuration, true, false);
                            door.Interaction();
                            return;
                        }
                    }
                }

            }

            //적 공격
            if (isEnemyInRange && (!weapon.isReloadingType || remainProjectile > 0))
            {
                // Reached only when no interaction returned. It requires an enemy in range and,
                // for reloading weapons, at least one shot left. In control modes other than swipe
                // and swipe2 it falls through to movement. Unlike the box branch,
                // isPlayerAttacking is set before the type check, so an unlisted weapon type still
                // blocks input.
                if (pm.im.controlType == ControlType.swipe || pm.im.controlType == ControlType.swipe2)
                {
                    pm.prm.SetWeaponOrToolToPlayer(pm.prm.weaponSlot.itemData);

                    RotateBody(_direction, rotationDuration * 0.5f, true, true);

                    isPlayerAttacking = true;

                    if (weapon.weaponType == WeaponType.fist) //주먹
                    {
                        SetAnimatorTrigger("attack_sword", false);
                    }
                    else if (weapon.weaponType == WeaponType.longsword || weapon.weaponType == WeaponType.warhammer || weapon.weaponType == WeaponType.dagger)//롱소드
                    {
                        SetAnimatorTrigger("attack_sword", false);
                    }
                    else if (weapon.weaponType == WeaponType.broadsword)//브로드소드
                    {
                        SetAnimatorTrigger("attack_mittelhau", false);
                    }
                    else if (weapon.weaponType == WeaponType.waraxe)
                    {
                        SetAnimatorTrigger("attack_mittelhau", false);
                    }
                    else if (weapon.weaponType == WeaponType.bow || weapon.weaponType == WeaponType.crossbow || weapon.weaponType == WeaponType.shotgun)//활, 석궁, 샷건
                    {
                        SetAnimatorTrigger("attack_bow", false);

                    }
                    else if (weapon.weaponType == WeaponType.spear)//창
                    {
                        SetAnimatorTrigger("attack_spear", false);
                    }
                    return;
                }
            }

            //플레이어 이동
            if (_targetX >= 0 && _targetX < pm.mm.map.width && _targetY >= 0 && _targetY < pm.mm.map.height)
            {
                // A target tile is walkable when its terrain value is below TileType.land and its
                // object value is empty, standable, item or craft. Those four cases run the same
                // steps.
                if (pm.mm.map.terrain[_targetX, _targetY] < (int)TileType.land)
                {
                    if (pm.mm.map.objects[_targetX, _targetY] == (int)MapObjectType.empty)
                    {
                        // The map grid is updated before the move starts: the old tile is cleared
                        // and the new one marked as the player, so other systems reading the grid
                        // see the new occupancy at once.
                        pm.mm.map.SetObjectData(new MapNode(mapNode.x, mapNode.y), MapObjectType.empty);
                        pm.mm.map.SetObjectData(new MapNode(_targetX, _targetY), MapObjectType.player);
                        MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(_targetX, _targetY), false, true);
                        RotateBody(_direction, rotationDuration, true, false);
                        return;
                    }
                    else if (pm.mm.map.objects[_targetX, _targetY] == (int)MapObjectType.standable)
                    {
                        pm.mm.map.SetObjectData(new MapNode(mapNode.x, mapNode.y), MapObjectType.empty);
                        pm.mm.map.SetObjectData(new MapNode(_targetX, _targetY), MapObjectType.player);
                        MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(_targetX, _targetY), false, true);
                        RotateBody(_direction, rotationDuration, true, false);
                        return;
                    }
                    else if (pm.mm.map.objects[_targetX, _targetY] == (int)MapObjectType.item)
                    {
                        pm.mm.map.SetObjectData(new MapNode(mapNode.x, mapNode.y), MapObjectType.empty);
                        pm.mm.map.SetObjectData(new MapNode(_targetX, _targetY), MapObjectType.player);
                        MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(_targetX, _targetY), false, true);
                        RotateBody(_direction, rotationDuration, true, false);
                        return;
                    }
                    else if (pm.mm.map.objects[_targetX, _targetY] == (int)MapObjectType.craft)
                    {
                        pm.mm.map.SetObjectData(new MapNode(mapNode.x, mapNode.y), MapObjectType.empty);
                        pm.mm.map.SetObjectData(new MapNode(_targetX, _targetY), MapObjectType.player);
                        MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(_targetX, _targetY), false, true);
                        RotateBody(_direction, rotationDuration, true, false);
                        return;
                    }
                }

                // The three remaining cases turn in place with a bump. A tile that fits none of
                // them (for example terrain at or above land but not above 8, with no enemy)
                // produces neither movement nor a turn.
                if (pm.mm.map.terrain[_targetX, _targetY] > 8)//물 위
                {
                    MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                    RotateBody(_direction, rotationDuration, true, false);
                }
                else if (pm.mm.map.terrain[_targetX, _targetY] < (int)TileType.land && pm.mm.map.objects[_targetX, _targetY] == (int)MapObjectType.nonstandable) //물 위에 떠있는 돌
                {
                    MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                    RotateBody(_direction, rotationDuration, true, false);
                }
                else if (pm.mm.map.objects[_targetX, _targetY] == (int)MapObjectType.enemy) //적
                {
                    MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                    RotateBody(_direction, rotationDuration, true, false);
                    Debug.Log("!!!!!");
                }
            }
            else//맵 밖(끝 타일)
            {
                // A target outside the map gives the same in-place bump and turn.
                MovePlayer(new MapNode(mapNode.x, mapNode.y), new MapNode(mapNode.x, mapNode.y), false, true);
                RotateBody(_direction, rotationDuration, true, false);
            }

        }

        /// <summary>
        /// Callers must update the map object grid themselves; this method only hides the attack
        /// grid, plays the step, starts the base move and schedules a pickup check on the
        /// destination. force is passed straight to MoveCharacter. Terrain is re-rendered only when
        /// the move crosses into another band of Map.sectorHeight rows.
        /// </summary>
        public void MovePlayer(MapNode beforeMapNode, MapNode afterMapNode, bool force, bool executeCallback)
        {
            pm.prm.SetAttackGridActive(false);

            SetAnimatorTrigger("move", true);
            MoveCharacter(afterMapNode.x, afterMapNode.y, force, false, executeCallback);
            CheckItemGet(afterMapNode.x, afterMapNode.y);

            int _currentStageNumber = GameManager.Instance.currentStageNumber;
            StageModel _stageData = RepositoryManager.Instance.GetStageData(_currentStageNumber);
            // Integer division groups rows into bands. If sectorHeight were 10, a move from row 9
            // to row 10 would change the band from 0 to 1 and trigger a re-render, while a move
            // from 11 to 12 would not.
            int _beforeMapChunkY = beforeMapNode.y / Map.sectorHeight;
            int _afterMapChunkY = afterMapNode.y / Map.sectorHeight;
            if (_beforeMapChunkY != _afterMapChunkY)
            {
                pm.mm.RenderTerrains(afterMapNode.y, _stageData);
            }
        }

        /// <summary>
        /// After a move finishes, the attack grid is placed at the new tile and facing and shown
        /// again (MovePlayer hid it), then stage events on the arrival tile are processed.
        /// </summary>
        public override void OnCharacterMoveComplete()
        {
            pm.prm.SetAttackGridPosition(mapNode, direction);
            pm.prm.SetAttackGridActive(true);

            CheckStageEvent(pm.mm.map);
        }

        public override void OnCharacterMoveCompleteAlways()
        {
            SoundManager.Instance.Play("player_move");
        }

        /// <summary>
        /// A turn only repositions the attack grid; its visibility stays as it was.
        /// </summary>
        public override void OnCharacterRotateComplete()
        {
            pm.prm.SetAttackGridPosition(mapNode, direction);
        }

        /// <summary>
        /// A coroutine is used so that the pickup happens after moveDuration, when the step is
        /// expected to have finished.
        /// </summary>
        public void CheckItemGet(int _x, int _y)
        {
            StartCoroutine(CheckItemGetCo(_x, _y));
        }

        /// <summary>
        /// Handles every FieldItem on the tile. Regular items go to the player. Craft items are
        /// bought with coins, or the player is knocked back. In both cases, if a real (non-default)
        /// piece of the same type is worn and its slot is unlocked, the worn piece is recorded in
        /// itemStorage and dropped at the end.
        /// </summary>
        private IEnumerator CheckItemGetCo(int _x, int _y)
        {
            yield return new WaitForSeconds(moveDuration);

            List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(_x, _y));
            List<ObjectProperty> itemStorage = new List<ObjectProperty>();
            if (objects != null)
            {
                foreach (GameObject obj in objects)
                {
                    if (obj != null && obj.GetComponent<FieldItem>() != null)
                    {
                        FieldItem item = obj.GetComponent<FieldItem>();

                        //일반 아이템
                        if (!item.isCraftItem)
                        {
                            // A locked slot blocks the pickup entirely: the message is shown and
                            // the item is skipped, so it stays on the ground. Default pieces such
                            // as fist or hand are never recorded for dropping.
                            if (item.itemType == ItemType.weapon && weapon.weaponType != WeaponType.fist)
                            {
                                if (pm.prm.equipmentSlots[pm.prm.weaponSlotIndex].isLocked)
                                {
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "slot is locked", Color.black, Vector3.zero);
                                    continue;
                                }
                                ObjectProperty objectProperty = new ObjectProperty();
                                objectProperty.objectId = weapon.itemId;
                                objectProperty.durability = pm.prm.weaponSlot.durability;
                                itemStorage.Add(objectProperty);
                            }
                            else if (item.itemType == ItemType.tool && tool.toolType != ToolType.hand)
                            {
                                if (pm.prm.equipmentSlots[pm.prm.toolSlotIndex].isLocked)
                                {
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "slot is locked", Color.black, Vector3.zero);
                                    continue;
                                }
                                ObjectProperty objectProperty = new ObjectProperty();
                                objectProperty.objectId = tool.itemId;
                                objectProperty.durability = pm.prm.toolSlot.durability;
                                itemStorage.Add(objectProperty);
                            }
                            else if (item.itemType == ItemType.armor && !armor.itemId.Equals("body"))
                            {
                                if (pm.prm.equipmentSlots[pm.prm.armorSlotIndex].isLocked)
                                {
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "slot is locked", Color.black, Vector3.zero);
                                    continue;
                                }
                                ObjectProperty objectProperty = new ObjectProperty();
                                objectProperty.objectId = armor.itemId;
                                objectProperty.durability = pm.prm.armorSlot.durability;
                                itemStorage.Add(objectProperty);
                            }
                            else if (item.itemType == ItemType.shield && !shield.itemId.Equals("lefthand"))
                            {
                                if (pm.prm.equipmentSlots[pm.prm.shieldSlotIndex].isLocked)
                                {
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "slot is locked", Color.black, Vector3.zero);
                                    continue;
                                }
                                ObjectProperty objectProperty = new ObjectProperty();
                                objectProperty.objectId = shield.itemId;
                                objectProperty.durability = pm.prm.shieldSlot.durability;
                                itemStorage.Add(objectProperty);
                            }
                            else if (item.itemType == ItemType.helmet && !helmet.itemId.Equals("head"))
                            {
                                if (pm.prm.equipmentSlots[pm.prm.helmetSlotIndex].isLocked)
                                {
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "slot is locked", Color.black, Vector3.zero);
                                    continue;
                                }
                                ObjectProperty objectProperty = new ObjectProperty();
                                objectProperty.objectId = helmet.itemId;
                                objectProperty.durability = pm.prm.helmetSlot.durability;
                                itemStorage.Add(objectProperty);
                            }


                            //플레이어에게 아이템 추가
                            if (pm.prm.GiveItemToPlayer(new ItemModel(item.itemType, item.itemId, item.itemName, item.itemDesc, item.quantity, item.value), item.durability, item.quantity))
                            {
                                // The item is marked dead only when GiveItemToPlayer reports
                                // success.
                                item.dead = true;
                                SoundManager.Instance.Play("equipment");
                                // The three coin ids show the coin's value from the repository;
                                // every other item shows its quantity and translated name.
                                if (!item.itemId.Equals("coin_yellow") && !item.itemId.Equals("coin_red") && !item.itemId.Equals("coin_blue"))
                                {
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "+" + item.quantity + " " + LanguageManager.Instance.GetTranslate(item.itemId), Color.black, Vector3.zero);
                                }
                                else
                                {
                                    ItemModel coinModel = RepositoryManager.Instance.itemDictionary[item.itemId];
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "+" + coinModel.value + " " + LanguageManager.Instance.GetTranslate("ui_coin"), Color.black, Vector3.zero);
                                }

                                // The info panel is refreshed only when it is open, so it reflects
                                // the new item.
                                if (pm.pum.isInfoPanelActive)
                                {
                                    pm.pum.UpdateInfoPanel();
                                }
                            }
                        }
                        //크래프팅 아이템
                        else
                        {
                            // The price is looked up in the dictionary for the item's type.
                            // Potions are looked up as well. Any other type leaves itemModel null.
                            string itemId = item.itemId;

                            ItemModel itemModel = null;
                            if (item.itemType == ItemType.weapon)
                                itemModel = RepositoryManager.Instance.weaponDictionary[itemId];
                            else if (item.itemType == ItemType.tool)
                                itemModel = RepositoryManager.Instance.toolDictionary[itemId];
                            else if (item.itemType == ItemType.armor)
                                itemModel = RepositoryManager.Instance.armorDictionary[itemId];
                            else if (item.itemType == ItemType.shield)
                                itemModel = RepositoryManager.Instance.shieldDictionary[itemId];
                            else if (item.itemType == ItemType.helmet)
                                itemModel = RepositoryManager.Instance.helmetDictionary[itemId];
                            else if (item.itemType == ItemType.potion)
                                itemModel = RepositoryManager.Instance.potionDictionary[itemId];

                            // A balance equal to the price is enough, so 50 coins buy a 50-coin
                            // item.
                            bool isBuyable = ScoreManager.Instance.GetCoinBalance() >= itemModel.price;
                            // Potions are never checked for a lock, so for them only the coin
                            // check applies.
                            bool isSlotLocked = (item.itemType == ItemType.weapon && pm.prm.equipmentSlots[pm.prm.weaponSlotIndex].isLocked) ||
                                (item.itemType == ItemType.tool && pm.prm.equipmentSlots[pm.prm.toolSlotIndex].isLocked) ||
                                (item.itemType == ItemType.armor && pm.prm.equipmentSlots[pm.prm.armorSlotIndex].isLocked) ||
                                (item.itemType == ItemType.shield && pm.prm.equipmentSlots[pm.prm.shieldSlotIndex].isLocked) ||
                                (item.itemType == ItemType.helmet && pm.prm.equipmentSlots[pm.prm.helmetSlotIndex].isLocked);

                            if (isSlotLocked)
                            {
                                Debug.Log("not enough coin");
                                // The knockback direction is the opposite of the current facing:
                                // facing Up pushes the player Down, and facing Right pushes Left.
                                Direction _knockBackDirection = Direction.Up;
                                if (direction == Direction.Up)
                                {
                                    _knockBackDirection = Direction.Down;
                                }
                                else if (direction == Direction.Right)
                                {
                                    _knockBackDirection = Direction.Left;
                                }
                                else if (direction == Direction.Down)
                                {
                                    _knockBackDirection = Direction.Up;
                                }
                                else if (direction == Direction.Left)
                                {
                                    _knockBackDirection = Direction.Right;
                                }
                                MapNode _knockBackMapNode = GetKnockBackMapNode(_knockBackDirection);
                                // GetKnockBackMapNode returns the current tile when the tile
                                // behind is blocked. In that case the empty-then-player order
                                // leaves the same tile marked as player, so the order of these two
                                // calls matters.
                                pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                                pm.mm.map.SetObjectData(_knockBackMapNode, MapObjectType.player);
                                pm.mm.map.UpdateGridValues(mapNode);
                                pm.mm.map.UpdateGridValues(_knockBackMapNode);

                                // force is true here, unlike normal moves. The player is pushed
                                // off the shop tile, so arriving does not immediately retry the
                                // purchase.
                                MovePlayer(mapNode, _knockBackMapNode, true, true);
                                pm.pum.MakeCanvasMessageHud(gameObject.transform, "slot is locked", Color.black, Vector3.zero);
                                SoundManager.Instance.Play("material_shortage");
                            }
                            else if (isBuyable)
                            {
                                // Coins are taken before GiveItemToPlayer is called, and the coin
                                // UI shows the new balance.
                                SoundManager.Instance.Play("coin_use");
                                ScoreManager.Instance.RemoveCoinFromBalance(itemModel.price);
                                pm.pum.UpdateCoinUI(ScoreManager.Instance.GetCoinBalance());


                                // The worn piece is recorded for dropping just as for regular
                                // items. A locked slot was already handled above, so no lock check
                                // is needed here.
                                if (item.itemType == ItemType.weapon && weapon.weaponType != WeaponType.fist)
                                {
                                    ObjectProperty objectProperty = new ObjectProperty();
                                    objectProperty.objectId = weapon.itemId;
                                    objectProperty.durability = pm.prm.weaponSlot.durability;
                                    itemStorage.Add(objectProperty);
                                }
                                else if (item.itemType == ItemType.tool && tool.toolType != ToolType.hand)
                                {
                                    ObjectProperty objectProperty = new ObjectProperty();
                                    objectProperty.objectId = tool.itemId;
                                    objectProperty.durability = pm.prm.toolSlot.durability;
                                    itemStorage.Add(objectProperty);
                                }
                                else if (item.itemType == ItemType.armor && !armor.itemId.Equals("body"))
                                {
                                    ObjectProperty objectProperty = new ObjectProperty();
                                    objectProperty.objectId = armor.itemId;
                                    objectProperty.durability = pm.prm.armorSlot.durability;
                                    itemStorage.Add(objectProperty);
                                }
                                else if (item.itemType == ItemType.shield && !shield.itemId.Equals("lefthand"))
                                {
                                    ObjectProperty objectProperty = new ObjectProperty();
                                    objectProperty.objectId = shield.itemId;
                                    objectProperty.durability = pm.prm.shieldSlot.durability;
                                    itemStorage.Add(objectProperty);
                                }
                                else if (item.itemType == ItemType.helmet && !helmet.itemId.Equals("head"))
                                {
                                    ObjectProperty objectProperty = new ObjectProperty();
                                    objectProperty.objectId = helmet.itemId;
                                    objectProperty.durability = pm.prm.helmetSlot.durability;
                                    itemStorage.Add(objectProperty);
                                }


                                //플레이어에게 아이템 추가
                                if (pm.prm.GiveItemToPlayer(new ItemModel(item.itemType, item.itemId, item.itemName, item.itemDesc, item.quantity, item.value), item.durability, item.quantity))
                                {
                                    item.dead = true;
                                    SoundManager.Instance.Play("craft");
                                    pm.pum.MakeCanvasMessageHud(gameObject.transform, "+" + item.quantity + " " + LanguageManager.Instance.GetTranslate(item.itemId), Color.black, Vector3.zero);
                                }

                                // Runs after every successful purchase, whatever GiveItemToPlayer
                                // returned.
                                pm.om.UpdateCraftItemMessage();

                            }
                            else
                            {
                                // Same opposite-direction knockback as for a locked slot. In
                                // addition, the player says a line, a shortage sound plays, and
                                // the ad-and-coin wrapper is shown.
                                Debug.Log("not enough coin");
                                Direction _knockBackDirection = Direction.Up;
                                if (direction == Direction.Up)
                                {
                                    _knockBackDirection = Direction.Down;
                                }
                                else if (direction == Direction.Right)
                                {
                                    _knockBackDirection = Direction.Left;
                                }
                                else if (direction == Direction.Down)
                                {
                                    _knockBackDirection = Direction.Up;
                                }
                                else if (direction == Direction.Left)
                                {
                                    _knockBackDirection = Direction.Right;
                                }
                                MapNode _knockBackMapNode = GetKnockBackMapNode(_knockBackDirection);
                                pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                                pm.mm.map.SetObjectData(_knockBackMapNode, MapObjectType.player);
                                pm.mm.map.UpdateGridValues(mapNode);
                                pm.mm.map.UpdateGridValues(_knockBackMapNode);


                                MovePlayer(mapNode, _knockBackMapNode, true, true);
                                Speak(string.Empty, LanguageManager.Instance.GetTranslate("sc_player_notenoughcoin"));
                                SoundManager.Instance.Play("material_shortage");
                                pm.pum.adAndCoinWrapper.SetActive(true);
                                pm.pum.DisableAdAndCoinButton(5);
                            }

                        }


                    }
                }


            }


            // Drops go to the player's mapNode at this moment, one object each with the durability
            // it had in its slot. After a knockback this is the tile the player was pushed to, not
            // the shop tile.
            if (itemStorage.Count > 0)
            {
                for (int i = 0; i < itemStorage.Count; i++)
                {
                    pm.om.SpawnObject(mapNode, MapObjectType.item, itemStorage[i], itemStorage[i].durability, 1);
                }
            }
        }

        /// <summary>
        /// Spends one use of the given equipment type. Default pieces (fist, hand, body, lefthand,
        /// head) are skipped. ProcessDurability returns what is left: above zero only the slot UI
        /// updates, at zero or below the item breaks, its visuals are cleared and its slot is
        /// unlocked.
        /// </summary>
        public void UseEquipmentDurability(ItemType itemType)
        {
            if (itemType == ItemType.weapon && weapon.weaponType != WeaponType.fist)
            {
                int _remainingDurability = pm.prm.weaponSlot.ProcessDurability();
                if (_remainingDurability > 0)
                {
                    pm.pum.UpdateSlotDurability(pm.prm.weaponSlotIndex);
                }
                else
                {
                    // A broken weapon leaves the player with the fist fallback. The visuals are
                    // cleared, the attack grid is updated for the new range, the capacity HUD is
                    // hidden, and the message shows the translated type name with a fixed suffix.
                    pm.prm.BreakItemInSlot(pm.prm.weaponSlotIndex);
                    pm.prm.ClearWeaponOrToolFromPlayer();
                    animator.SetBool("isEquipped", false);
                    pm.prm.UpdateAttackGrid();
                    SoundManager.Instance.Play("block");
                    pm.pum.MakeCanvasMessageHud(pm.prm.player.transform, LanguageManager.Instance.GetTranslate("ui_" + itemType.ToString().ToLower()) + "  损坏", Color.red, new Vector3(0, -1.5f, 0f));

                    pm.prm.equipmentSlots[pm.prm.weaponSlotIndex].isLocked = false;

                    capacityHUD.SetCapacityHUDActive(false);

                    // Stopping the reload keeps ReloadProjectileCo from refilling remainProjectile
                    // from whatever weapon is equipped later. remainProjectile itself is left as
                    // it is.
                    if (reloadingCoroutine != null)
                    {
                        StopCoroutine(reloadingCoroutine);
                        isProjectileReloading = false;
                    }
                }
            }
            else if (itemType == ItemType.tool && tool.toolType != ToolType.hand)
            {
                int _remainingDurability = pm.prm.toolSlot.ProcessDurability();
                if (_remainingDurability > 0)
                {
                    pm.pum.UpdateSlotDurability(pm.prm.toolSlotIndex);
                }
                else
                {
                    // When the tool breaks, a real weapon goes back into the hand. With only the
                    // fist, the hand is emptied and the equipped animation flag is cleared.
                    pm.prm.BreakItemInSlot(pm.prm.toolSlotIndex);
                    if (weapon.weaponType != WeaponType.fist)
                        pm.prm.SetWeaponOrToolToPlayer(weapon);
                    else
                    {
                        pm.prm.ClearWeaponOrToolFromPlayer();
                        animator.SetBool("isEquipped", false);
                    }
                    SoundManager.Instance.Play("block");

                    pm.prm.equipmentSlots[pm.prm.toolSlotIndex].isLocked = false;
                }
            }
            else if (itemType == ItemType.armor && !armor.itemId.Equals("body"))
            {
                int _remainingDurability = pm.prm.armorSlot.ProcessDurability();
                if (_remainingDurability > 0)
                {
                    pm.pum.UpdateSlotDurability(pm.prm.armorSlotIndex);
                }
                else
                {
                    // Armor, shield and helmet share one pattern: the slot is cleared, the visual
                    // is removed, a sound plays and the slot is unlocked. Because defense reads
                    // these slots, a broken piece stops counting toward the block chance at once.
                    pm.prm.BreakItemInSlot(pm.prm.armorSlotIndex);
                    pm.prm.ClearArmorFromPlayer();
                    SoundManager.Instance.Play("block");

                    pm.prm.equipmentSlots[pm.prm.armorSlotIndex].isLocked = false;
                }
            }
            else if (itemType == ItemType.shield && !shield.itemId.Equals("lefthand"))
            {
                int _remainingDurability = pm.prm.shieldSlot.ProcessDurability();
                if (_remainingDurability > 0)
                {
                    pm.pum.UpdateSlotDurability(pm.prm.shieldSlotIndex);
                }
                else
                {
                    pm.prm.BreakItemInSlot(pm.prm.shieldSlotIndex);
                    pm.prm.ClearShieldFromPlayer();
                    SoundManager.Instance.Play("block");

                    pm.prm.equipmentSlots[pm.prm.shieldSlotIndex].isLocked = false;
                }
            }
            else if (itemType == ItemType.helmet && !helmet.itemId.Equals("head"))
            {
                int _remainingDurability = pm.prm.helmetSlot.ProcessDurability();
                if (_remainingDurability > 0)
                {
                    pm.pum.UpdateSlotDurability(pm.prm.helmetSlotIndex);
                }
                else
                {
                    pm.prm.BreakItemInSlot(pm.prm.helmetSlotIndex);
                    pm.prm.ClearHelmetFromPlayer(true);
                    SoundManager.Instance.Play("block");

                    pm.prm.equipmentSlots[pm.prm.helmetSlotIndex].isLocked = false;
                }
            }
        }


        /// <summary>
        /// Resolves a swing in the current facing; Action itself does not call it. A tree or rock
        /// in front takes tool damage. Anything else takes weapon damage on the attack grid or from
        /// a projectile. Every path that deals damage ends by starting AttackCo.
        /// </summary>
        public void Attack()
        {
            ThingType thingType = GetThingInFrontOfPlayer(direction, pm.mm.map);

            // Only the first FieldThing on the tile ahead is hit. Its type was already found by
            // GetThingInFrontOfPlayer, so the cast below matches that type.
            if (thingType == ThingType.tree || thingType == ThingType.rock)
            {
                MapNode _interactionGridInfo = GetInteractionGrid(direction, pm.mm.map);
                List<GameObject> _list = pm.om.GetObjectsFromDic(new MapNode(_interactionGridInfo.x, _interactionGridInfo.y));
                if (_list != null)
                {
                    foreach (GameObject obj in _list)
                    {
                        FieldThing fieldThing = obj.GetComponent<FieldThing>();
                        if (fieldThing != null)
                        {
                            if (fieldThing.thingType == ThingType.tree)
                            {
                                Tree tree = (Tree)fieldThing;
                                // The matching tool deals double efficiency: an axe with
                                // efficiency 3 deals 6 to a tree, and any other tool deals 3.
                                tree.TakeDamage(tool.toolType == ToolType.axe ? tool.stats.efficiency * 2 : tool.stats.efficiency, direction, false, gameObject.tag);

                                if (tool.toolType == ToolType.axe)
                                {
                                    SoundManager.Instance.Play("axe_chop");
                                }
                                else if (tool.toolType == ToolType.pickaxe)
                                {
                                    SoundManager.Instance.Play("punch");
                                }
                                else if (tool.toolType == ToolType.hand)
                                {
                                    SoundManager.Instance.Play("punch");
                                }

                                // A tool use is spent on every hit. The hand fallback is skipped
                                // inside UseEquipmentDurability.
                                UseEquipmentDurability(ItemType.tool);

                                StartCoroutine(AttackCo());

                                return;
                            }
                            else if (fieldThing.thingType == ThingType.rock)
                            {
                                Rock rock = (Rock)fieldThing;
                                // The pickaxe doubles damage on rocks just as the axe does on
                                // trees.
                                rock.TakeDamage(tool.toolType == ToolType.pickaxe ? tool.stats.efficiency * 2 : tool.stats.efficiency, direction, false, gameObject.tag);

                                if (tool.toolType == ToolType.pickaxe)
                                {
                                    SoundManager.Instance.Play("pickaxe_chop");
                                }
                                else if (tool.toolType == ToolType.axe)
                                {
                                    SoundManager.Instance.Play("punch");
                                }
                                else if (tool.toolType == ToolType.hand)
                                {
                                    SoundManager.Instance.Play("punch");
                                }

                                UseEquipmentDurability(ItemType.tool);

                                StartCoroutine(AttackCo());
                                return;
                            }

                        }
                    }
                }




            }
            else
            {
                // The slash effect and sound play before the weapon-type split. Bow and crossbow
                // fire a projectile and return without a grid hit. The shotgun spends a shot and
                // then hits the grid like a melee weapon.
                SlashEffect();

                if (weapon.weaponType == WeaponType.fist)
                {
                    SoundManager.Instance.Play("dagger2");
                }
                else if (weapon.weaponType == WeaponType.dagger)
                {
                    SoundManager.Instance.Play("dagger2");
                }
                else if (weapon.weaponType == WeaponType.longsword)
                {
                    SoundManager.Instance.Play("dagger2");
                }
                else if (weapon.weaponType == WeaponType.broadsword)
                {
                    SoundManager.Instance.Play("dagger2");
                }
                else if (weapon.weaponType == WeaponType.waraxe)
                {
                    SoundManager.Instance.Play("dagger2");
                }
                else if (weapon.weaponType == WeaponType.warhammer)
                {
                    SoundManager.Instance.Play("warhammer");
                }
                else if (weapon.weaponType == WeaponType.spear)
                {
                    SoundManager.Instance.Play("dagger2");
                }
                else if (weapon.weaponType == WeaponType.crossbow || weapon.weaponType == WeaponType.bow)
                {
                    FireProjectile();
                    UseEquipmentDurability(ItemType.weapon);
                    StartCoroutine(AttackCo());
                    return;
                }
                else if (weapon.weaponType == WeaponType.shotgun)
                {
                    UseProjectile();
                    SoundManager.Instance.Play("shotgun");
                }

                // Melee damage is buffedAttack with no critical roll. Enemies and field objects on
                // the same grid are both hit, and knockback follows the weapon's flag.
                List<MapNode> _attackGrid = GetAttackGrid(weapon, direction, pm.mm.map);
                pm.em.AttackOnGrids(_attackGrid, false, buffedAttack, direction, weapon.isKnockBack, gameObject.tag);
                pm.om.AttackOnGrids(_attackGrid, buffedAttack, direction, weapon.isKnockBack, gameObject.tag);

                // The fist has no durability; UseEquipmentDurability would skip it anyway.
                if (weapon.weaponType != WeaponType.fist)
                {
                    UseEquipmentDurability(ItemType.weapon);
                }

                StartCoroutine(AttackCo());

            }

        }

        /// <summary>
        /// Input is released after half the swing time. At normal speed attackDuration is 0.4, so
        /// Action accepts input again 0.2 seconds after Attack.
        /// </summary>
        private IEnumerator AttackCo()
        {
            yield return new WaitForSeconds(attackDuration / 2f);
            isPlayerAttacking = false;
        }

        /// <summary>
        /// Each range offset is stored as if facing Up and rotated for the given direction. The
        /// offset (0, -1) lands on (x, y - 1) facing Up, (x + 1, y) facing Right, (x, y + 1) facing
        /// Down and (x - 1, y) facing Left. Offsets that fall off the map are skipped.
        /// </summary>
        private bool IsEnemyInRange(WeaponModel _weapon, Direction _direction, Map map)
        {
            foreach (MapNode range in _weapon.range)
            {
                MapNode gridInfo = new MapNode(0, 0);
                if (_direction == Direction.Up)
                {
                    gridInfo = new MapNode(mapNode.x + range.x, mapNode.y + range.y);
                }
                else if (_direction == Direction.Right)
                {
                    gridInfo = new MapNode(mapNode.x - range.y, mapNode.y + range.x);
                }
                else if (_direction == Direction.Down)
                {
                    gridInfo = new MapNode(mapNode.x - range.x, mapNode.y - range.y);
                }
                else if (_direction == Direction.Left)
                {
                    gridInfo = new MapNode(mapNode.x + range.y, mapNode.y - range.x);
                }

                if (gridInfo.x >= 0 && gridInfo.x < map.width && gridInfo.y >= 0 && gridInfo.y < map.height)
                {
                    // For single-hit weapons the offsets are scanned in list order, and the first
                    // nonstandable tile ends the search with false. A blocking object listed
                    // before the enemy hides it. Multi-hit weapons ignore obstacles.
                    if (!_weapon.isMultipleHit)
                    {
                        if (pm.mm.map.objects[gridInfo.x, gridInfo.y] == (int)MapObjectType.nonstandable)//투사체 방어
                        {
                            return false;
                        }
                        else if (pm.mm.map.objects[gridInfo.x, gridInfo.y] == (int)MapObjectType.enemy)//적
                            return true;
                    }
                    else
                    {
                        if (pm.mm.map.objects[gridInfo.x, gridInfo.y] == (int)MapObjectType.enemy)//적
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the type of the first FieldThing on the adjacent tile, or none when the tile is
        /// off the map or holds no FieldThing.
        /// </summary>
        private ThingType GetThingInFrontOfPlayer(Direction _direction, Map map)
        {
            MapNode gridInfo = new MapNode(0, 0);
            if (_direction == Direction.Up)
            {
                gridInfo = new MapNode(mapNode.x, mapNode.y - 1);
            }
            else if (_direction == Direction.Right)
            {
                gridInfo = new MapNode(mapNode.x + 1, mapNode.y);
            }
            else if (_direction == Direction.Down)
            {
                gridInfo = new MapNode(mapNode.x, mapNode.y + 1);
            }
            else if (_direction == Direction.Left)
            {
                gridInfo = new MapNode(mapNode.x - 1, mapNode.y);
            }

            if (gridInfo.x >= 0 && gridInfo.x < map.width && gridInfo.y >= 0 && gridInfo.y < map.height)
            {
                List<GameObject> _list = pm.om.GetObjectsFromDic(new MapNode(gridInfo.x, gridInfo.y));
                if (_list != null)
                {
                    foreach (GameObject obj in _list)
                    {
                        if (obj.GetComponent<FieldThing>() != null)
                        {
                            FieldThing fieldThing = obj.GetComponent<FieldThing>();
                            return fieldThing.thingType;
                        }
                    }
                }

                return ThingType.none;
            }

            return ThingType.none;
        }

        /// <summary>
        /// Returns the adjacent tile in the given direction, or the player's own tile when that
        /// neighbour is off the map.
        /// </summary>
        public MapNode GetInteractionGrid(Direction _direction, Map map)
        {
            MapNode gridInfo = new MapNode(0, 0);
            if (_direction == Direction.Up)
            {
                gridInfo = new MapNode(mapNode.x, mapNode.y - 1);
            }
            else if (_direction == Direction.Right)
            {
                gridInfo = new MapNode(mapNode.x + 1, mapNode.y);
            }
            else if (_direction == Direction.Down)
            {
                gridInfo = new MapNode(mapNode.x, mapNode.y + 1);
            }
            else if (_direction == Direction.Left)
            {
                gridInfo = new MapNode(mapNode.x - 1, mapNode.y);
            }

            if (gridInfo.x >= 0 && gridInfo.x < map.width && gridInfo.y >= 0 && gridInfo.y < map.height)
            {
                return gridInfo;
            }
            else
            {
                return mapNode;
            }

        }


        /// <summary>
        /// Uses the same rotation of range offsets as IsEnemyInRange and keeps only tiles on the
        /// map. For single-hit weapons the list is cut after the first enemy or nonstandable tile,
        /// which is itself included. For example, with three tiles ahead and an enemy on the
        /// second, only the first two are hit.
        /// </summary>
        private List<MapNode> GetAttackGrid(WeaponModel _weapon, Direction _direction, Map map)
        {
            List<MapNode> _grid = new List<MapNode>();

            foreach (MapNode range in _weapon.range)
            {
                MapNode gridInfo = new MapNode(0, 0);
                if (_direction == Direction.Up)
                {
                    gridInfo = new MapNode(mapNode.x + range.x, mapNode.y + range.y);
                }
                else if (_direction == Direction.Right)
                {
                    gridInfo = new MapNode(mapNode.x - range.y, mapNode.y + range.x);
                }
                else if (_direction == Direction.Down)
                {
                    gridInfo = new MapNode(mapNode.x - range.x, mapNode.y - range.y);
                }
                else if (_direction == Direction.Left)
                {
                    gridInfo = new MapNode(mapNode.x + range.y, mapNode.y - range.x);
                }

                if (gridInfo.x >= 0 && gridInfo.x < map.width && gridInfo.y >= 0 && gridInfo.y < map.height)
                {
                    _grid.Add(gridInfo);
                }
            }

            if (!_weapon.isMultipleHit)
            {
                List<MapNode> _tempGrid = new List<MapNode>();
                // Inside this loop mapNode is the loop variable and shadows the player's field of
                // the same name.
                foreach (MapNode mapNode in _grid)
                {
                    _tempGrid.Add(mapNode);
                    if (map.objects[mapNode.x, mapNode.y] == (int)MapObjectType.enemy)
                        break;
                    else if (map.objects[mapNode.x, mapNode.y] == (int)MapObjectType.nonstandable)
                        break;
                }

                return _tempGrid;
            }



            return _grid;
        }

        /// <summary>
        /// Hits whose source tag is "Player", hits after death and hits during the invincible flash
        /// are all ignored. Durability is spent on the armor pieces before the block roll, so a
        /// piece that breaks on this hit no longer adds to defense.
        /// </summary>
        public override void TakeDamage(int damage, Direction _direction, bool isKnockBack, string from)
        {
            if (from.Equals("Player"))
                return;

            if (dead)
                return;

            if (isPlayerInvincible)
                return;


            // The piece whose slot was selected last loses durability last. When none of the three
            // slots is the last selected one, the order is armor, shield, helmet.
            if (pm.pum.lastSelectSlotIndex == pm.prm.helmetSlotIndex)
            {
                UseEquipmentDurability(ItemType.armor);
                UseEquipmentDurability(ItemType.shield);
                UseEquipmentDurability(ItemType.helmet);
            }
            else if (pm.pum.lastSelectSlotIndex == pm.prm.armorSlotIndex)
            {
                UseEquipmentDurability(ItemType.helmet);
                UseEquipmentDurability(ItemType.shield);
                UseEquipmentDurability(ItemType.armor);
            }
            else if (pm.pum.lastSelectSlotIndex == pm.prm.shieldSlotIndex)
            {
                UseEquipmentDurability(ItemType.helmet);
                UseEquipmentDurability(ItemType.armor);
                UseEquipmentDurability(ItemType.shield);
            }
            else
            {
                UseEquipmentDurability(ItemType.armor);
                UseEquipmentDurability(ItemType.shield);
                UseEquipmentDurability(ItemType.helmet);
            }

            // Defense 40 gives a 50% block chance, truncated in between: defense 20 gives 25,
            // defense 30 gives 37, and defense 80 or more blocks every hit, since the roll is at
            // most 99. A blocked hit costs no health.
            int blockRate = (int)((defense / 40f) * 50f);

            if (UnityEngine.Random.Range(0, 100) < blockRate)
            {
                pm.pum.MakeCanvasMessageHud(gameObject.transform, LanguageManager.Instance.GetTranslate("ui_block"), Color.green, Vector3.zero);
                SoundManager.Instance.Play("block");
            }
            else
            {
                pm.cc.Shake(0.05f, 0.2f);

                DamageEffect();

                SoundManager.Instance.Play("player_damage");

                // Knockback pushes the player one tile in the attack's direction, and only when
                // the player is not already moving and the hit will not be lethal. For example,
                // with health 5 a 5-damage hit gives no knockback.
                if (isCharacterMoving == false && isKnockBack == true && health > damage)
                {
                    MapNode _knockBackMapNode = GetKnockBackMapNode(_direction);
                    pm.mm.map.SetObjectData(mapNode, MapObjectType.empty);
                    pm.mm.map.SetObjectData(_knockBackMapNode, MapObjectType.player);
                    pm.mm.map.UpdateGridValues(mapNode);
                    pm.mm.map.UpdateGridValues(_knockBackMapNode);

                    MovePlayer(mapNode, _knockBackMapNode, false, true);
                }

                pm.pum.MakeCanvasMessageHud(gameObject.transform, damage.ToString(), Color.red, Vector3.zero);

                //Health HUD
                health -= damage;
                // Health is lowered after any knockback and refreshed on the HUD. The dead check
                // lets Die run only once even if health is already below zero.
                pm.pum.UpdateHealthUI();

                if (health <= 0 && !dead)
                {
                    Die(from);
                }
            }
        }

        /// <summary>
        /// Returns the neighbouring tile in the given direction when it is on the map and walkable
        /// by the same rule Action uses for steps (terrain below land; object empty, standable,
        /// item or craft). Otherwise it returns the current tile, and the knockback turns into an
        /// in-place bump.
        /// </summary>
        public MapNode GetKnockBackMapNode(Direction _direction)
        {
            MapNode _gridInfo = new MapNode(mapNode.x, mapNode.y);
            if (_direction == Direction.Up)
            {
                _gridInfo.y--;
            }
            else if (_direction == Direction.Right)
            {
                _gridInfo.x++;
            }
            else if (_direction == Direction.Down)
            {
                _gridInfo.y++;
            }
            else if (_direction == Direction.Left)
            {
                _gridInfo.x--;
            }

            // Writing the bound as <= width - 1 is the same as < width used elsewhere.
            if (_gridInfo.x >= 0 && _gridInfo.x <= pm.mm.map.width - 1 && _gridInfo.y >= 0 && _gridInfo.y <= pm.mm.map.height - 1)
            {
                if (pm.mm.map.terrain[_gridInfo.x, _gridInfo.y] < (int)TileType.land)
                {
                    if (pm.mm.map.objects[_gridInfo.x, _gridInfo.y] == (int)MapObjectType.empty)//잔디
                    {
                        return _gridInfo;
                    }
                    else if (pm.mm.map.objects[_gridInfo.x, _gridInfo.y] == (int)MapObjectType.standable)
                    {
                        return _gridInfo;
                    }
                    else if (pm.mm.map.objects[_gridInfo.x, _gridInfo.y] == (int)MapObjectType.item)
                    {
                        return _gridInfo;
                    }
                    else if (pm.mm.map.objects[_gridInfo.x, _gridInfo.y] == (int)MapObjectType.craft)
                    {
                        return _gridInfo;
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
                return mapNode;
            }
        }


        /// <summary>
        /// The effect is rotated around the vertical axis by 0, 90, 180 or 270 degrees for Up,
        /// Right, Down and Left. It is placed on the adjacent tile, computed from pm.prm.player's
        /// direction rather than this object's own field.
        /// </summary>
        public void SlashEffect()
        {
            Quaternion _rotation = Quaternion.identity;
            if (direction == Direction.Up)
            {
                _rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else if (direction == Direction.Right)
            {
                _rotation = Quaternion.Euler(new Vector3(0, 90, 0));
            }
            else if (direction == Direction.Down)
            {
                _rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            }
            else if (direction == Direction.Left)
            {
                _rotation = Quaternion.Euler(new Vector3(0, 270, 0));
            }


            GameObject effect = null;
            if (weapon.weaponType == WeaponType.broadsword || weapon.weaponType == WeaponType.waraxe)
            {
                MapNode interactionGridInfo = GetInteractionGrid(pm.prm.player.direction, pm.mm.map);
                effect = Instantiate(broadSwordEffect, pm.mm.GetPositionFromMapNode(interactionGridInfo), _rotation);
            }
            else if (weapon.weaponType == WeaponType.longsword || weapon.weaponType == WeaponType.warhammer)
            {
                MapNode interactionGridInfo = GetInteractionGrid(pm.prm.player.direction, pm.mm.map);
                effect = Instantiate(longSwordEffect, pm.mm.GetPositionFromMapNode(interactionGridInfo), _rotation);
            }
            else if (weapon.weaponType == WeaponType.spear)
            {
                MapNode interactionGridInfo = GetInteractionGrid(pm.prm.player.direction, pm.mm.map);
                effect = Instantiate(spearEffect, pm.mm.GetPositionFromMapNode(interactionGridInfo), _rotation);
            }
            else if (weapon.weaponType == WeaponType.dagger)
            {
                MapNode interactionGridInfo = GetInteractionGrid(pm.prm.player.direction, pm.mm.map);
                effect = Instantiate(daggerEffect, pm.mm.GetPositionFromMapNode(interactionGridInfo), _rotation);
            }

            if (effect != null)
            {
                ParticleSystem ps = effect.GetComponentInChildren<ParticleSystem>();
                // Only the first particle system found under the effect gets its start color set
                // to white.
                ps.startColor = Color.white;
            }

        }

        public void DamageEffect()
        {
            // Invincibility starts at once, before the first frame of the flash, so a second hit
            // in the same frame is already ignored.
            isPlayerInvincible = true;
            StartCoroutine(DamageEffectCo());
        }

        /// <summary>
        /// Eight cycles of 0.0625 seconds on and 0.0625 seconds off give one second of flashing and
        /// invincibility. Renderers on the EquipItem layer keep their materials throughout, and
        /// every other renderer is restored from bodyMaterial by index.
        /// </summary>
        private IEnumerator DamageEffectCo()
        {
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < bodyRenderer.Length; j++)
                {
                    if (bodyRenderer[j].gameObject.layer == LayerMask.NameToLayer("EquipItem"))
                        continue;

                    bodyRenderer[j].material = damagedMaterial;
                }

                yield return new WaitForSeconds(0.0625f);

                for (int j = 0; j < bodyRenderer.Length; j++)
                {
                    if (bodyRenderer[j].gameObject.layer == LayerMask.NameToLayer("EquipItem"))
                        continue;

                    bodyRenderer[j].material = bodyMaterial[j];
                }

                yield return new WaitForSeconds(0.0625f);
            }

            isPlayerInvincible = false;
        }


        /// <summary>
        /// The cause of death is recorded first. If the player has already been revived, the game
        /// ends: the death ring and attack grid are hidden, the best score is raised when beaten,
        /// and game over runs. Otherwise a fall animation at normal speed, the dead panel and a
        /// camera zoom toward basicCameraSize minus 2 start, and the revive choice is left to other
        /// code.
        /// </summary>
        protected override void Die(String from)
        {
            dead = true;
            pm.prm.isPlayerDead = true;
            pm.lastHitFrom = from;
            if (GameManager.Instance.isPlayerRevived)//2nd Death
            {
                pm.isGamePlaying = false;

                deathRing.gameObject.SetActive(false);
                pm.prm.SetAttackGridActive(false);
                pm.pum.GameOverWithoutRevive();

                if (ScoreManager.Instance.GetScore() > ScoreManager.Instance.GetBestScore())
                {
                    ScoreManager.Instance.SetBestScore(ScoreManager.Instance.GetScore());
                }

                pm.cc.clamp = false;
                pm.GameOver();
            }
            else
            {
                pm.isGamePlaying = false;

                animator.speed = 1f;
                animator.SetTrigger("fall");
                pm.prm.SetAttackGridActive(false);
                pm.pum.DeadPanelFall();

                pm.cc.clamp = false;
                pm.cc.Zoom(pm.cc.basicCameraSize - 2f, 1f);
            }



        }

        /// <summary>
        /// The HUD is created on first use and then only updated, so repeated lines reuse one
        /// message box above the player.
        /// </summary>
        public void Speak(string title, string message)
        {
            if (messageHUD == null)
            {
                messageHUD = pm.pum.MakeMessageHUD(gameObject.transform, title, message, hudOffset, false);
            }
            else
            {
                messageHUD.UpdateMessageUI(title, message);
            }
        }

        /// <summary>
        /// Every StageEvent on the player's current tile has its message passed to
        /// pm.ProcessStageEvent, in list order.
        /// </summary>
        private void CheckStageEvent(Map map)
        {
            List<GameObject> objects = pm.om.GetObjectsFromDic(new MapNode(mapNode.x, mapNode.y));
            if (objects != null)
            {
                foreach (GameObject obj in objects)
                {
                    if (obj.GetComponent<StageEvent>() != null)
                    {
                        StageEvent stageEvent = obj.GetComponent<StageEvent>();
                        pm.ProcessStageEvent(stageEvent.message);
                    }
                }
            }


        }


        /// <summary>
        /// Sets animator speed and attackDuration from the weapon's attack speed. Speed times
        /// duration is about 0.4 at every level: 2 × 0.2, 1.3333 × 0.3, 1 × 0.4, 0.8 × 0.5 and
        /// 0.6666 × 0.6. An interaction forces speed 1 and duration 0.4; MovePlayer passes true, so
        /// steps always animate at speed 1. An attack speed outside these five values leaves the
        /// previous settings in place.
        /// </summary>
        private void SetAnimatorTrigger(string name, bool isInteraction)
        {
            //Attack
            if (weapon.stats.attackSpeed == AttackSpeed.veryfast)
            {
                animator.speed = 2f;
                attackDuration = 0.2f;
            }
            else if (weapon.stats.attackSpeed == AttackSpeed.fast)
            {
                animator.speed = 1.3333f;
                attackDuration = 0.3f;
            }
            else if (weapon.stats.attackSpeed == AttackSpeed.normal)
            {
                animator.speed = 1f;
                attackDuration = 0.4f;
            }
            else if (weapon.stats.attackSpeed == AttackSpeed.slow)
            {
                animator.speed = 0.8f;
                attackDuration = 0.5f;
            }
            else if (weapon.stats.attackSpeed == AttackSpeed.veryslow)
            {
                animator.speed = 0.6666f;
                attackDuration = 0.6f;
            }

            if (isInteraction)
            {
                animator.speed = 1f;
                attackDuration = 0.4f;
            }

            if (name.Equals("move"))
            {
                // The leg bool is flipped before the move trigger fires, so the animator reads the
                // new value for this step.
                isRightLeg = !isRightLeg;
                animator.SetBool("isRightLeg", isRightLeg);
            }

            animator.SetTrigger(name);

        }



    }

}
