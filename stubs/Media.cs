// Stand-ins for the engine's audio, animation, rendering and particle parts. Audio and mixers only
// report what they are told; animators end a trigger's clip with its end event; renderers and
// materials keep what is set on them; particles really age and die over their lifetime.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;

        public void Play()
        {
            Console.WriteLine("sound: {0} on {1}", clip == null ? "nothing" : clip.name, name);
        }
    }

    /// <summary>
    /// Records triggers and plays the clip set for one: when the clip ends, after its length in
    /// game time (the next frame for 0), its end event calls the named method on the scripts of
    /// this object. A trigger restarts its clip.
    /// </summary>
    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public Dictionary<string, (string method, float length)> clipEndEvents = new Dictionary<string, (string method, float length)>();
        private string playing;
        private float timeLeft;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (clipEndEvents.TryGetValue(name, out var clip))
            {
                playing = name;
                timeLeft = clip.length;
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (playing == null || !enabled) return;
            timeLeft -= deltaTime;
            if (timeLeft > 0) return;
            string method = clipEndEvents[playing].method;
            playing = null;
            foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.Send(script, method);
            }
        }
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Material : Object
    {
        public Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
            public Color startColor;
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        /// <summary>
        /// Like the engine's module, a view onto its system: setting through a copy sets the system.
        /// </summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }

            public int maxParticles
            {
                get { return system.maxParticles; }
                set { system.maxParticles = value; }
            }

            public float startLifetime
            {
                get { return system.startLifetime; }
                set { system.startLifetime = value; }
            }
        }

        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        int maxParticles = 1000;
        float startLifetime = 5f;
        List<Particle> particles = new List<Particle>();

        public bool isPlaying { get; private set; }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public int particleCount
        {
            get { return particles.Count; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                particles.Add(new Particle { position = transform.position, remainingLifetime = startLifetime, startColor = startColor.color });
            }
        }

        public bool IsAlive()
        {
            return particles.Count > 0;
        }

        public int GetParticles(Particle[] target)
        {
            int count = Math.Min(target.Length, particles.Count);
            particles.CopyTo(0, target, 0, count);
            return count;
        }

        public void SetParticles(Particle[] source, int size)
        {
            particles = new List<Particle>(source[..size]);
        }

        internal override void Tick(float deltaTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                Particle particle = particles[i];
                particle.remainingLifetime -= deltaTime;
                particles[i] = particle;
            }
            particles.RemoveAll(p => p.remainingLifetime <= 0);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            Console.WriteLine("mixer: {0} {1} dB", name, value);
            return true;
        }
    }
}

/// <summary>
/// Stand-in for the third-party plexus line effect that ComboVFX drives: it keeps its line count.
/// </summary>
public class ParticlePlexus : UnityEngine.MonoBehaviour
{
    public int maxLineRenderers;
}
