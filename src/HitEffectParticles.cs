/*
 * Runs a particle hit effect that stops emitting early enough for its last particles to die out
 * before the object is recycled. FindComponents records the child particle system's emission rate
 * and particle lifetime. Shoot restores emission, then sets the rate to 0 once less than one
 * particle lifetime remains.
 */
using System.Collections;
using UnityEngine;

public class HitEffectParticles : HitEffect
{
    ParticleSystem ps;
    ParticleSystem.EmissionModule emissionModule;
    ParticleSystem.MainModule main;
    float startEmRate;
    float psParticleLifetime;
    bool psIsActive;

    public override void Recharge()
    {
        base.Recharge();

        SetPS(true);
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        ps = GetComponentInChildren<ParticleSystem>();
        emissionModule = ps.emission;
        main = ps.main;
        startEmRate = emissionModule.rateOverTime.constant;
        psParticleLifetime = main.startLifetime.constant;
    }

    protected override IEnumerator Shoot()
    {
        lifetime = 0f;
        SetPS(true);

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;

            // With maxLifeTime 2 and a particle lifetime of 0.5, emission stops after 1.5 s.
            if(psIsActive && maxLifeTime - lifetime < psParticleLifetime)
            {
                SetPS(false);
            }

            yield return null;
        }

        gameObject.Recycle();
    }

    void SetPS(bool active)
    {
        if (active)
        {
            emissionModule.rateOverTime = startEmRate;
            psIsActive = true;
        }
        else
        {
            emissionModule.rateOverTime = 0f;
            psIsActive = false;
        }
    }
}
