/*
 * Pooled object that, on each enable, turns toward world up and climbs with growing speed for
 * maxLifeTime seconds, then recycles itself. Disabling stops the flight.
 */
using System.Collections;
using UnityEngine;


public class FakeRocketFlyUp : MonoBehaviour {
    public float maxLifeTime;


    private float lifeTime;


    private Transform myTransform;


    public float startSpeed = 10f;


    #region Private_VARIABLES

    private float bulletSpeed = 10f;


    private Quaternion rotation;

    #endregion Private_VARIABLES


    #region UNITY_SEQVENCE

    private void Awake() {
        myTransform = transform;
        rotation = Quaternion.LookRotation( Vector3.up );
    }


    protected void OnEnable() {
        // FlyUp multiplies the speed every frame, so it is reset here; otherwise a reused instance
        // would start at its old, higher speed.
        bulletSpeed = startSpeed;
        StartCoroutine( FlyUp() );
    }


    protected IEnumerator FlyUp() {
        lifeTime = 0f;

        while ( lifeTime < maxLifeTime ) {
            // Multiplying by (1 + deltaTime) each frame gives roughly e^t growth: after 1 s a
            // startSpeed of 10 reaches about 27.
            bulletSpeed *= 1 + Time.deltaTime;
            myTransform.rotation = Quaternion.Slerp( myTransform.rotation, rotation, Time.deltaTime * 10 );
            myTransform.Translate( 0, 0, bulletSpeed * Time.deltaTime, Space.Self );
            lifeTime += Time.deltaTime;

            yield return null;
        }

        // destroy bullet
        ObjectPoolExtensions.Recycle( gameObject );
    }

    protected void OnDisable() {
        StopAllCoroutines();
    }

    #endregion UNITY_SEQVENCE
}
