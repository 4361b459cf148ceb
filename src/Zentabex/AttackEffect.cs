/*
 * Plays a particle effect after a set delay. The particle is stopped on wake, and each
 * ShowAttackEffect call starts a coroutine that waits delay seconds of scaled time and then plays
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zentabex
{
    public class AttackEffect : MonoBehaviour
    {
        public float delay; 
        public ParticleSystem particle;

        private void Awake()
        {
            particle.Stop();
        }

        public void ShowAttackEffect(Direction direction)
        {
            Debug.Log("ShowAttackEffect()");
            StartCoroutine(ShowAttackEffectCo(direction));
        }

        IEnumerator ShowAttackEffectCo(Direction _direction)
        {
            yield return new WaitForSeconds(delay);
            particle.Play();
        }
    }
}
