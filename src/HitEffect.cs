/*
 * Plays a one-shot effect each time an instance is enabled and calls Recycle on it when its time
 * is up. OnEnable plays the sound, optionally at a random pitch, and starts Shoot. Shoot waits
 * delayTime, turns on the delayed object, raises the static camera-shake event and waits until
 * maxLifeTime has passed since enable. OnDisable stops Shoot, so a leftover coroutine never
 * recycles a disabled instance.
 */
using UnityEngine;
using System.Collections;
using System;

public class HitEffect : MonoBehaviour
{
    public delegate void ExplosionCameraShake(Vector3 position, float coeff);
    public static event ExplosionCameraShake OnExplosionCameraShake;

    public float maxLifeTime;
    public float delayTime;

    public float cameraShakeCoeff;

    public bool randomSoundPitch;

    public GameObject psTurnOnWithDelay;

    float delayPassed;
    AudioSource audioEffect;
    protected float lifetime;


    private void Awake()
    {
        FindComponents();
    }

    /// <summary>
    /// Zeroing lifetime makes a running Shoot count again from zero, which extends the effect.
    /// </summary>
    public virtual void Recharge()
    {
        lifetime = 0f;
    }

    void OnEnable()
    {
        if (SettingsManager.enableSounds)
        {
            if (audioEffect != null)
            {
                if (randomSoundPitch)
                {
                    audioEffect.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                }

                audioEffect.Play();
            }
        }

        // With maxLifeTime 0 or less, Shoot never starts and nothing here recycles the object.
        if(maxLifeTime > 0f)
        {
            StartCoroutine(Shoot());
        }

        if (psTurnOnWithDelay != null)
        {
            // Reset on every enable so a reused instance stays hidden until its delay has passed;
            // without a delay to wait for (Shoot turns it on only after one), it shows at once.
            psTurnOnWithDelay.SetActive(delayTime <= 0f || maxLifeTime <= 0f);
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    protected virtual void FindComponents()
    {
        audioEffect = GetComponent<AudioSource>();
    }

    protected virtual IEnumerator Shoot()
    {
        lifetime = 0f;

        if (delayTime > 0f)
        {
            while(lifetime < delayTime)
            {
                lifetime += Time.deltaTime;
                yield return null;
            }

            if (psTurnOnWithDelay != null)
            {
                psTurnOnWithDelay.SetActive(true);
            }
        }
        

        if (cameraShakeCoeff > 0f && OnExplosionCameraShake != null)
        {
            OnExplosionCameraShake(transform.position, cameraShakeCoeff);
        }

        // lifetime keeps counting from enable, so the delay is part of maxLifeTime rather than
        // added to it.
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.Recycle();
    }
}
