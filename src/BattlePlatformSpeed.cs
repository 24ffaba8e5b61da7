/*
 * Drives a walking platform's animation and movement particles from the speed reported by
 * NetworkTransformAgent, and can tilt the platform to match the ground. LateUpdate smooths that
 * speed and, with aroundRelief, turns the platform toward the last ground normal found.
 * CheckSpeedCor calls CheckSpeed about every 0.25 s to push the speed into the animator, toggle
 * the particles and cast a ray for a new normal. OnEnable resets the animator to standing and
 * hides the particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePlatformSpeed : MonoBehaviour {

    public bool animMultipleStates = false;
    public bool aroundRelief = false;
    public int walkAnimType = 0;
    public float coefficient = 0.9f;
    public GameObject moveParticles;
    private int speedId = 0;

    private Transform myTransform;
    private Transform battlePlatform;
    private NetworkTransformAgent networkTransformAgent;
    private RaycastHit rcHit;
    /// <summary>
    /// Bit mask of layers 0, 8, 9 and 19, used by the downward ground ray.
    /// </summary>
    private int checkLayers = (1 << 0) | (1 << 8) | (1 << 9) | (1 << 19);
    private Vector3 reliefNormal;
    private Animator animator;
    private bool ownerPlayer = false;
    private float linearSpeed;
    private float stwaitTime;
    private float checkSpeedCdTime;
    private float checkSpeedCurTime;


    // Use this for initialization
    void Awake() {
        checkSpeedCdTime = 0.25f;
        animator = GetComponent<Animator>();
        ComponentFinder componentFinder = GetComponent<ComponentFinder>();
        // aroundRelief relies on the platform transform found here.
        if (componentFinder != null) { battlePlatform = componentFinder.BattlePlatform(); }
        myTransform = transform;
        networkTransformAgent = myTransform.GetComponent<NetworkTransformAgent>();
    }

    void OnEnable() {
        if (animator != null) {
            speedId = Animator.StringToHash("Speed");

            if (walkAnimType != 0) { animator.SetInteger("WalkType", walkAnimType); }

            // Multi-state animators take speed through the Speed parameter; otherwise the whole
            // animator's playback speed is scaled, so 0 freezes it.
            if (animMultipleStates) {
                animator.SetFloat(speedId, 0);

            } else {
                animator.speed = 0;

            }
        }

        if (moveParticles != null) { moveParticles.gameObject.SetActive(false); }

        StartCoroutine(CheckSpeedCor());
    }

    void OnDisable() {
        StopAllCoroutines();
    }

    void LateUpdate() {
        // Eases the rotation, at 10 × deltaTime, toward the rotation that maps the platform's up
        // vector onto reliefNormal.
        if (aroundRelief) { battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation, Quaternion.FromToRotation(battlePlatform.up, reliefNormal) * battlePlatform.rotation, Time.deltaTime * 10); }

        // Mathf.Lerp clamps t to 1, so at frame times of 0.01 s or more linearSpeed simply takes
        // the reported speed.
        linearSpeed = Mathf.Lerp(linearSpeed, networkTransformAgent.LinearMovingSpeed, Time.deltaTime * 100);
    }

    IEnumerator CheckSpeedCor() {
        // Waits one frame before the first check.
        yield return null;
        for (;;) {
            if (checkSpeedCurTime > checkSpeedCdTime) {
                CheckSpeed();
                checkSpeedCurTime = 0;
            }
            checkSpeedCurTime += Time.deltaTime;
            yield return null;
        }
    }

    private void CheckSpeed() {
        if (animator != null) {
            if (animMultipleStates) {
                // Below 1.01 the animator gets 0.99. The smoothed field is left as it is, so the
                // particle check below still sees a standing platform.
                animator.SetFloat(speedId, (linearSpeed < 1.01f ? 0.99f : linearSpeed) * coefficient);

            } else {
                // Example: a speed of 2 with a coefficient of 0.9 plays the animation at 1.8.
                animator.speed = linearSpeed * coefficient;
            }
        }

        if (moveParticles != null) {
            // Particles show above 0.15 and are hidden after a short delay once the speed falls to
            // 0.15 or below.
            if (linearSpeed > 0.15f) {
                if (!moveParticles.activeSelf) {
                    moveParticles.SetActive(true);
                }
            } else {
                if (moveParticles.activeSelf) {
                    StartCoroutine(DisableMoveParticles());
                }
            }
        }

        if (aroundRelief) {
            // Looks up to 5 units down; if nothing is hit, the previous normal is kept.
            if (Physics.Raycast(myTransform.position, Vector3.down, out rcHit, 5, checkLayers)) { reliefNormal = rcHit.normal; }
        }
    }

    private IEnumerator DisableMoveParticles() {
        // Shares checkSpeedCurTime with CheckSpeedCor, so resetting it here also restarts the wait
        // before the next CheckSpeed.
        checkSpeedCurTime = 0f;
        while (checkSpeedCurTime < checkSpeedCdTime) {
            checkSpeedCurTime += Time.deltaTime;
            yield return null;
        }
        moveParticles.gameObject.SetActive(false);
    }
}
