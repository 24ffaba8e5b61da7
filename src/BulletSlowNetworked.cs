/*
 * Drives a physics-driven projectile whose detonations and destruction go through
 * NetworkAgentBullet. SetBullet caches the agent and Rigidbody and shows the danger halo only to
 * other teams. On the client that owns the PhotonView, SetBullet also launches the rigidbody,
 * sends the launch data and starts a fuse. A hit that SetDamage accepts, or the end of the fuse,
 * requests NetworkedDetonation with a rotation chosen by hitEffectSpawnType. Explode spawns a
 * sub-bullet, a networked prefab or the base explosion, then either waits for trails and particles
 * or destroys the object over the network. CompensateBulletLag advances the bullet along the path
 * it would have flown during a given lag.
 */
using UnityEngine;
using System.Collections;

public class BulletSlowNetworked : Bullet {
    public enum DetonationBehaviour {
        NoCollisionDetotation ,
        DetonateAnyCollision ,
        DetonateEnemyActorCollision,
    }
    public enum HitEffectSpawnType {
        HorizonlalCameraLook,
        NormalToCollision,
        Up,
    }

    public float detonateTime = 3f;
    public float startVelocity = 12f;

    [Space(10)]
    public float upperForce;

    public bool detonateOnCollision;

    /// <summary>
    /// When set, hitting an object on a layer inside layerMaskUnhittable freezes the body by making
    /// it kinematic.
    /// </summary>
    public bool noBounce;

	public bool destroyWithDelay = true;

    public DetonationBehaviour detonationBehaviour;

    public HitEffectSpawnType hitEffectSpawnType;

    [Space(10)]
    public Renderer bodyRenderer;

    public GameObject dangerHalo;

    public TrailRenderer trailRenderer;

    public ParticleSystem ps;

    [Space(10)]
    public GameObject subBulletPrefab;
    public GameObject networkedPrefab;

    /// <summary>
    /// Fetched in SetBullet; Explode, both coroutines and ProcessCollision call through it, so
    /// SetBullet has to run first.
    /// </summary>
    private NetworkAgentBullet networkAgentBullet;

    private bool localControl;

    private Vector3 startVelocityV3;

    private Vector3 collisionNormalV3;

    private Rigidbody rb;

    /// <summary>
    /// Set by an accepted hit or once the fuse has fired; after that, trigger and collision
    /// contacts are ignored.
    /// </summary>
    private bool collided;

    /// <summary>
    /// Last collider touched, recorded even when detonationBehaviour ignores collisions.
    /// </summary>
    private Collider directHitCol;

    /// <summary>
    /// Displacement over the last physics step; its normalized form gives the approach direction
    /// for NormalToCollision.
    /// </summary>
    private Vector3 direction;

    private Vector3 lastPos;

	/// <summary>
	/// Camera position captured at launch on the owning client; the HorizonlalCameraLook case
	/// levels it to the bullet's height, so the effect faces away from the camera and turns only
	/// around the vertical axis.
	/// </summary>
	private Vector3 startCameraPos;

	public override void SetBullet(int newPlayerId, int newTeamId, float newDamage, float newDistance, int newTargetId)
    {
        base.SetBullet(newPlayerId, newTeamId, newDamage, newDistance, newTargetId);

        networkAgentBullet = GetComponent<NetworkAgentBullet>();
        rb = GetComponent<Rigidbody>();

        // Ownership of the PhotonView decides whether this client launches and times the bullet.
        localControl = networkAgentBullet.photonView.isMine;

        if (dangerHalo != null)
        {
            // The halo is active only when the bullet's team differs from the local player's team.
            dangerHalo.SetActive(teamId != PlayerSpawner.TeamId);
        }

		if (localControl)
        {
            // Launch velocity is the facing direction times startVelocity, e.g. 12 units/s forward
            // by default; the same vector is passed to SetBulletNetworked.
            startVelocityV3 = myTransform.forward * startVelocity;
            rb.velocity = startVelocityV3;

            networkAgentBullet.SetBulletNetworked(playerId, teamId, newDamage, startVelocityV3);
            StartCoroutine(BulletLifetime());
        }

        if (localControl)
		{
			startCameraPos = ObjectFinder.GetCamera().transform.position;
		}

        bodyRenderer.enabled = true;

    }



