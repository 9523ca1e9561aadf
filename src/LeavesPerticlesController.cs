/*
 * On FadeLeavesNotify, stops looping, removes gravity and shortens new particles' lifetime. Each
 * living particle then gets a random remaining lifetime of 1.1 to 2.8 s, so the current leaves die
 * off.
 */
using UnityEngine;


public class LeavesPerticlesController : MonoBehaviour
{
    bool isDisappearing;

    public ParticleSystem particleSystemController;

    void Start()
    {
        NotificationCenter.getI.addCallback("FadeLeavesNotify", StartDisappear);
    }

    void StartDisappear(object sender)
    {
        isDisappearing = true;

        // The buffer is sized to maxParticles so GetParticles can copy every live particle, and
        // the returned count limits the write-back.
        var particles = new ParticleSystem.Particle[particleSystemController.maxParticles];

        int numParticlesAlive = particleSystemController.GetParticles(particles);

        particleSystemController.loop = false;

        particleSystemController.gravityModifier = 0f;

        particleSystemController.startLifetime = 0.1f;

        for (int i = 0; i < numParticlesAlive; i++)
        {
            particles[i].remainingLifetime = Random.Range(1.1f, 2.8f);
        }

        particleSystemController.SetParticles(particles, numParticlesAlive);
    }

    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("FadeLeavesNotify", StartDisappear);
    }
}
