/*
 * Forwards trigger contacts on this collider to the assigned projectile's hit handler.
 */
using UnityEngine;

namespace Zentabex
{
    public class ProjectileTip : MonoBehaviour
    {
        public Projectile projectile;

        void OnTriggerEnter(Collider other)
        {
            projectile.OnProjectileHit(other);
        }
    }
}