    public override void Explode(Collider _directHitCol, Vector3 _explosionPos, Quaternion _explosionRot, bool _disableAfterExplosion)
    {
        if (subBulletPrefab != null)
        {
            var subBullet = subBulletPrefab.Spawn(_explosionPos, _explosionRot);
            subBullet.GetComponent<Bullet>().SetBullet(playerId, teamId, 0, 0, -1);

        }
		else if (networkedPrefab != null)
        {
			networkAgentBullet.ClientSpawn(networkedPrefab.name, false, _explosionPos, _explosionRot);
        }
        else
        {
            base.Explode(directHitCol, _explosionPos, _explosionRot, _disableAfterExplosion);
        }

        // Body and particles are hidden on every branch, and StopAllCoroutines cancels the fuse so
        // it cannot request another detonation.
        bodyRenderer.enabled = false;

        if (ps != null)
        {
            ps.gameObject.SetActive(false);
        }
        StopAllCoroutines();

		// The delayed path lets the trail or particles finish before the network destroy;
		// otherwise the object is destroyed at once.
		if (destroyWithDelay)
        {
            StartCoroutine(WaitBeforeDestroy());
            return;
        }
		else 
        {
            networkAgentBullet.NetworkDestroy();

        }
    }


    void FixedUpdate()
    {
        // Applied as acceleration so mass does not matter; with gravity of -9.81 on y, an
        // upperForce of 9.81 cancels it and the flight stays level.
        if (upperForce != 0)
            rb.AddForce(Vector3.up * upperForce, ForceMode.Acceleration);

        // direction must be computed before lastPos is overwritten; CompensateBulletLag also
        // resets lastPos after moving the bullet.
        direction = myTransform.position - lastPos;
        lastPos = myTransform.position;

    }

    protected override void CreatePool()
    {
        base.CreatePool();

        if (subBulletPrefab != null)
        {
            subBulletPrefab.CreatePool(1);
        }
    }

    IEnumerator WaitBeforeDestroy()
    {
        float lifeTime = 0;
        float distructionTime = 0;

        // The wait defaults to the trail's time, or 0.5 s without a trail; a particle system
        // replaces it with its startLifetime.constantMin.
        distructionTime = trailRenderer == null ? 0.5f : trailRenderer.time;


        if (bodyRenderer != null)
        {
            bodyRenderer.enabled = false;
        }
            
        if (dangerHalo != null)
        {
            dangerHalo.SetActive(false);
        }

            // Kinematic keeps physics from moving the hidden bullet while it waits.
            rb.isKinematic = true;

        if (ps != null)
        {
            ParticleSystem.EmissionModule emissionModule;


            emissionModule = ps.emission;
            emissionModule.enabled = false;

            distructionTime = ps.main.startLifetime.constantMin;
        }


        while (lifeTime < distructionTime)
        {
            lifeTime += Time.deltaTime;
            yield return null;
        }

        // Destruction goes through the network agent rather than a local Destroy.
        networkAgentBullet.NetworkDestroy();
    }


    /// <summary>
    /// Fuse run only on the owning client: after detonateTime seconds (3 by default) it requests a
    /// detonation, then marks the bullet collided so contacts no longer trigger hits.
    /// </summary>
    IEnumerator BulletLifetime()
    {
        float lifeTime = 0;
        while (lifeTime < detonateTime)
        {
            lifeTime += Time.deltaTime;
            yield return null;
        }

        switch (hitEffectSpawnType)
        {
            case HitEffectSpawnType.HorizonlalCameraLook:
                startCameraPos.y = myTransform.position.y;
                networkAgentBullet.NetworkedDetonation(Quaternion.LookRotation(myTransform.position - startCameraPos));
                break;
            case HitEffectSpawnType.NormalToCollision:
                networkAgentBullet.NetworkedDetonation(Quaternion.identity);
                break;
            case HitEffectSpawnType.Up:
                networkAgentBullet.NetworkedDetonation(Quaternion.identity);
                break;

        }

        collided = true;
    }


    void OnTriggerEnter(Collider other)
    {
        if (collided)
            return;

        directHitCol = other;

        // With NoCollisionDetotation the contact is only recorded, and the bullet flies on until
        // the fuse ends.
        if (detonationBehaviour == DetonationBehaviour.NoCollisionDetotation)
            return;


        if (detonationBehaviour == DetonationBehaviour.DetonateEnemyActorCollision)
        {
            ProcessCollision(other);
        }
        else
        {
            ProcessCollision(other);
        }

    }


