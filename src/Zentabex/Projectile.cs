/*
 * Projectile entity placed on a map cell, facing a direction, that lives for a time scaled by its
 * range. On a hit it damages a Player, Enemy, Box or Door chosen by tag, then destroys itself.
 * Expiry also destroys it, and either way it spawns the optional death particle at its tip.
 */
using UnityEngine;

namespace Zentabex
{
    public class Projectile : Entity
    {
        public Transform body;
        public Animator animator;
        float lifeTime;

        public int attack;
        public int range;
        public LayerMask attackMask;
        public Animator[] animators;
        public string from;
        public ParticleSystem deathEffect;
        public Transform tipTransform;

        public void Start()
        {
            // lifeTime is read here, so Init has to run before Start, for example in the frame the
            // projectile is instantiated; otherwise it is still 0.
            Invoke("DestroyProjectile", lifeTime);
        }

        public void Init(MapNode _grid, Direction _direction, int _attack, int _range, bool _isGravity, LayerMask _attackMask, string _from)
        {
            mapNode.x = _grid.x;
            mapNode.y = _grid.y;
            transform.position = pm.mm.GetPositionFromMapNode(mapNode);  
            SetDirection(_direction);
            attack = _attack;
            range = _range;
            // About 0.133 s per range cell, so range 3 gives 0.4 s.
            lifeTime = 0.13333334f * range;
            attackMask = _attackMask;
            from = _from;
        }

        public void SetDirection(Direction _direction)
        {
            // Up and any value not listed keep the identity rotation, the same as None.
            Quaternion dirQuaternion = Quaternion.identity;
            if(_direction == Direction.None)
            {
                dirQuaternion = Quaternion.Euler(0f, 0f, 0f);
            }
            else if (_direction == Direction.Right)
            {
                dirQuaternion = Quaternion.Euler(0f, 90f, 0f);
            }
            else if (_direction == Direction.Down)
            {
                dirQuaternion = Quaternion.Euler(0f, 180f, 0f);
            }
            else if(_direction == Direction.Left)
            {
                dirQuaternion = Quaternion.Euler(0f, 270f, 0f);
            }

            // Only the body transform turns, not this object's own transform.
            body.transform.rotation = dirQuaternion;
            direction = _direction;
        }

        public void OnProjectileHit(Collider other)
        {
            

            if(other.gameObject.CompareTag("Player"))
            {
                Player player = other.GetComponent<Player>();
                player.TakeDamage(attack, direction, false, from);
            }
            else if(other.gameObject.CompareTag("Enemy"))
            {
                Enemy enemy = other.GetComponent<Enemy>();
                enemy.TakeDamage(attack, direction, false, from);
            }
            else if (other.gameObject.CompareTag("Box"))
            {
                Box box = other.GetComponent<Box>();
                box.TakeDamage(attack, direction, false, from);
            }
            else if (other.gameObject.CompareTag("Door"))
            {
                Door door = other.GetComponent<Door>();
                door.TakeDamage(attack, direction, false, from);
            }

            // Runs for every collider passed in, tagged or not.
            DestroyProjectile();
        }

        public void DestroyProjectile()
        {
            if(deathEffect != null)
            {
                var particleInstance = Instantiate(deathEffect, tipTransform.position, Quaternion.identity);
                // The particle copy is removed after twice its start lifetime multiplier.
                Destroy(particleInstance.gameObject, particleInstance.main.startLifetimeMultiplier * 2);
            }
            Destroy(this.gameObject);
        }
    }
}
