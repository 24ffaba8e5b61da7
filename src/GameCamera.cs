/*
 * Drives the single scene camera through a lazily found static instance, with static wrappers so
 * callers need no reference to it. Each frame it eases toward a followed player's camera point;
 * failing that, toward a fixed position target; failing that, it turns toward a look-at target.
 * Shake events from hit effects, character stats and bullets add a shrinking random offset to the
 * follow position. A death-effect coroutine takes over movement until a new follow target is set.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameCamera : MonoBehaviour
{
    private static GameCamera _instance;

    public static GameCamera instance
    {
        get
        {
            // _instance is assigned before FindComponents runs, so the SetPosition call nested
            // inside FindComponents reuses it rather than searching again.
            if (_instance == null)
            {
                _instance = (GameCamera)FindObjectOfType(typeof(GameCamera));
                _instance.FindComponents();
            }
            return _instance;
        }
    }


    /// <summary>
    /// The shake force is at most 100 and falls to 0 at 25 units from the player. Each shake step
    /// lasts 0.12 seconds.
    /// </summary>
    protected float maxShakeForce = 100;
    protected float shakeTime = 0.12f;
    protected float maxShakeDistance = 25f;

    protected float multiplier;
    protected float startY;

    protected Transform followTarget;
    protected Transform lookAtTarget;
    protected Transform positionTarget;
    protected Transform targetTemp;
    protected Transform startPosTransform;

    protected float elapsedTime;
    protected bool findPlayerCorRunning;
    protected Vector3 newPos;
    protected Vector3 offsetShake;
    protected Vector3 camPoint;
    protected bool isShaking;
    protected bool deathEffectCorRunning;
    protected float shakeForce;
    protected int shakeCount;
    protected int myOwnerId;
    protected float shakeElapsedTime;
    protected float shakeDistance;

    protected Transform myTransform;

    private CameraStaticPosition[] cameraStaticPositions;
    private CameraStaticPosition cameraStaticPosition;
    private CameraPositionController cameraPosController;

    private Coroutine deathEffectCor;

    private Collider col;

    private GameObject JoystickLook;
    private Camera myCamera;

    private void Awake()
    {
        FindComponents();
    }

    private void OnEnable()
    {
        offsetShake = Vector3.zero;
        SubscribeEvents(true);
    }

    private void Update()
    {
        // While the death effect runs, Update leaves the transform entirely to that coroutine.
        if (deathEffectCorRunning)
        {
            return;
        }

        if (followTarget != null)
        {
            newPos = followTarget.position + offsetShake;
            myTransform.rotation = followTarget.rotation;
            // The factor Time.deltaTime × 50 is about 0.83 at 60 fps, so following is close to a
            // snap.
            myTransform.position = Vector3.Slerp(myTransform.position, newPos, Time.deltaTime * 50f);
        }
        else if (positionTarget != null)
        {
            myTransform.position = Vector3.Slerp(myTransform.position, positionTarget.position, Time.deltaTime * 10f);
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, positionTarget.rotation, Time.deltaTime * 5f);
        }
        else
        {
            if (lookAtTarget != null)
            {
                transform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(lookAtTarget.position - myTransform.position), Time.deltaTime * 50f);
            }
        }
    }

    public void SetPositionInstance(Transform _positionTarget)
    {
        positionTarget = _positionTarget;
    }

    public void SetPositionInstance(CameraStaticPosition.CameraPosType _cameraPosType)
    {
        // Takes the first static position of the requested type and routes it through SetPosition,
        // which sets positionTarget. If there is no match, the current target is kept.
        for (int i = 0; i < cameraStaticPositions.Length; i++)
        {
            cameraStaticPosition = cameraStaticPositions[i];
            if (cameraStaticPosition.cameraPosType == _cameraPosType)
            {
                if (cameraStaticPosition != null)
                {
                    SetPosition(cameraStaticPosition.transform);
                }
                break;
            }
        }
    }

    public void SetLookAtInstance(Transform _lookAtTarget)
    {
        lookAtTarget = _lookAtTarget;
    }

    public void SetFollowTargetInstance(Transform _followTarget, int _ownerId)
    {
        followTarget = _followTarget;
        myOwnerId = _ownerId;

        // SetCameraTarget may replace followTarget with the player's camera point. A running death
        // effect is cancelled so that Update resumes following.
        SetCameraTarget(_followTarget);
        if (deathEffectCorRunning)
        {
            StopCoroutine(deathEffectCor);
            deathEffectCorRunning = false;
        }
    }

    private void SetCameraTarget(Transform targetPlayerTransform)
    {
        // Stops the previous camera-position controller before switching. The target must carry a
        // ComponentFinder. Without a camera point, followTarget stays the player transform itself.
        if (cameraPosController)
        {
            cameraPosController.StopCamPosController();
        }

        var playerComponets = targetPlayerTransform.GetComponent<ComponentFinder>();

        if (playerComponets.CameraPosition() != null)
        {
            followTarget = playerComponets.CameraPosition();

            cameraPosController = followTarget.GetComponent<CameraPositionController>();
            if (cameraPosController)
            {
                cameraPosController.StartCamPosController();
            }
        }
    }

    public static void SetPosition(Transform _positionTarget)
    {
        instance.SetPositionInstance(_positionTarget);
    }

    public static void SetPosition(CameraStaticPosition.CameraPosType _cameraPosType)
    {
        instance.SetPositionInstance(_cameraPosType);
    }

    public static void SetLookAt(Transform _lookAtTarget)
    {
        instance.SetLookAtInstance(_lookAtTarget);
    }

    public static void SetFollowTarget(Transform _followTarget, int _ownerId)
    {
        instance.SetFollowTargetInstance(_followTarget, _ownerId);
    }

    public static void ShowDeathEffect(Vector3 lastPos)
    {
        instance.ShowDeathEffectInstance(lastPos);
    }

    private void ShowDeathEffectInstance(Vector3 lastPos)
    {
        deathEffectCor = StartCoroutine(DeathEffectCor(lastPos));
    }

    private IEnumerator DeathEffectCor(Vector3 deathPos)
    {
        // Rises 5 units over 5 seconds while turning toward the death point. It then idles
        // forever, so the running flag stays set until SetFollowTarget stops it or the camera is
        // disabled.
        deathEffectCorRunning = true;
        Vector3 startPos = myTransform.position;
        Vector3 endPos = new Vector3(startPos.x, startPos.y + 5, startPos.z);

        float maxEffectTime = 5;
        float effectTime = 0;
        while (effectTime < maxEffectTime)
        {
            myTransform.position = Vector3.Lerp(startPos, endPos, (effectTime / maxEffectTime));
            transform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.LookRotation(deathPos - myTransform.position), Time.deltaTime * 50f);

            effectTime += Time.deltaTime;
            yield return null;
        }

        while (true)
        {
            yield return null;
        }
    }

    public static bool PointIsVisible(Vector3 _point)
    {
        return instance.PointIsVisibleInstance(_point);
    }

    private bool PointIsVisibleInstance(Vector3 _point)
    {
        // A point counts as visible within 45 units and inside the viewport with a 0.1 margin on
        // every side. For example, a viewport x of 1.05 still counts. z must be above -0.1.
        camPoint = myCamera.WorldToViewportPoint(_point);
        return ((Vector3.Distance(_point, myTransform.position) <= 45f)
            && (camPoint.x < 1.1f && camPoint.x > -0.1f && camPoint.y < 1.1f && camPoint.y > -0.1f && camPoint.z > -0.1f));
    }

    private void CameraShake(Vector3 shakeEpicenter, float shakePowerCoeff)
    {
        if (followTarget == null)
        {
            return;
        }

        // The force falls linearly with distance. For example, a hit 10 units away gives 100 × (1
        // − 10/25) = 60 before the coefficient. The float overload then quarters it.
        shakeDistance = (shakeEpicenter - followTarget.transform.position).magnitude;
        shakeForce = shakeDistance <= maxShakeDistance ? maxShakeForce * (1f - shakeDistance / maxShakeDistance) : 0;

        shakeForce *= shakePowerCoeff;
        CameraShake(shakeForce);
    }

    private void CameraShake(float shakeForce)
    {
        StartCoroutine(CameraShakeCour(shakeForce * 0.25f));
    }

    private IEnumerator CameraShakeCour(float shakeForceCalculated)
    {
        // New shakes are ignored while one runs. The step count is force / 10, clamped to 4..8,
        // and the loop makes one step fewer than that. Each step holds a random offset of force /
        // (75 × step) for shakeTime. For example, a force of 15 gives a count of 4 and three
        // offsets of 0.2, 0.1 and about 0.067.
        if (!isShaking)
        {
            isShaking = true;

            shakeCount = (int)(shakeForceCalculated / 10);
            shakeCount = Mathf.Clamp(shakeCount, 4, 8);

            for (int i = 1; i < shakeCount; i++)
            {
                shakeElapsedTime = 0;
                offsetShake = UnityEngine.Random.onUnitSphere * (shakeForceCalculated / (75 * i));
                while (shakeElapsedTime < shakeTime)
                {
                    shakeElapsedTime += Time.deltaTime;
                    yield return null;
                }
            }
            offsetShake = Vector3.zero;
            isShaking = false;
        }
    }

    private void FindComponents()
    {
        myTransform = GetComponent<Transform>();

        // Requires a scene object named CameraPositions, and starts at its DefaultCenter position.
        GameObject cameraPosObj = GameObject.Find("CameraPositions");
        cameraStaticPositions = cameraPosObj.GetComponentsInChildren<CameraStaticPosition>();
        SetPosition(CameraStaticPosition.CameraPosType.DefaultCenter);

        myCamera = GetComponent<Camera>();

        MusicManager musicManager = ObjectFinder.MusicManager;
        if (musicManager != null)
        {
            Transform musicManagerTransform = musicManager.transform;
            // Parenting the music manager at the camera's origin makes it move with the camera.
            musicManagerTransform.SetParent(transform);
            musicManagerTransform.localPosition = Vector3.zero;
        }
    }

    private void SubscribeEvents(bool subscribe)
    {
        if (subscribe)
        {
            HitEffect.OnExplosionCameraShake += CameraShake;
            CharacterStats.OnHitCameraShake += CameraShake;
            Bullet.OnCameraShake += CameraShake;
        }
        else
        {
            HitEffect.OnExplosionCameraShake -= CameraShake;
            CharacterStats.OnHitCameraShake -= CameraShake;
            Bullet.OnCameraShake -= CameraShake;
        }
    }

    private void OnDisable()
    {
        // Clearing the flags keeps an interrupted shake or death effect from blocking later ones.
        // OnEnable resets the shake offset.
        StopAllCoroutines();
        SubscribeEvents(false);
        deathEffectCorRunning = false;
        isShaking = false;
    }
}