    void OnCollisionEnter(Collision other)
    {
        if (collided)
            return;

        directHitCol = other.collider;

        if (noBounce)
        {
            // OR-ing in the layer's bit leaves the mask unchanged only if that bit is already set,
            // so this tests membership; e.g. layer 8 matches a mask that contains 256.
            if ((layerMaskUnhittable | (1 << other.gameObject.layer)) == layerMaskUnhittable)
            {
                rb.isKinematic = true;
            }
        }

        if (detonationBehaviour == DetonationBehaviour.NoCollisionDetotation)
            return;


        if (detonationBehaviour == DetonationBehaviour.DetonateEnemyActorCollision)
        {
            ProcessCollision(other.collider);
        }
        else
        {
            ProcessCollision(other.collider);
        }

    }

    protected void ProcessCollision(Collider other)
    {
        // Only an accepted hit sets collided and requests a detonation; a rejected one leaves the
        // bullet live for later contacts.
        collided = SetDamage(other, initialPos, myTransform.position, 0f, false, false, false);
        if (collided)
        {
            switch (hitEffectSpawnType)
            {
                case HitEffectSpawnType.HorizonlalCameraLook:
                    startCameraPos.y = myTransform.position.y;
                    networkAgentBullet.NetworkedDetonation(Quaternion.LookRotation(myTransform.position - startCameraPos));
                    break;
                case HitEffectSpawnType.NormalToCollision:
                    // The ray starts one unit behind the bullet along its last step and looks
                    // forward for the surface normal; if nothing is hit, the effect faces back
                    // along the approach direction.
                    if (Physics.Raycast(myTransform.position - direction.normalized, direction.normalized, out rcHit, shootDistance, layerMask))
                    {
                        collisionNormalV3 = rcHit.normal;
                    }
                    else
                    {
                        collisionNormalV3 = -direction.normalized;
                    }
                    networkAgentBullet.NetworkedDetonation(Quaternion.LookRotation(collisionNormalV3));
                    break;
                case HitEffectSpawnType.Up:
                    networkAgentBullet.NetworkedDetonation(Quaternion.LookRotation(Vector3.up));
                    break;

            }
        }
    }

    public override void CompensateBulletLag(Vector3 _startVelocityV3, float _lagTime) {
        float fixedDeltaTime = Time.fixedDeltaTime;
        // Per-step damping in the form 1 - dt*drag; e.g. dt 0.02 and drag 0.5 give 0.99, a 1% loss
        // each step.
        float velocityDelta = 1 - (fixedDeltaTime * rb.drag);

        // Number of whole physics steps lost to lag; e.g. 0.1 s / 0.02 s = 5, and any remainder is
        // dropped. At least one, so a lag under one step still yields the last step's velocity.
        int simulationCycles = Mathf.Max(1, (int)(_lagTime / fixedDeltaTime));

        // Gravity plus upperForce, scaled by dt squared so it can be added straight to a per-step
        // displacement.
        Vector3 accelerationV3 = (Physics.gravity + (Vector3.up * upperForce)) * fixedDeltaTime * fixedDeltaTime;

        // Velocity is tracked as distance per step; e.g. 12 units/s at 0.02 s is 0.24 units per
        // step.
        Vector3 velocityV3 = _startVelocityV3 * fixedDeltaTime;

        Vector3 totalMoveV3 = Vector3.zero;
        Vector3 oneCycleBeforeDestinationV3 = Vector3.zero;

        Vector3 deltaMoveV3 = Vector3.zero;

        // Each step adds acceleration, damps, then accumulates; e.g. with 3 cycles the sum after
        // step 2 is kept separately from step 3's displacement.
        for (int simulationIndex = 0; simulationIndex < simulationCycles; simulationIndex++) {
            velocityV3 += accelerationV3;
            velocityV3 *= velocityDelta;

            totalMoveV3 += velocityV3;

            if (simulationIndex < simulationCycles -1) {
                oneCycleBeforeDestinationV3 = totalMoveV3;
            }

            
        }
        // The bullet is placed one step short of the full distance, and the last step's
        // displacement divided by dt becomes its velocity; with one cycle, it stays in place and
        // gets that first step's velocity.
        deltaMoveV3 = totalMoveV3 - oneCycleBeforeDestinationV3;

        totalMoveV3 = oneCycleBeforeDestinationV3;

        // If the destination is blocked, the bullet is not moved and keeps the launch velocity.
        if (CheckCollisionAtPos(totalMoveV3)) {
            rb.velocity = _startVelocityV3;
        } else {
            myTransform.position += (totalMoveV3);
            rb.velocity = deltaMoveV3 / fixedDeltaTime;
        }

        lastPos = myTransform.position;

        bodyRenderer.enabled = true;

    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    protected override void FindComponents() {
        base.FindComponents();

        // The body starts hidden; SetBullet and CompensateBulletLag enable it.
        bodyRenderer.enabled = false;
    }
}
