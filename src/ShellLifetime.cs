/*
 * Pooled shell that, each time it is enabled, clears its motion, waits a frame, pushes itself
 * along local x with a slightly random impulse, and recycles itself after maxLifeTime seconds.
 */
using System.Collections;
using UnityEngine;

public class ShellLifetime : MonoBehaviour
{
    Rigidbody rb;
    Vector3 dir;

    public float maxLifeTime = 1f;
    public float force = 0.2f;

    float lifetime;

    private void Awake() {
        rb = GetComponent<Rigidbody>();
    }

    private void OnEnable() {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        StartCoroutine(LifeTime());
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    IEnumerator LifeTime() {

        yield return null;

        // With force 0.2, the impulse falls between 0.18 and 0.22.
        dir = new Vector3(force * Random.Range(0.9f, 1.1f), 0f, 0f);

        rb.AddRelativeForce(dir, ForceMode.Impulse);

        lifetime = 0f;

        while(lifetime < maxLifeTime) {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.Recycle();
    }
}
