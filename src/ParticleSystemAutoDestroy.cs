/*
 * Plays a particle burst and can spawn a smoke effect at its first particle just before the burst
 * fades. Both the effect object and the smoke are destroyed after twice their start lifetime.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{

    public ParticleSystem particle;
    public ParticleSystem smoke;

    void Start()
    {
        if (particle == null)
        {
            particle = GetComponent<ParticleSystem>();
        }

        if (smoke != null)
        {
            // With a lifetime multiplier of 1, the smoke spawns at 0.9 seconds and this object is
            // destroyed at 2 seconds.
            Invoke("SmokeEffect", particle.main.startLifetimeMultiplier - 0.1f);
        }
        Destroy(gameObject, particle.main.startLifetimeMultiplier * 2);
    }

    public void SmokeEffect()
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[2];
        particle.GetParticles( particles );

        // GetParticles fills only as many slots as there are live particles, so with none alive
        // slot 0 keeps its default and the smoke appears at this object's position. The position
        // is rotated and offset here, which treats it as local to this object.
        Vector3 rotatedOffset = this.gameObject.transform.rotation * particles[0].position;
        Vector3 position = this.gameObject.transform.position + rotatedOffset; 

        ParticleSystem instantiatedSmoke = Instantiate(smoke, position, Quaternion.identity);
        Destroy(instantiatedSmoke.gameObject, instantiatedSmoke.main.startLifetimeMultiplier * 2);
    }
}
