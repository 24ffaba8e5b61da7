/*
 * Spinning blade area effect. On enable it moves to its hierarchy root and grows from zero to full
 * scale over prewarmTime. It then spins about its up axis and damages triggers it touches, and
 * afterwards shrinks, returns to its original parent and deactivates. The damage phase ends after
 * totalDamageTime seconds or once the summed damage reaches totalDamage. After each successful
 * hit, new triggers are ignored until the coroutine clears the cooldown a couple of frames later.
 */
using System.Collections;
using UnityEngine;

public class BulletBlades : Bullet
{

    public float rotationSpeed = 150;
    public float totalDamageTime = 5;
    public float prewarmTime = 0.5f;
    public float totalDamage = 200;

    private Transform parTransform;

    private float size,
        damageDone,
        lifeTime;

    /// <summary>
    /// start stays false until the coroutine's first frame has passed, so triggers on the spawn
    /// frame are ignored.
    /// </summary>
    private bool start,
        cooldown,
        collided;

    private void OnEnable()
    {
        myTransform.localRotation = Quaternion.identity;
        myTransform.localScale = new Vector3(0, 0, 0);
        myTransform.SetParent(myTransform.root);

        StartCoroutine(RotateBlades());
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!start)
            return;

        if (cooldown)
            return;

        if (Vector3.Distance(myTransform.position, other.transform.position) < 1) // если наебашило слишком близко, скорее всего уже ластхит в этот объект
            return;
        ProcessCollision(other);
    }

    IEnumerator RotateBlades()
    {
        yield return null;
        start = true;
        lifeTime = 0;


        while (lifeTime < prewarmTime)
        {
            lifeTime += Time.deltaTime;
            size = lifeTime / prewarmTime;
            myTransform.localScale = new Vector3(size, size, size);

            yield return null;
        }

        lifeTime = 0;
        damageDone = 0;

        while (lifeTime < totalDamageTime && damageDone < totalDamage)
        {
            myTransform.RotateAround(myTransform.position, myTransform.up, Time.deltaTime * rotationSpeed);
            // Two extra yields hold the cooldown, blocking OnTriggerEnter for those frames before
            // hits count again.
            if (cooldown)
            {
                yield return null;
                yield return null;
                cooldown = false;
            }
            lifeTime += Time.deltaTime;
            yield return null;
        }

        lifeTime = 0;

        while (lifeTime < prewarmTime)
        {
            lifeTime += Time.deltaTime;
            // Shrinks linearly, for example prewarmTime 0.5 and lifeTime 0.1 give a scale of 0.8.
            size = (prewarmTime - lifeTime) / prewarmTime;

            myTransform.localScale = new Vector3(size, size, size);
            yield return null;
        }

        myTransform.SetParent(parTransform);
        gameObject.SetActive(false);
    }

    protected void ProcessCollision(Collider other)
    {
        // Bullets fired by the same player are ignored, so the blades do not react to their
        // owner's own shots.
        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null && otherBullet.PlayerId == PlayerId)
        {
            return;
        }

        // passThroughFriend is set, so a target that refuses the damage does not start a cooldown
        // or add to damageDone.
        collided = SetDamage(other, myTransform.position, other.transform.position, 1, true, false, true);

        if (collided)
        {
            cooldown = true;
            // Counts the raw damage field per hit, so damage 20 and totalDamage 200 end the spin
            // after ten accepted hits.
            damageDone += damage;
        }
    }
    
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = transform;
        // The original parent is cached here, because OnEnable moves the blades to the root and
        // the coroutine restores this parent at the end.
        parTransform = myTransform.parent;
    }
}
