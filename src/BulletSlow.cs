/*
 * Moves a pooled projectile straight along its local forward axis each frame and returns it to the
 * pool once it has covered more than shootDistance. The trigger and collision callbacks all lead
 * to ProcessCollision. The first hit that SetDamage accepts sets collided, and later contacts are
 * then ignored. DisableBullet either recycles the bullet at once or, with destroyWithDelay, hides
 * it and waits for the trail's time before recycling. OnEnable re-arms the flags and turns back on
 * the parts that the delayed path switched off.
 */
using UnityEngine;


public class BulletSlow : Bullet 
{
    public bool destroyWithDelay;

    /// <summary>
    /// Gates movement and hit processing: OnEnable sets it and DisableBullet clears it, so a bullet
    /// that is waiting to be recycled neither moves nor hits.
    /// </summary>
    protected bool start;
    protected bool collided;
    protected float travelledDistance;
    protected float waitBeforeDestroyTime;

    /// <summary>
    /// Seconds a hidden bullet waits before recycling: the trail's time when an enabled trail
    /// exists, otherwise zero.
    /// </summary>
    protected float maxWaitBeforeDestroyTime;

    protected Renderer myRenderer;
    protected Collider myCollider;
    protected ParticleSystem myParticleSystem;
    protected TrailRenderer myTrailRenderer;
    protected Component myHalo;

    protected ParticleSystem.EmissionModule emission;

    private void OnEnable()
    {
        start = true;
        collided = false;

        // Only the delayed path hides the renderer, collider and emission, so only it needs them
        // restored when the pooled object is reused.
        if (destroyWithDelay)
        {
            if (myRenderer != null)
                myRenderer.enabled = true;

                myCollider.enabled = true;

            if (myParticleSystem != null)
                emission.enabled = true; 
        }

        // Removes trail points from the previous flight so no streak is drawn from the old
        // position to the new spawn point.
        if (myTrailRenderer != null)
            myTrailRenderer.Clear();
    }

    private void OnDisable()
    {
        // Resetting the distance here means the next flight counts from zero, and stopping
        // coroutines ends any pending delayed recycle.
        travelledDistance = 0;
        StopAllCoroutines();
    }


    private void Update()
    {
        if (!start)
            return;

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
        // Distance grows by the same step as the translation; e.g. speed 40 at 0.02 s adds 0.8 per
        // frame, so a shootDistance of 19 is passed on the 24th frame (19.2).
        travelledDistance += Time.deltaTime * bulletSpeed;

        if (travelledDistance > shootDistance)
            DisableBullet();
    }


    protected void OnCollisionEnter(Collision collision)
    {
        if (!start)
            return;

        if (collided)
            return;

        ProcessCollision(collision.collider);

    }

    private void OnTriggerEnter(Collider other)
    {
        if (!start)
            return;

        if (collided)
            return;

        ProcessCollision(other);
    }


    protected void OnTriggerStay(Collider other)
    {
        if (!start)
            return;

        if (collided)
            return;

        ProcessCollision(other);
    }

    protected virtual void ProcessCollision(Collider other)
    {
        // Contacts within the first 0.5 units of travel are not processed.
        if (travelledDistance < 0.5f)
            return;

        // Only a hit that SetDamage reports as accepted sets collided; all three callbacks check
        // the flag before calling here again.
        collided = SetDamage(other, initialPos, myTransform.position, 1f, true, true, false);

    }


    protected override void DisableBullet()
    {
        base.DisableBullet();

        // Cleared before either branch so Update and the hit callbacks stop at once, including
        // while the delayed recycle runs.
        start = false;

        if (destroyWithDelay)
        {
            StartCoroutine(WaitBeforeDestroy());
            return;
        }
        else
        {
            myTransform.rotation = Quaternion.identity;
            gameObject.Recycle();
        }

    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = GetComponent<Transform>();

        // Each part is looked up on the root object first and then in its children.
        myRenderer = myTransform.GetComponent<MeshRenderer>();
        if (myRenderer == null)
            myRenderer = GetComponentInChildren<MeshRenderer>();

        myCollider = myTransform.GetComponent<Collider>();

        myParticleSystem = myTransform.GetComponent<ParticleSystem>();
        if (myParticleSystem == null)
            myParticleSystem = GetComponentInChildren<ParticleSystem>();

        // The EmissionModule is kept so later code can switch emission through emission.enabled.
        if (myParticleSystem != null)		
            emission = myParticleSystem.emission;

        myTrailRenderer = myTransform.GetComponent<TrailRenderer>();
        if (myTrailRenderer == null)
            myTrailRenderer = GetComponentInChildren<TrailRenderer>();


        // A missing or disabled trail gives a zero wait, so the delayed path recycles without
        // waiting a frame.
        if (myTrailRenderer != null && myTrailRenderer.enabled)
        {
            maxWaitBeforeDestroyTime = myTrailRenderer.time;
        }
        else
        {
            maxWaitBeforeDestroyTime = 0;
        }
    }


    protected System.Collections.IEnumerator WaitBeforeDestroy()
    {
        if (myRenderer != null)
            myRenderer.enabled = false;

        myCollider.enabled = false;

        if (myParticleSystem != null)
            emission.enabled = false;

        waitBeforeDestroyTime = 0;
        // Accumulates frame time until the wait is reached; e.g. a trail time of 0.3 at 0.02 s
        // frames loops about 15 frames before recycling.
        while (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
        {
            waitBeforeDestroyTime += Time.deltaTime;
            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();

    }





}
