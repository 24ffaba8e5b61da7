/*
 * Flame beam bullet that, every time it is enabled, damages whatever its forward ray hits at fixed
 * intervals for maxLifeTime seconds and then deactivates itself. SetFlame switches particle
 * emission between the rate captured at setup and zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeamFlameThrower : Bullet {

    public float maxLifeTime = 1f;
    public float hetEverySeconds = 0.2f;
    public ParticleSystem flamePs;

    private float lifetime;
    private float hitCoolDownTime;
    private float startEmRate;
    private ParticleSystem.EmissionModule emissionModule;
    private Transform hittedObject;
    private string hittedObjectName;
    private bool flameIsActive;
    

    protected override void FindComponents() {
        base.FindComponents();
        myTransform = GetComponent<Transform>();
        flamePs = GetComponent<ParticleSystem>();
        emissionModule = flamePs.emission;
        // Captured once, so SetFlame(true) can restore the configured rate after it has been set
        // to 0.
        startEmRate = emissionModule.rateOverTime.constant;
        SetFlame(false);
    }

    private void OnEnable() {
        StopAllCoroutines();
        StartCoroutine(Shoot());
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    private IEnumerator Shoot() {
        lifetime = 0;
        hitCoolDownTime = 0;
        SetFlame(true);
        while (lifetime < maxLifeTime) {
            // A ray is cast only after the cooldown exceeds hetEverySeconds; with the defaults of
            // 1 s and 0.2 s, that gives about four hits per shot.
            if (hitCoolDownTime > hetEverySeconds) {
                if (Physics.Raycast(myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
                    SetDamage(rcHit.collider, myTransform.position, rcHit.point, 1f, false, false, false);
                }

                hitCoolDownTime = 0;
            }

            // Emission stops in the last half second, so the flame fades before the object turns
            // off.
            if (maxLifeTime - lifetime < 0.5f && flameIsActive) { SetFlame(false); }
            hitCoolDownTime += Time.deltaTime;
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.transform.gameObject.SetActive(false);
    }

    private void SetFlame(bool flameActive) {
        if (flamePs == null) { return; }
        if (flameActive) {
            emissionModule.rateOverTime = startEmRate;
            flameIsActive = true;
        } else {
            emissionModule.rateOverTime = 0;
            flameIsActive = false;
        }
    }
}
