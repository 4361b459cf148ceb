/*
 * Triggers a heart's pop animation after the caller's delay plus 0.1 seconds, so several hearts
 * can be staggered with increasing delays.
 */
using UnityEngine;

namespace Zentabex
{
    public class ReviveHeart : MonoBehaviour
    {
        public Animator animator;

        public void Init(float delay)
        {
            // Invoke finds the method by its name string, so renaming StartAnimation stops the
            // animation without an error at build time.
            Invoke("StartAnimation", 0.1f + delay);
        }

        void StartAnimation()
        {
            animator.SetTrigger("pop");
        }
    }
}
