/*
 * Emits one particle at each given position, then pulls every live particle toward a target each
 * frame until the system has none left. Awake stores the instance and its particle system in
 * static fields, so Awake must run before RechargeUndo is started as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleAttractor : MonoBehaviour
{
    static ParticleAttractor Instance;

    static ParticleSystem ParticleSystem;

    [SerializeField] float attractorSpeed;

    [SerializeField] Color particlesColor;

    void Awake()
    {
        Instance = this;
        ParticleSystem = GetComponent<ParticleSystem>();
    }

    public static IEnumerator RechargeUndo(List<Vector3> sourcePositions, Vector3 targetPosition)
    {
        ParticleSystem.MainModule main = ParticleSystem.main;
        main.startColor = new ParticleSystem.MinMaxGradient(Instance.particlesColor);

        // Buffer sized to maxParticles so GetParticles can return every live particle.
        int particlesCount = ParticleSystem.main.maxParticles;
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particlesCount];

        ParticleSystem.Play();
        for (int i = 0; i < sourcePositions.Count; i++)
        {
            ParticleSystem.transform.position = sourcePositions[i];
            ParticleSystem.Emit(1);
        }

        yield return null;

        while (ParticleSystem.IsAlive())
        {
            int numParticlesAlive = ParticleSystem.GetParticles(particles);
            // With speed 5 and deltaTime 0.02, step is 0.1, moving each particle 10% of its
            // remaining distance; a step above 1 overshoots the target.
            float step = Instance.attractorSpeed * Time.deltaTime;

            for (int i = 0; i < numParticlesAlive; i++)
            {
                particles[i].position = Vector3.LerpUnclamped(particles[i].position, targetPosition, step);
            }

            // Only positions change here, so particles still expire by lifetime and IsAlive
            // eventually ends the loop.
            ParticleSystem.SetParticles(particles, numParticlesAlive);
            yield return null;
        }

        ParticleSystem.Stop();
    }
}
