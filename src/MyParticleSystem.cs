/*
 * Wraps a ParticleSystem so its emission can be stopped and later restored to the rate it had when
 * it was wrapped.
 */
using UnityEngine;

public class MyParticleSystem
{
    public ParticleSystem ps;
    ParticleSystem.EmissionModule emissionModule;
    float startEmRate;

    public MyParticleSystem(ParticleSystem newPs)
    {
        ps = newPs;
        emissionModule = ps.emission;
        startEmRate = emissionModule.rateOverTime.constant;
    }

    public void DisableEmission()
    {
        // The module stays enabled, and only the rate drops to zero.
        emissionModule.rateOverTime = 0;
    }

    public void EnablePS()
    {
        emissionModule.enabled = true;
        emissionModule.rateOverTime = startEmRate;
    }
}
