/*
 * Map entity with health and smooth movement. Init places it and refills its health. TakeDamage
 * calls Die once, when health first reaches zero or below. RotateBody and MoveCharacter change
 * direction or cell at once, then animate the body or position over several frames in coroutines,
 * with the rotating and moving flags raised meanwhile. Subclasses hook in through Die and the
 * three virtual completion methods. A move always ends by calling OnCharacterMoveCompleteAlways,
 * and a move or rotation calls its other callback only when asked.
 */
using System.Collections;
using UnityEngine;

namespace Zentabex
{
    public class LivingEntity : Entity
    {
        public int startingHealth;
        public int health;
        public bool dead;
        public bool isCharacterMoving;
        public bool isCharacterRotating;
        public float rotationDuration;
        public float moveDuration;
        public Transform body;

        /// <summary>
        /// This hides Entity.Init rather than overriding it, so the health reset only happens when
        /// called through a LivingEntity reference.
        /// </summary>
        public new void Init(MapNode _mapNode, Direction _direction)
        {
            base.Init(_mapNode, _direction);
            health = startingHealth;
            if (body != null)
                body.rotation = GetRotation(_direction);
        }

        public virtual void TakeDamage(int damage, Direction _direction, bool isKnockBack, string from)
        {
            health -= damage;

            // The dead flag makes Die run only once, even if damage keeps arriving below zero.
            if (health <= 0 && !dead)
            {
                Die(from);
            }
        }

        protected virtual void Die(string from)
        {
            dead = true;
        }

        public void RotateBody(Direction _direction, float duration, bool hasDirection, bool executeCallback = false)
        {
            // The facing is set at once, so code reading direction sees the new value before the
            // turn finishes.
            direction = _direction;
            StartCoroutine(RotateBodyCo(duration, hasDirection, executeCallback));
        }

        private IEnumerator RotateBodyCo(float duration, bool hasDirection, bool executeCallback)
        {
            isCharacterRotating = true;

            // Without a body, or when hasDirection is false, nothing yields. The flag is raised
            // and cleared within the same StartCoroutine call, and the callback runs then too.
            if (hasDirection && body != null)
            {
                Quaternion currentRotation = body.rotation;
                Quaternion newRotation = GetRotation(direction);
                float time = 0f;

                while (time < 1f)
                {
                    // Time is normalised to the 0 to 1 range. For example, a duration of 0.2
                    // seconds at 0.05 seconds per frame finishes in 4 frames. Lerp clamps
                    // overshoot past 1.
                    time += Time.deltaTime / duration;
                    body.rotation = Quaternion.Lerp(currentRotation, newRotation, time);
                    yield return null;
                }
            }

            isCharacterRotating = false;

            if (executeCallback)
            {
                OnCharacterRotateComplete();
            }
        }

        public void MoveCharacter(int x, int y, bool force, bool isKnockBack, bool executeCallback)
        {
            // The cell changes before the animation starts, so map logic sees the new cell while
            // the body is still moving.
            mapNode = new MapNode(x, y);
            // The target position comes from MapManager, reached through the PlayManager found by
            // tag.
            StartCoroutine(MoveCharacterCo(pm.mm.GetPositionFromMapNode(mapNode), executeCallback));
        }

        private IEnumerator MoveCharacterCo(Vector3 targetPosition, bool executeCallback)
        {
            isCharacterMoving = true;

            Vector3 startPosition = transform.position;
            float time = 0f;

            while (time < 1f)
            {
                time += Time.deltaTime / moveDuration;
                transform.position = Vector3.Lerp(startPosition, targetPosition, time);
                yield return null;
            }

            isCharacterMoving = false;

            // The always hook runs before the optional callback.
            OnCharacterMoveCompleteAlways();

            if (executeCallback)
            {
                OnCharacterMoveComplete();
            }
        }

        public virtual void OnCharacterMoveComplete() { }

        public virtual void OnCharacterMoveCompleteAlways() { }

        public virtual void OnCharacterRotateComplete() { }

        private Quaternion GetRotation(Direction _direction)
        {
            if (_direction == Direction.Right)
            {
                return Quaternion.Euler(0f, 90f, 0f);
            }
            else if (_direction == Direction.Down)
            {
                return Quaternion.Euler(0f, 180f, 0f);
            }
            else if (_direction == Direction.Left)
            {
                return Quaternion.Euler(0f, 270f, 0f);
            }
            // Up, and any other value, keeps the default facing. Right, Down and Left turn 90, 180
            // and 270 degrees about the vertical axis.
            return Quaternion.identity;
        }
    }
}
