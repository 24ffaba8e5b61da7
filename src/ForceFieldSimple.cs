/*
 * Grows the object from zero to fullSize over prewarmTime each time it is enabled, then holds it.
 * Finally it shrinks it back to zero and deactivates the object, so one cycle lasts about
 * totalLifeTime seconds.
 */
using UnityEngine;
using System.Collections;

public class ForceFieldSimple : ForceField
{
    public float fullSize = 1f;
    public float totalLifeTime = 5f;
    public float prewarmTime = 0.5f;

    private float lifetime;
    private float size;
    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    private void OnEnable()
    {
        StartCoroutine(ForceFieldLifetime());
    }

    protected IEnumerator ForceFieldLifetime()
    {
        lifetime = 0;
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            size = (lifetime / prewarmTime) * fullSize;

            myTransform.localScale = new Vector3(size, size, size);

            yield return null;
        }

        lifetime = 0;
        // The hold lasts whatever remains after the grow and shrink phases. With the defaults 5
        // and 0.5, that is 4 seconds.
        while (lifetime < (totalLifeTime - 2 * prewarmTime))
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        lifetime = 0;
        while (lifetime < (prewarmTime))
        {
            lifetime += Time.deltaTime;
            size = ((prewarmTime - lifetime) / prewarmTime) * fullSize;
            myTransform.localScale = new Vector3(size, size, size);

            yield return null;
        }

        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
