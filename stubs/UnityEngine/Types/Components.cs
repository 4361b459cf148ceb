// Stand-in of Unity's engine API for this game's scripts: art, sound and effect components and assets that only hold values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        /// <summary>
        /// Ignores both arguments, where Unity sets the animator parameter.
        /// </summary>
        public void SetBool(string name, bool value) { }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; color = source.color; } }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this) sharedMaterial = new Material(sharedMaterial) { owner = this };
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }
    }

    public class Sprite : Object { }
    public class Font : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public List<AudioClip> oneShots = new List<AudioClip>();
        /// <summary>
        /// Play and Stop do nothing here; Unity starts and stops the sound.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class CanvasGroup : Behaviour { }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startLifetime = 5f;
        public MainModule main => new MainModule(this);
        public void Play() { }
        public void Stop() { }
        /// <summary>
        /// Always returns 0 and leaves the array untouched, where Unity fills it with live
        /// particles.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float startLifetimeMultiplier { get => ps.startLifetime; set => ps.startLifetime = value; }
        }

        public struct Particle
        {
            public Vector3 position;
        }
    }
}
